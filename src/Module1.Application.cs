/*
 * Holds the native-side handlers of an MFC and BCGP application as static methods that take the
 * object pointer first and reach every field by byte offset, reading a window's handle from offset
 * 32 of its object. The dialog handlers bind controls by id in DoDataExchange, swallow the values
 * 27 and 13 in most PreTranslateMessage handlers, place controls in OnSize and record the chosen
 * button in a field on OK. Two string-keyed trees share one 24-byte node layout, and their erase
 * and compare helpers stop on a self-linked head node. The rest cover list search and reset,
 * archive copying, date comparison, registry writing, digit formatting, name scrubbing and mail
 * batching, while the static ProgressDlgWindow ties the progress dialog's init and destroy
 * handlers together.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Microsoft.Exchange.WebServices.Data;

internal partial class Module1
{
    /// <summary>
    /// Searches a chain of grid-row nodes for one whose data slot at offset 8 equals searchValue.
    /// The first int of each node is its next link. The search starts at the list head, the int at
    /// offset 4, or, when startAfter is given, at the node that startAfter's first field points to,
    /// so startAfter itself is never compared. The matching node is returned as the position, and
    /// null means the chain ended without a match.
    /// </summary>
    internal static unsafe __POSITION* FindRowPosition(CList_CBCGPGridRow* p, CBCGPGridRow* searchValue, __POSITION* startAfter)
    {
        CList_CBCGPGridRow.CNode* node;
        if (startAfter == null)
        {
            node = (CList_CBCGPGridRow.CNode*)*(int*)((nint)p + 4);
        }
        else
        {
            node = (CList_CBCGPGridRow.CNode*)*(int*)startAfter;
        }
        if (node != null)
        {
            do
            {
                CBCGPGridRow** data = (CBCGPGridRow**)((nint)node + 8);
                if (data == null)
                {
                    AfxThrowInvalidArgException();
                    break;
                }

                if (*(int*)data == (int)searchValue)
                {
                    return (__POSITION*)node;
                }

                node = (CList_CBCGPGridRow.CNode*)*(int*)node;
            }
            while (node != null);
        }

        return null;
    }

    /// <summary>
    /// Makes the first tree's sentinel: all three link fields point back at the node itself, and
    /// both flag bytes are 1. The byte at offset 13 is what EraseFirstTree and
    /// IsFirstTreeKeyNotLess test to recognise this head.
    /// </summary>
    internal static unsafe std.iv* BuyFirstTreeHeadNode(std.iy* _Al)
    {
        std.iv* node = AllocateFirstTreeNodes(_Al, 1u);
        *(int*)node = (int)node;
        *(int*)((nint)node + 4) = (int)node;
        *(int*)((nint)node + 8) = (int)node;
        *((sbyte*)((nint)node + 12)) = 1;
        *((sbyte*)((nint)node + 13)) = 1;
        return node;
    }

    /// <summary>
    /// Frees a subtree. Recursion handles the link at offset 8, while the loop walks the link at
    /// offset 0. Each node is freed only after its offset-8 side is gone. Both stop at a node whose
    /// offset-13 byte is nonzero, so passing the head frees nothing, and the head is never freed
    /// here.
    /// </summary>
    internal static unsafe void EraseFirstTree(std.iu* p, std.iy* _Al, std.iv* _Rootnode)
    {
        if (*((sbyte*)((nint)_Rootnode + 13)) == 0)
        {
            do
            {
                EraseFirstTree(p, _Al, (std.iv*)*(int*)((nint)_Rootnode + 8));
                std.iv* node = _Rootnode;
                // The next node is read before FreeFirstTreeNode releases the current one.
                _Rootnode = (std.iv*)*(int*)_Rootnode;
                FreeFirstTreeNode(_Al, node);
            }
            while (*((sbyte*)((nint)_Rootnode + 13)) == 0);
        }
    }

    /// <summary>
    /// The string is destroyed first because it lives inside the 24-byte block that delete then
    /// releases.
    /// </summary>
    internal static unsafe void FreeFirstTreeNode(std.iy* _Al, std.iv* _Ptr)
    {
        CStringDestructor((ATL.CStringW*)((nint)_Ptr + 16));
        delete((void*)_Ptr, 24u);
    }

    internal static unsafe std.iv* AllocateFirstTreeNodes(std.iy* p, uint _Count)
    {
        if (_Count > 178956970)
        {
            _Xlength_error();
        }

        uint size = _Count * 24;
        void* result;
        if (size < 4096)
        {
            if (size != 0)
            {
                result = @new(size);
            }
            else
            {
                result = null;
            }
        }
        else
        {
            result = AllocateAligned(size);
        }

        return (std.iv*)result;
    }

    internal static unsafe void DeallocateFirstTreeStorage(std.jb* p)
    {
        uint address = (uint)(*(int*)((nint)p + 4));
        if (address != 0)
        {
            delete((void*)address, 24u);
        }
    }

    internal static unsafe void DestroyFirstTreeStorage(std.jc* p)
    {
        DeallocateFirstTreeStorage((std.jb*)p);
    }

    internal static unsafe void DestroyFirstTreeValue(std.io* p)
    {
        CStringDestructor((ATL.CStringW*)p);
    }

    /// <summary>
    /// Gives true only when _Bound is a real node, with its offset-13 byte at 0, and _Keyval
    /// compares greater than or equal to that node's string at offset 16. The head node gives false
    /// without any string compare.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool IsFirstTreeKeyNotLess(std.iq* p, std.iv* _Bound, ATL.CStringW* _Keyval)
    {
        return *((sbyte*)((nint)_Bound + 13)) == 0
               && CStringCompare(_Keyval, CStringGetString((ATL.CSimpleStringT*)((nint)_Bound + 16))) >= 0;
    }

    /// <summary>
    /// Copies nCount 4-byte item pointers to or from the archive. Bit 1 of the int at offset 24
    /// picks the direction: clear stores and set loads. Each call moves at most 536870911 pointers,
    /// since 536870911 × 4 = 2147483644 bytes still fits in an int. A count of 0 does no I/O, and
    /// null pElements with a nonzero count throws first.
    /// </summary>
    internal static unsafe void SerializeGridItemPointers(CArchive* ar, CBCGPGridItem** pElements, int nCount)
    {
        if (nCount != 0 && pElements == null)
        {
            AfxThrowInvalidArgException();
        }

        if ((*(int*)((nint)ar + 24) & 1) == 0)
        {
            uint remaining = (uint)nCount;
            CBCGPGridItem** cursor = pElements;
            if ((uint)nCount > 0u)
            {
                do
                {
                    uint chunkCount = remaining >= 536870911u ? 536870911u : remaining;
                    ArchiveWrite(ar, cursor, chunkCount * 4u);
                    remaining -= chunkCount;
                    cursor = (CBCGPGridItem**)((int)(chunkCount * 4u) + (nint)cursor);
                }
                while (remaining > 0u);
            }
        }
        else
        {
            uint remaining = (uint)nCount;
            CBCGPGridItem** cursor = pElements;
            if ((uint)nCount > 0u)
            {
                do
                {
                    uint chunkCount = remaining >= 536870911u ? 536870911u : remaining;
                    uint chunkBytes = chunkCount * 4u;
                    // A read that returns fewer bytes than asked raises an archive exception with
                    // code 3 rather than going on with a partial chunk.
                    if (ArchiveRead(ar, cursor, chunkBytes) != chunkBytes)
                    {
                        AfxThrowArchiveException(3, 0);
                        break;
                    }

                    remaining -= chunkCount;
                    cursor = (CBCGPGridItem**)((int)(chunkCount * 4u) + (nint)cursor);
                }
                while (remaining > 0u);
            }
        }
    }

    /// <summary>
    /// Empties the list: the fields at offsets 4 to 16 are zeroed, then the block chain at offset
    /// 20 is freed whole with PlexFreeDataChain instead of node by node.
    /// </summary>
    internal static unsafe void RemoveAllListNodes(iw* p)
    {
        iw.CNode* node = (iw.CNode*)*(int*)((nint)p + 4);
        if (node != null)
        {
            do
            {
                node = (iw.CNode*)*(int*)node;
            }
            while (node != null);
        }

        *(int*)((nint)p + 12) = 0;
        *(int*)((nint)p + 16) = 0;
        *(int*)((nint)p + 8) = 0;
        *(int*)((nint)p + 4) = 0;
        PlexFreeDataChain(*(int*)((nint)p + 20));
        *(int*)((nint)p + 20) = 0;
    }

    /// <summary>
    /// Gives true only when both dates have status 0 at offset 8 and the first normalised value is
    /// smaller. A value above -5.787037037037037E-06 is used as it is, and a smaller one is
    /// reflected about its ceiling, ceil(x) - (x - ceil(x)), so -1.25 becomes -1 - (-0.25) = -0.75
    /// before comparing. Either date with a nonzero status gives false.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool IsDateBefore(ATL.COleDateTime* p, ATL.COleDateTime* date)
    {
        if (*(int*)((nint)p + 8) == 0 && 0 == *(int*)((nint)date + 8))
        {
            double first = *(double*)p;
            double firstValue = ((first > -5.787037037037037E-06) ? first : (Math.Ceiling(first) - (first - Math.Ceiling(first))));
            double second = *(double*)date;
            return firstValue < ((second > -5.787037037037037E-06) ? second : (Math.Ceiling(second) - (second - Math.Ceiling(second))));
        }

        return false;
    }

    /// <summary>
    /// Stores the normalised difference in s, using the same reflection as IsDateBefore. It resets
    /// the status at offset 8 to 0, then sets it to 1 when the span lies outside ±3615897. For
    /// example, 10.5 minus 3.25 gives 7.25 with status 0. The same s is returned.
    /// </summary>
    internal static unsafe ATL.COleDateTimeSpan* SubtractDates(ATL.COleDateTime* p, ATL.COleDateTimeSpan* s, ATL.COleDateTime* date)
    {
        double first = *(double*)p;
        double firstValue = ((first > -5.787037037037037E-06) ? first : (Math.Ceiling(first) - (first - Math.Ceiling(first))));
        double second = *(double*)date;
        double span = firstValue - ((second > -5.787037037037037E-06) ? second : (Math.Ceiling(second) - (second - Math.Ceiling(second))));
        *(double*)s = span;
        *(int*)((nint)s + 8) = 0;
        if (span < -3615897 || span > 3615897.0)
        {
            *(int*)((nint)s + 8) = 1;
        }

        return s;
    }

    internal static unsafe CRuntimeClass* GetWelcomeScreenRuntimeClass()
    {
        return GetThisClass();
    }

    internal static unsafe void WelcomeScreenDoDataExchange(CDlgPstTo365WelcomeScreen* p, CDataExchange* pDX)
    {
        DDX_Control(pDX, 1038, (CWnd*)((nint)p + 4584));
        DDX_Control(pDX, 1001, (CWnd*)((nint)p + 4728));
        DDX_Control(pDX, 1002, (CWnd*)((nint)p + 7880));
    }

    internal static unsafe AFX_MSGMAP* WelcomeScreenGetMessageMap(CDlgPstTo365WelcomeScreen* p)
    {
        return WelcomeScreenGetThisMessageMap();
    }

    /// <summary>
    /// Returns 1 for any message whose field at offset 8 is 27 or 13, which Program's Keys labels
    /// Esc and Enter, so those never reach BCGPDialogPreTranslateMessage.
    /// </summary>
    internal static unsafe int WelcomeScreenPreTranslateMessage(CDlgPstTo365WelcomeScreen* p, tagMSG* pMsg)
    {
        switch ((uint)(*(int*)((nint)pMsg + 8)))
        {
            case 27u:
            case 13u:
                return 1;
        }

        return BCGPDialogPreTranslateMessage((CBCGPDialog*)p, pMsg);
    }

    /// <summary>
    /// Runs after the base OnSize and places 1001 relative to the new cx and cy, always 20 high.
    /// With byte 11036 set, it goes to cx-70, cy-40 at width 60, and 1002 is left alone. Otherwise,
    /// int 4724 equal to 2 puts it at cx-110 with width 100 and top cy-30 or cy-35, chosen by byte
    /// 11037. Any other value gives cx-93, top cy/2+50, width 83. At 800x600 with mode 1 that is
    /// 707,350 83x20.
    /// </summary>
    internal static unsafe void WelcomeScreenOnSize(CDlgPstTo365WelcomeScreen* p, uint nType, int cx, int cy)
    {
        BCGPDialogOnSize((CBCGPDialog*)p, nType, cx, cy);
        CWnd* wnd = WndGetDlgItem((CWnd*)p, 1001);
        if (*((byte*)((nint)p + 11036)) != 0)
        {
            if (wnd != null)
            {
                int left = cx - 70;
                int top = cy - 40;
                WndMoveWindow(wnd, left, top, cx - 10 - left, cy - 20 - top, 1);
            }
        }
        else
        {
            if (wnd != null)
            {
                if (*(int*)((nint)p + 4724) == 2)
                {
                    if (*((byte*)((nint)p + 11037)) != 0)
                    {
                        int left = cx - 110;
                        int top = cy - 30;
                        WndMoveWindow(wnd, left, top, cx - 10 - left, cy - 10 - top, 1);
                    }
                    else
                    {
                        int left = cx - 110;
                        int top = cy - 35;
                        WndMoveWindow(wnd, left, top, cx - 10 - left, cy - 15 - top, 1);
                    }
                }
                else
                {
                    int left = cx - 93;
                    int middle = cy / 2;
                    int top = middle + 50;
                    WndMoveWindow(wnd, left, top, cx - 10 - left, middle + 70 - top, 1);
                }
            }

            // This control is moved only when its handle at offset 32 is nonzero. Both branches
            // give width 200 and height 20, since cx-125-(cx-325) is 200 for any cx, and byte
            // 11037 only raises its top from cy-35 to cy-30. At 800x600 that is 475,565 or
            // 475,570.
            CWnd* control = (CWnd*)((nint)p + 7880);
            if (control != null && *(int*)((nint)control + 32) != 0)
            {
                if (*((byte*)((nint)p + 11037)) != 0)
                {
                    int left = cx - 325;
                    int top = cy - 30;
                    WndMoveWindow(control, left, top, 200, cy - 10 - top, 1);
                }
                else
                {
                    int left = cx - 325;
                    int top = cy - 35;
                    WndMoveWindow(control, left, top, cx - 125 - left, cy - 15 - top, 1);
                }
            }
        }
    }

    internal static unsafe void WelcomeScreenCleanup(CDlgPstTo365WelcomeScreen* p)
    {
        cjb(*(int*)((nint)p + 11032));
    }

    internal static unsafe CRuntimeClass* GetListCtrlExRuntimeClass()
    {
        return GetThisClass();
    }

    internal static unsafe void DestroyListCtrlEx(CBCGPListCtrlEx* p)
    {
        BCGPListCtrlDestructor((CBCGPListCtrl*)p);
    }

    internal static unsafe void RecoveryProgressDoDataExchange(CDlgRecoveryProgress* p, CDataExchange* pDX)
    {
        DDX_Control(pDX, 1003, (CWnd*)((nint)p + 4584));
        DDX_Control(pDX, 1, (CWnd*)((nint)p + 5600));
        DDX_Control(pDX, 1001, (CWnd*)((nint)p + 8752));
        DDX_Control(pDX, 1023, (CWnd*)((nint)p + 11936));
        DDX_Control(pDX, 1002, (CWnd*)((nint)p + 12144));
        DDX_Control(pDX, 1061, (CWnd*)((nint)p + 15336));
    }

    internal static unsafe AFX_MSGMAP* RecoveryProgressGetMessageMap(CDlgRecoveryProgress* p)
    {
        return RecoveryProgressGetThisMessageMap();
    }

    internal static unsafe void DestroyListItemUpdationInfo(ListItemUpdationInfo* p)
    {
        CStringDestructor((ATL.CStringW*)((nint)p + 8));
    }

    internal static unsafe int RecoveryProgressPreTranslateMessage(CDlgRecoveryProgress* p, tagMSG* pMsg)
    {
        switch ((uint)(*(int*)((nint)pMsg + 8)))
        {
            case 27u:
            case 13u:
                return 1;
        }

        return BCGPDialogPreTranslateMessage((CBCGPDialog*)p, pMsg);
    }

    internal static unsafe void SetupRecoveryProgressList(CDlgRecoveryProgress* p)
    {
        cmr(p, (CListCtrl*)((nint)p + 4584), 1, 44);
    }

    /// <summary>
    /// Filters messages for a scroll bar wrapper placed 128 bytes into its owner window object.
    /// Message 4151, the same one this filter sends to the owner below, is answered with 0 before
    /// anything else. The base wrapper filter gets the next chance. After that, messages 256 to 265
    /// are consumed when the owner's reply to 4151 has bit 65536 set.
    /// </summary>
    internal static unsafe int ScrollBarWrapperFilterMessage(ScrollBarWrapper* p, uint message, uint wParam, int lParam)
    {
        if (message == 4151)
        {
            return 0;
        }

        if (BCGPInternalScrollBarWrapperFilterMessage((CBCGPInternalScrollBarWrapper*)p, message, wParam, lParam) != 0)
        {
            return 1;
        }

        // Unsigned subtraction makes this a range test: 256 to 265 give 0 to 9. Anything below 256
        // wraps to a huge value and fails, since 255 - 256 = 4294967295.
        if (message - 256 <= 9)
        {
            CWnd* owner = (CWnd*)((nint)p - 128);
            if ((SendMessageW(owner != null ? *(int*)((nint)owner + 32) : 0, 4151u, 0u, 0) & 65536) != 0)
            {
                return 1;
            }
        }

        return 0;
    }

    internal static unsafe CRuntimeClass* GetSaveAsRuntimeClass()
    {
        return GetThisClass();
    }

    internal static unsafe void SaveAsDoDataExchange(CDlgSaveAs* p, CDataExchange* pDX)
    {
        DDX_Control(pDX, 1069, (CWnd*)((nint)p + 4592));
        DDX_Control(pDX, 1066, (CWnd*)((nint)p + 4720));
        DDX_Control(pDX, 1067, (CWnd*)((nint)p + 7872));
        DDX_Control(pDX, 1041, (CWnd*)((nint)p + 8000));
    }

    internal static unsafe AFX_MSGMAP* SaveAsGetMessageMap(CDlgSaveAs* p)
    {
        return SaveAsGetThisMessageMap();
    }

    /// <summary>
    /// Sends message 240 to eight buttons, 1041, 1042 and 1059 to 1064, and stores 1 to 8 at offset
    /// 4584 for each nonzero reply. Later buttons overwrite earlier ones, so the last nonzero one
    /// in this order wins. If none replies nonzero, the field keeps its previous value. The field
    /// is written before BCGPDialogOnOK runs.
    /// </summary>
    internal static unsafe void SaveAsOnOK(CDlgSaveAs* p)
    {
        if (SendMessageW(*(int*)((nint)WndGetDlgItem((CWnd*)p, 1041) + 32), 240u, 0u, 0) != 0)
        {
            *(int*)((nint)p + 4584) = 1;
        }

        if (SendMessageW(*(int*)((nint)WndGetDlgItem((CWnd*)p, 1042) + 32), 240u, 0u, 0) != 0)
        {
            *(int*)((nint)p + 4584) = 2;
        }

        if (SendMessageW(*(int*)((nint)WndGetDlgItem((CWnd*)p, 1059) + 32), 240u, 0u, 0) != 0)
        {
            *(int*)((nint)p + 4584) = 3;
        }

        if (SendMessageW(*(int*)((nint)WndGetDlgItem((CWnd*)p, 1060) + 32), 240u, 0u, 0) != 0)
        {
            *(int*)((nint)p + 4584) = 4;
        }

        if (SendMessageW(*(int*)((nint)WndGetDlgItem((CWnd*)p, 1061) + 32), 240u, 0u, 0) != 0)
        {
            *(int*)((nint)p + 4584) = 5;
        }

        if (SendMessageW(*(int*)((nint)WndGetDlgItem((CWnd*)p, 1062) + 32), 240u, 0u, 0) != 0)
        {
            *(int*)((nint)p + 4584) = 6;
        }

        if (SendMessageW(*(int*)((nint)WndGetDlgItem((CWnd*)p, 1063) + 32), 240u, 0u, 0) != 0)
        {
            *(int*)((nint)p + 4584) = 7;
        }

        if (SendMessageW(*(int*)((nint)WndGetDlgItem((CWnd*)p, 1064) + 32), 240u, 0u, 0) != 0)
        {
            *(int*)((nint)p + 4584) = 8;
        }

        BCGPDialogOnOK((CBCGPDialog*)p);
    }

    internal static unsafe void SaveAsOnOption1(CDlgSaveAs* p)
    {
    }

    internal static unsafe void SaveAsOnOption2(CDlgSaveAs* p)
    {
    }

    internal static unsafe void SaveAsOnOption3(CDlgSaveAs* p)
    {
    }

    internal static unsafe void SaveAsOnOption4(CDlgSaveAs* p)
    {
    }

    internal static unsafe void SaveAsOnOption5(CDlgSaveAs* p)
    {
    }

    internal static unsafe void SaveAsOnOption6(CDlgSaveAs* p)
    {
    }

    internal static unsafe void SaveAsOnOption7(CDlgSaveAs* p)
    {
    }

    internal static unsafe void SaveAsOnOption8(CDlgSaveAs* p)
    {
    }

    internal static unsafe void SaveAsOnOption9(CDlgSaveAs* p)
    {
    }

    internal static unsafe CRuntimeClass* GetShowGroupOptionsRuntimeClass()
    {
        return GetThisClass();
    }

    internal static unsafe void ShowGroupOptionsDoDataExchange(CDlgShowGroupOptions* p, CDataExchange* pDX)
    {
        DDX_Control(pDX, 1052, (CWnd*)((nint)p + 4584));
    }

    internal static unsafe AFX_MSGMAP* ShowGroupOptionsGetMessageMap(CDlgShowGroupOptions* p)
    {
        return ShowGroupOptionsGetThisMessageMap();
    }

    /// <summary>
    /// Empties the two string lists and two int-to-string maps held at fixed offsets in the
    /// application object. Their entries are removed, but the containers themselves are not
    /// destroyed here.
    /// </summary>
    internal static unsafe void DestroyAppLists(CKernelForPstPasswordApp* p)
    {
        StringListRemoveAll((CList_CString*)((nint)p + 1040));
        IntStringMapRemoveAll((y*)((nint)p + 1068));
        StringListRemoveAll((CList_CString*)((nint)p + 1096));
        IntStringMapRemoveAll((y*)((nint)p + 1124));
    }

    /// <summary>
    /// Runs the base scaling first, then branches on the int at offset 4028. When it is set, the
    /// ints at 4076 and 4080 are tripled. When it is clear, 2712 becomes 30 and 2716 is tripled.
    /// Each call multiplies again, so 10 becomes 30 after one call and 90 after two.
    /// </summary>
    internal static unsafe void ReportCtrlEx1ScaleMetrics(CBCGPReportCtrlEX1* p)
    {
        BCGPGridCtrlScaleMetrics((CBCGPGridCtrl*)p);
        if (*(int*)((nint)p + 4028) != 0)
        {
            *(int*)((nint)p + 4076) = *(int*)((nint)p + 4076) * 3;
            *(int*)((nint)p + 4080) = *(int*)((nint)p + 4080) * 3;
        }
        else
        {
            *(int*)((nint)p + 2712) = 30;
            *(int*)((nint)p + 2716) = *(int*)((nint)p + 2716) * 3;
        }
    }

    internal static unsafe CRuntimeClass* GetReportCtrlEx1RuntimeClass()
    {
        return GetThisClass();
    }

    internal static unsafe void ReportCtrlEx1Destructor(CBCGPReportCtrlEX1* p)
    {
        BCGPGridCtrlDestructor((CBCGPGridCtrl*)p);
    }

    internal static unsafe void SourceTargetMappingDoDataExchange(CDlgSourceTargetMapping* p, CDataExchange* pDX)
    {
        DDX_Control(pDX, 2, (CWnd*)((nint)p + 4584));
        DDX_Control(pDX, 1, (CWnd*)((nint)p + 7736));
        DDX_Control(pDX, 1053, (CWnd*)((nint)p + 10888));
    }

    internal static unsafe AFX_MSGMAP* SourceTargetMappingGetMessageMap(CDlgSourceTargetMapping* p)
    {
        return SourceTargetMappingGetThisMessageMap();
    }

    internal static unsafe void GridItemExCombo1Destructor(CBCGPGridItemExCombo1* p)
    {
        BCGPGridItemDestructor((CBCGPGridItem*)p);
    }

    /// <summary>
    /// Unlike the other dialogs here, it passes every message, 27 and 13 included, to the base
    /// handler.
    /// </summary>
    internal static unsafe int SourceTargetMappingPreTranslateMessage(CDlgSourceTargetMapping* p, tagMSG* pMsg)
    {
        return BCGPDialogPreTranslateMessage((CBCGPDialog*)p, pMsg);
    }

    /// <summary>
    /// Goes to the plain CDialog OnOK, not the BCGP one that SaveAs uses.
    /// </summary>
    internal static unsafe void SourceTargetMappingOnOK(CDlgSourceTargetMapping* p)
    {
        DialogOnOK((CDialog*)p);
    }

    internal static unsafe CRuntimeClass* GetAppRuntimeClass()
    {
        return AppGetThisClass();
    }

    internal static unsafe AFX_MSGMAP* AppGetMessageMap(CKernelForPstPasswordApp* p)
    {
        return AppGetThisMessageMap();
    }

    internal static unsafe void DestroySecondTree(std.km* p)
    {
        TidySecondTree((std.ks*)p, (std.ku*)p);
    }

    internal static unsafe void DestroySecondTreeValue(std.kn* p)
    {
        CStringDestructor((ATL.CStringW*)p);
    }

    internal static unsafe std.km* ConstructSecondTree(std.km* p)
    {
        *(int*)p = 0;
        *(int*)((nint)p + 4) = 0;
        *(int*)p = (int)BuySecondTreeHeadNode((std.ku*)p);
        return p;
    }

    /// <summary>
    /// _Parg is not read, so this builds the same empty tree as ConstructSecondTree.
    /// </summary>
    internal static unsafe std.kq* ConstructSecondTreeWithArgument(std.kq* p, std.gi* _Parg)
    {
        *(int*)p = 0;
        *(int*)((nint)p + 4) = 0;
        *(int*)p = (int)BuySecondTreeHeadNode((std.ku*)p);
        return p;
    }

    internal static unsafe std.kr* BuySecondTreeHeadNode(std.ku* _Al)
    {
        std.kr* p = AllocateSecondTreeNodes(_Al, 1u);
        *(int*)p = (int)p;
        *(int*)((nint)p + 4) = (int)p;
        *(int*)((nint)p + 8) = (int)p;
        *((sbyte*)((nint)p + 12)) = 1;
        *((sbyte*)((nint)p + 13)) = 1;
        return p;
    }

    internal static unsafe std.kr* AllocateSecondTreeNodes(std.ku* p, uint _Count)
    {
        if (_Count > 178956970)
        {
            _Xlength_error();
        }

        uint size = _Count * 24;
        void* result;
        if (size < 4096)
        {
            if (size != 0)
            {
                result = @new(size);
            }
            else
            {
                result = null;
            }
        }
        else
        {
            result = AllocateAligned(size);
        }

        return (std.kr*)result;
    }

    internal static unsafe void DestroySecondTreeStorage(std.ky* p)
    {
        DeallocateSecondTreeStorage((std.kx*)p);
    }

    internal static unsafe void DeallocateSecondTreeStorage(std.kx* p)
    {
        uint address = (uint)(*(int*)((nint)p + 4));
        if (address != 0)
        {
            delete((void*)address, 24u);
        }
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool IsSecondTreeKeyNotLess(std.kq* p, std.kr* _Bound, ATL.CStringW* _Keyval)
    {
        return *((sbyte*)((nint)_Bound + 13)) == 0
               && CStringCompare(_Keyval, CStringGetString((ATL.CSimpleStringT*)((nint)_Bound + 16))) >= 0;
    }

    /// <summary>
    /// Frees the subtree the way EraseFirstTree does: it recurses on the offset-8 link, loops on
    /// the offset-0 link, and stops at any node whose offset-13 byte is set.
    /// </summary>
    internal static unsafe void EraseSecondTree(std.ks* p, std.ku* _Al, std.kr* _Rootnode)
    {
        if (*((sbyte*)((nint)_Rootnode + 13)) == 0)
        {
            do
            {
                EraseSecondTree(p, _Al, (std.kr*)*(int*)((nint)_Rootnode + 8));
                std.kr* node = _Rootnode;
                _Rootnode = (std.kr*)*(int*)_Rootnode;
                FreeSecondTreeNode(_Al, node);
            }
            while (*((sbyte*)((nint)_Rootnode + 13)) == 0);
        }
    }

    internal static unsafe void FreeSecondTreeNode(std.ku* _Al, std.kr* _Ptr)
    {
        CStringDestructor((ATL.CStringW*)((nint)_Ptr + 16));
        delete((void*)_Ptr, 24u);
    }

    /// <summary>
    /// Returns the constant 5000, and the recovery parameter and restart flags below are likewise
    /// fixed, at null and 0.
    /// </summary>
    internal static unsafe uint GetApplicationRecoveryPingInterval(CWinApp* p)
    {
        return 5000u;
    }

    internal static unsafe void* GetApplicationRecoveryParameter(CWinApp* p)
    {
        return null;
    }

    internal static unsafe uint GetApplicationRestartFlags(CWinApp* p)
    {
        return 0u;
    }

    /// <summary>
    /// Each of these six methods returns one bit of the int at offset 172 as it stands, not 0 or 1.
    /// With flags 0x24, RestoreAutosavedFilesAtRestart gives 32, SupportsAutosaveAtRestart gives 4,
    /// and the other four give 0.
    /// </summary>
    internal static unsafe int RestoreAutosavedFilesAtRestart(CWinApp* p)
    {
        return *(int*)((nint)p + 172) & 0x20;
    }

    internal static unsafe int ReopenPreviousFilesAtRestart(CWinApp* p)
    {
        return *(int*)((nint)p + 172) & 0x10;
    }

    internal static unsafe int SupportsAutosaveAtInterval(CWinApp* p)
    {
        return *(int*)((nint)p + 172) & 8;
    }

    internal static unsafe int SupportsAutosaveAtRestart(CWinApp* p)
    {
        return *(int*)((nint)p + 172) & 4;
    }

    internal static unsafe int SupportsApplicationRecovery(CWinApp* p)
    {
        return *(int*)((nint)p + 172) & 2;
    }

    internal static unsafe int SupportsRestartManager(CWinApp* p)
    {
        return *(int*)((nint)p + 172) & 1;
    }

    internal static unsafe CRuntimeClass* GetRegistrationRuntimeClass()
    {
        return GetThisClass();
    }

    internal static unsafe void RegistrationDoDataExchange(CNewRegistrationOnline* p, CDataExchange* pDX)
    {
        DDX_Control(pDX, 3, (CWnd*)((nint)p + 4584));
        DDX_Control(pDX, 1, (CWnd*)((nint)p + 7728));
        DDX_Control(pDX, 1048, (CWnd*)((nint)p + 10880));
        DDX_Control(pDX, 1045, (CWnd*)((nint)p + 11392));
        DDX_Control(pDX, 1046, (CWnd*)((nint)p + 15784));
    }

    internal static unsafe AFX_MSGMAP* RegistrationGetMessageMap(CNewRegistrationOnline* p)
    {
        return RegistrationGetThisMessageMap();
    }

    /// <summary>
    /// Uses the same filter as the welcome screen: 27 or 13 at offset 8 returns 1, and anything
    /// else goes to BCGPDialogPreTranslateMessage.
    /// </summary>
    internal static unsafe int RegistrationPreTranslateMessage(CNewRegistrationOnline* p, tagMSG* pMsg)
    {
        switch ((uint)(*(int*)((nint)pMsg + 8)))
        {
            case 27u:
            case 13u:
                return 1;
        }

        return BCGPDialogPreTranslateMessage((CBCGPDialog*)p, pMsg);
    }

    internal static unsafe void RegistrationOnOK(CNewRegistrationOnline* p)
    {
        DialogOnOK((CDialog*)p);
    }

    internal static unsafe void RegistrationOnCancel(CNewRegistrationOnline* p)
    {
        DialogOnCancel((CDialog*)p);
    }

    internal static unsafe void RegistrationOnNotify(CNewRegistrationOnline* p)
    {
    }

    /// <summary>
    /// Creates or opens szKey under hKey, keeps the key handle in the first field of p, then writes
    /// lpData under lpValueName. The byte count is the character count times 2, without the
    /// terminator: "abc" gives 6 bytes and an empty string 0. Returns 1 only when both calls return
    /// 0. The key is closed after the write either way, and when creation fails nothing is closed
    /// and 0 is returned.
    /// </summary>
    internal static unsafe int WriteRegistryString(CRegistry* p, HKEY__* hKey, char* szKey, char* lpValueName, char* lpData)
    {
        if (RegCreateKeyExW(hKey, szKey, 0u, null, 0u, 983103u, null, (HKEY__**)p, null) == 0)
        {
            // Scans to the terminating null so that end - lpData is the length in characters.
            char* end = lpData;
            if (*lpData != '\0')
            {
                do
                {
                    end = (char*)((nint)end + 2);
                }
                while (*end != '\0');
            }

            if (RegSetValueExW(*(int*)p, lpValueName, 0u, 1u, (byte*)lpData, (uint)((end - lpData) * 2)) == 0)
            {
                RegCloseKey(*(int*)p);
                return 1;
            }

            RegCloseKey(*(int*)p);
            return 0;
        }

        return 0;
    }

    internal static unsafe void delete(void* p, void* place, c.__clr_placement_new_t tag)
    {
    }

    /// <summary>
    /// Turns GetLastError into an HRESULT and throws it through ThrowOleErrorFromResult. A code
    /// that is 0 or already negative as an int passes through unchanged. A positive code keeps its
    /// low 16 bits under 0x8007, so error 5 becomes 0x80070005.
    /// </summary>
    internal static void ThrowLastWin32Error()
    {
        uint lastError = GetLastError();
        uint hresult;
        if ((int)lastError <= 0)
        {
            hresult = lastError;
        }
        else
        {
            hresult = (lastError & 0xFFFF) | 0x80070000u;
        }

        ThrowOleErrorFromResult((int)hresult);
    }

    /// <summary>
    /// Registers StaticCleanup1 to run at exit through _atexit_m, and the three later
    /// RegisterStaticCleanup methods do the same for their own cleanup.
    /// </summary>
    internal static unsafe void RegisterStaticCleanup1()
    {
        _atexit_m(&StaticCleanup1);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool AreStringsDifferent(char* psz1, ATL.CStringW* str2)
    {
        return CStringCompare(str2, psz1) != 0;
    }

    internal static unsafe void DestroyStreamState(std.ls* p)
    {
    }

    internal static unsafe void DestroyStringBuffer(std.lt._Bxty* p)
    {
    }

    internal static unsafe uint GetMaxSize(std.lr* p)
    {
        return 2147483647u;
    }

    /// <summary>
    /// Writes _UVal in decimal as UTF-16 digits backwards, ending just before _RNext, and returns a
    /// pointer to the first digit, so room for up to 20 characters is needed. A value above
    /// uint.MaxValue is cut from the low end into chunks, each written as exactly 9 digits so inner
    /// zeros survive. For 5000000000 the loop writes 000000000 and leaves 5, which the final loop
    /// adds.
    /// </summary>
    internal static unsafe char* WriteUnsignedDigits(char* _RNext, ulong _UVal)
    {
        if (_UVal > uint.MaxValue)
        {
            do
            {
                ulong quotient = _UVal / 1000000000uL;
                uint chunk = (uint)(_UVal - quotient * 1000000000uL);
                _UVal = quotient;
                uint digitCount = 9u;
                do
                {
                    _RNext = (char*)((nint)_RNext - 2);
                    uint next = chunk / 10u;
                    *(short*)_RNext = (short)((int)chunk - (int)next * 10 + 48);
                    chunk = next;
                    digitCount--;
                }
                while (digitCount > 0u);
            }
            while (_UVal > uint.MaxValue);
        }

        uint value = (uint)_UVal;
        // A do-while, so a value of 0 still writes a single '0'.
        do
        {
            _RNext = (char*)((nint)_RNext - 2);
            uint next = value / 10u;
            *(short*)_RNext = (short)((int)value - (int)next * 10 + 48);
            value = next;
        }
        while (value != 0u);

        return _RNext;
    }

    internal static unsafe std.ios_base* SetHexBase(std.ios_base* _Iosbase)
    {
        IosBaseSetf(_Iosbase, 2048, 3584);
        return _Iosbase;
    }

    internal static unsafe void RegisterStaticCleanup2()
    {
        _atexit_m(&StaticCleanup2);
    }

    internal static unsafe void RegisterStaticCleanup3()
    {
        _atexit_m(&StaticCleanup3);
    }

    internal static unsafe void DestroyVisualManager(CVisualManager2013WithCaptionIcon* p)
    {
        BCGPVisualManager2013Destructor((CBCGPVisualManager2013*)p);
    }

    internal static unsafe CRuntimeClass* GetVisualManagerRuntimeClass()
    {
        return VisualManagerGetThisClass();
    }

    /// <summary>
    /// Blocks the calling thread, checking m_bTokenINprogress every 10 seconds until it is false.
    /// It returns at once if the flag is already false, and never returns if nothing else clears
    /// it.
    /// </summary>
    internal static void CheckAndWaitPtr(CCommonAsposeManager pCCommonAsposeManager)
    {
        if (pCCommonAsposeManager.m_bTokenINprogress)
        {
            do
            {
                Sleep(10000u);
            }
            while (pCCommonAsposeManager.m_bTokenINprogress);
        }
    }

    /// <summary>
    /// Edits strData in place. Trimming runs after the punctuation is removed, so spaces left at
    /// the ends are cut too: " a:b? " becomes "ab". The byte counter then removes codes 0 through
    /// 31, stopping once it reaches 32.
    /// </summary>
    internal static unsafe void FormatedStringForFolderAndFileName(ATL.CStringW* strData)
    {
        CStringRemove(strData, '\r');
        CStringRemove(strData, '\t');
        CStringRemove(strData, '\n');
        CStringRemove(strData, '/');
        CStringRemove(strData, '*');
        CStringRemove(strData, '?');
        CStringRemove(strData, '<');
        CStringRemove(strData, '>');
        CStringRemove(strData, '|');
        CStringRemove(strData, ':');
        CStringRemove(strData, '\\');
        CStringRemove(strData, '\"');
        CStringTrimRight(strData);
        CStringTrimLeft(strData);
        byte controlChar = 0;
        do
        {
            CStringRemove(strData, (char)controlChar);
            controlChar = (byte)(controlChar + 1u);
        }
        while (controlChar < 32u);
    }

    /// <summary>
    /// The output stream part sits at offset 80, and its ostream destructor runs before the
    /// basic_ios destructor on the same address.
    /// </summary>
    internal static unsafe void DestroyStreamObject(std.lv* p)
    {
        std.lv* value = (std.lv*)((nint)p + 80);
        BasicOstreamDestructor(value);
        BasicIosDestructor((std.me*)value);
    }

    /// <summary>
    /// Flushes a list once it holds more than 20 messages, so the 21st triggers it. The read and
    /// unread lists are checked separately, and both may flush in one call. Each flush empties
    /// strListProcessed and zeroes only that list's size total, passing the list to AddBunchRecords
    /// along with both EWS item lists.
    /// </summary>
    internal static unsafe void AddBunchRecodrsIfItemCountLimitReached(List<Aspose.Email.MailMessage> strListMessagesRead, CCommonAsposeManager pCCommonAsposeManager, string strFolderUrl, List<Item> strListMessagesReadEWS, List<Item> strListMessagesUnreadEWS, CList_CString* strListProcessed, ulong* ullTotalSize_strListMessagesRead, List<Aspose.Email.MailMessage> strListMessagesUnread, ulong* ullTotalSize_strListMessagesUnread)
    {
        if (strListMessagesRead.Count > 20)
        {
            AddBunchRecords(pCCommonAsposeManager, strFolderUrl, strListMessagesRead, bRead: true, strListMessagesReadEWS, strListMessagesUnreadEWS);
            StringListRemoveAll(strListProcessed);
            *ullTotalSize_strListMessagesRead = 0uL;
        }

        if (strListMessagesUnread.Count > 20)
        {
            AddBunchRecords(pCCommonAsposeManager, strFolderUrl, strListMessagesUnread, bRead: false, strListMessagesReadEWS, strListMessagesUnreadEWS);
            StringListRemoveAll(strListProcessed);
            *ullTotalSize_strListMessagesUnread = 0uL;
        }
    }

    /// <summary>
    /// Adds mail to the list chosen by bRead and adds *ullFileSize to that list's total only, so 21
    /// read messages of 1000 bytes bring the read total to 21000.
    /// </summary>
    internal static unsafe void AddMailMessageToList([MarshalAs(UnmanagedType.U1)] bool bRead, List<Aspose.Email.MailMessage> strListMessagesRead, Aspose.Email.MailMessage mail, ulong* ullTotalSize_strListMessagesRead, ulong* ullFileSize, List<Aspose.Email.MailMessage> strListMessagesUnread, ulong* ullTotalSize_strListMessagesUnread)
    {
        if (bRead)
        {
            strListMessagesRead.Add(mail);
            *ullTotalSize_strListMessagesRead += *ullFileSize;
        }
        else
        {
            strListMessagesUnread.Add(mail);
            *ullTotalSize_strListMessagesUnread += *ullFileSize;
        }
    }

    internal static unsafe void RegisterStaticCleanup4()
    {
        _atexit_m(&StaticCleanup4);
    }

    internal static unsafe AFX_MSGMAP* ProgressDlgGetMessageMap(CBCGPProgressDlgEx* p)
    {
        return ProgressDlgGetThisMessageMap();
    }

    /// <summary>
    /// Moves the bar to wParam; lParam is not used, and 0 is always returned.
    /// </summary>
    internal static unsafe int ProgressDlgOnUpdatePosition(CBCGPProgressDlgEx* p, uint wParam, int lParam)
    {
        BCGPProgressDlgSetPos((CBCGPProgressDlg*)p, (int)wParam);
        return 0;
    }

    /// <summary>
    /// Stores the handle at offset 32 in the static ProgressDlgWindow after the base init. It is
    /// one slot for all instances, so a dialog initialised later overwrites it.
    /// ProgressDlgOnDestroy resets it to 0 before its base handler runs.
    /// </summary>
    internal static unsafe int ProgressDlgOnInitDialog(CBCGPProgressDlgEx* p)
    {
        BCGPProgressDlgOnInitDialog((CBCGPProgressDlg*)p);
        ProgressDlgWindow = *(int*)((nint)p + 32);
        return 1;
    }

    internal static unsafe void ProgressDlgOnDestroy(CBCGPProgressDlgEx* p)
    {
        ProgressDlgWindow = 0;
        WndBaseHandler((CWnd*)p);
    }

    /// <summary>
    /// Reads the int at p as a GCHandle and returns its target as ST_BULK_ITEM. The handle must
    /// still be allocated: FreeBulkItemHandle leaves 0 there, and GCHandle.FromIntPtr throws on 0.
    /// ToBulkItem does exactly the same.
    /// </summary>
    [System.Security.SecuritySafeCritical]
    internal static unsafe ST_BULK_ITEM GetBulkItem(gcroot_ST_BULK_ITEM* p)
    {
        GCHandle handle = GCHandle.FromIntPtr(new IntPtr(*(int*)p));
        return (ST_BULK_ITEM)handle.Target;
    }

    [System.Security.SecuritySafeCritical]
    internal static unsafe ST_BULK_ITEM ToBulkItem(gcroot_ST_BULK_ITEM* p)
    {
        GCHandle handle = GCHandle.FromIntPtr(new IntPtr(*(int*)p));
        return (ST_BULK_ITEM)handle.Target;
    }

    /// <summary>
    /// Frees the handle, then zeroes the slot so it no longer holds the freed handle value.
    /// </summary>
    [System.Security.SecurityCritical]
    [System.Diagnostics.DebuggerStepThrough]
    internal static unsafe void FreeBulkItemHandle(gcroot_ST_BULK_ITEM* p)
    {
        GCHandle handle = GCHandle.FromIntPtr(new IntPtr(*(int*)p));
        handle.Free();
        *(int*)p = 0;
    }

    /// <summary>
    /// The buffer pointer at offset 0 points either at the object's own storage at offset 4 or at a
    /// heap block, and only the heap block is freed.
    /// </summary>
    internal static unsafe void ReleaseConversionBuffer(ATL.lx* p)
    {
        char* buffer = (char*)*(int*)p;
        if ((nint)buffer != (nint)p + 4)
        {
            free(buffer);
        }
    }
}
