// Stand-in for MFC, ATL and BCGControlBar: the members the files call, over the window
// table of Win32.cs, with the native types they name (sized where the tests or the example
// make them in the arena) and the MFC exceptions as managed ones.
using System;
using System.Runtime.InteropServices;

namespace ATL
{
    // CStringW: the address of a null-terminated UTF-16 buffer in the arena.
    [StructLayout(LayoutKind.Sequential, Size = 4)] internal struct CStringW { }
    // CSimpleStringT, the base of CStringW.
    [StructLayout(LayoutKind.Sequential, Size = 4)] internal struct CSimpleStringT { }
    // A conversion buffer: m_psz +0, inline buffer +4.
    [StructLayout(LayoutKind.Sequential, Size = 260)] internal struct lx { }
    [StructLayout(LayoutKind.Sequential, Size = 4)] internal struct CComBSTR { }
    // m_dt +0, m_status +8.
    [StructLayout(LayoutKind.Sequential, Size = 16)] internal struct COleDateTime { }
    [StructLayout(LayoutKind.Sequential, Size = 16)] internal struct COleDateTimeSpan { }
}

// m_hWnd +32.
[StructLayout(LayoutKind.Sequential, Size = 36)] internal struct CWnd { }
internal struct CDialog { }
internal struct CBCGPDialog { }
internal struct CBCGPProgressDlg { }
// m_pDlgWnd +4.
[StructLayout(LayoutKind.Sequential, Size = 16)] internal struct CDataExchange { }
internal struct CObject { }
// m_nMode +24, m_nBufSize +28, m_lpBufCur +36, m_lpBufMax +40, m_lpBufStart +44.
[StructLayout(LayoutKind.Sequential, Size = 48)] internal struct CArchive { }
internal struct CDumpContext { }
[StructLayout(LayoutKind.Sequential, Size = 28)] internal struct CRuntimeClass { }
[StructLayout(LayoutKind.Sequential, Size = 8)] internal struct AFX_MSGMAP { }
// m_dwRestartManagerSupportFlags +172.
[StructLayout(LayoutKind.Sequential, Size = 176)] internal struct CWinApp { }
internal struct CBCGPButton { }
// m_hDC +4; the stand-in keeps the last FillSolidRect at +16 (rectangle) and +32 (colour).
[StructLayout(LayoutKind.Sequential, Size = 36)] internal struct CDC { }
[StructLayout(LayoutKind.Sequential, Size = 16)] internal struct CRect { }
// m_hObject +4.
[StructLayout(LayoutKind.Sequential, Size = 8)] internal struct CGdiObject { }
[StructLayout(LayoutKind.Sequential, Size = 8)] internal struct CBitmap { }
[StructLayout(LayoutKind.Sequential, Size = 36)] internal struct CListCtrl { }
internal struct CBCGPGridRow { }
internal struct CBCGPGridItem { }
internal struct CBCGPGridCtrl { }
internal struct CBCGPReportCtrl { }
internal struct CBCGPEdit { }
internal struct CBCGPListCtrl { }
internal struct CBCGPInternalScrollBarWrapper { }
internal struct CBCGPVisualManager2013 { }
// vt +0, value +8.
[StructLayout(LayoutKind.Sequential, Size = 16)] internal struct COleVariant { }
[StructLayout(LayoutKind.Sequential, Size = 16)] internal struct _variant_t { }
[StructLayout(LayoutKind.Sequential, Size = 16)] internal struct tagVARIANT { }
internal struct __POSITION { }
// wParam +8.
[StructLayout(LayoutKind.Sequential, Size = 28)] internal struct tagMSG { }
[StructLayout(LayoutKind.Sequential, Size = 16)] internal struct tagRECT { }
internal struct tagCREATESTRUCTW { }
internal struct _SECURITY_ATTRIBUTES { }
internal struct HKEY__ { }

// The CList instantiations: m_pNodeHead +4, m_pNodeTail +8, m_nCount +12, m_pNodeFree +16,
// m_pBlocks +20, m_nBlockSize +24; a node holds pNext +0, pPrev +4, data +8.
[StructLayout(LayoutKind.Sequential, Size = 28)] internal struct CList_CString { [StructLayout(LayoutKind.Sequential, Size = 12)] internal struct CNode { } }
[StructLayout(LayoutKind.Sequential, Size = 28)] internal struct y { [StructLayout(LayoutKind.Sequential, Size = 12)] internal struct CNode { } }
[StructLayout(LayoutKind.Sequential, Size = 28)] internal struct CList_CBCGPGridRow { [StructLayout(LayoutKind.Sequential, Size = 12)] internal struct CNode { } }
[StructLayout(LayoutKind.Sequential, Size = 28)] internal struct iw { [StructLayout(LayoutKind.Sequential, Size = 12)] internal struct CNode { } }

internal class CException : Exception { internal CException(string message) : base(message) { } }
internal sealed class CInvalidArgException : CException { internal CInvalidArgException() : base("invalid argument") { } }
internal sealed class CMemoryException : CException { internal CMemoryException() : base("out of memory") { } }
internal sealed class CArchiveException : CException
{
    internal readonly int m_cause;
    internal CArchiveException(int cause) : base("archive exception " + cause) { m_cause = cause; }
}
internal sealed class COleException : CException
{
    internal readonly int m_sc;
    internal COleException(int sc) : base("OLE exception 0x" + sc.ToString("X8")) { m_sc = sc; }
}

internal partial class Module1
{
    // CDialog::Create: gives the dialog object a window of its own.
    internal static unsafe int CreateDialogWindow(CWnd* p)
    {
        return *(int*)((nint)p + 32) = Window.Create().Handle;
    }

    // DDX_Control
    internal static unsafe void DDX_Control(CDataExchange* pDX, int nIDC, CWnd* rControl)
    {
        Window child = Window.Child(*(int*)(*(int*)((nint)pDX + 4) + 32), nIDC);
        *(int*)((nint)rControl + 32) = child.Handle;
        child.Bound = (int)rControl;
    }

    // CWnd::GetDlgItem
    internal static unsafe CWnd* WndGetDlgItem(CWnd* p, int nID)
    {
        Window child = Window.Child(*(int*)((nint)p + 32), nID);
        if (child == null)
        {
            return null;
        }
        if (child.Bound == 0 && child.Temp == 0)
        {
            CWnd* temp = (CWnd*)@new((uint)sizeof(CWnd));
            *(int*)((nint)temp + 32) = child.Handle;
            child.Temp = (int)temp;
        }
        return (CWnd*)(child.Bound != 0 ? child.Bound : child.Temp);
    }

    // CWnd::EnableWindow
    internal static unsafe int WndEnableWindow(CWnd* p, int bEnable)
    {
        return EnableWindow(*(int*)((nint)p + 32), bEnable);
    }

    // CWnd::MoveWindow
    internal static unsafe void WndMoveWindow(CWnd* p, int x, int y, int nWidth, int nHeight, int bRepaint)
    {
        Window w = Window.Get(*(int*)((nint)p + 32));
        // MFC's MoveWindow repaints the window when bRepaint is nonzero and moves the real window.
        // This stub ignores bRepaint and only records the new position and size in the window
        // table.
        w.X = x;
        w.Y = y;
        w.Width = nWidth;
        w.Height = nHeight;
    }

    // CDialog::OnOK
    internal static unsafe void DialogOnOK(CDialog* p)
    {
        // MFC's CDialog::OnOK calls UpdateData(TRUE) first and ends the dialog only if that data
        // exchange succeeds. This stub skips the data exchange and always ends the dialog with 1.
        EndDialog(*(int*)((nint)p + 32), 1);
    }

    // CBCGPDialog::OnOK
    internal static unsafe void BCGPDialogOnOK(CBCGPDialog* p)
    {
        EndDialog(*(int*)((nint)p + 32), 1);
    }

    // CDialog::OnCancel
    internal static unsafe void DialogOnCancel(CDialog* p)
    {
        EndDialog(*(int*)((nint)p + 32), 2);
    }

    // CBCGPProgressDlg::OnClose
    internal static unsafe void BCGPProgressDlgOnClose(CBCGPProgressDlg* p)
    {
        EndDialog(*(int*)((nint)p + 32), 2);
    }

    // CBCGPDialog::OnInitDialog
    internal static unsafe int BCGPDialogOnInitDialog(CBCGPDialog* p)
    {
        // MFC's dialog OnInitDialog runs data exchange through UpdateData(FALSE) before returning
        // TRUE. This stub returns 1 without calling DoDataExchange, so controls are bound only
        // where DDX_Control is called directly.
        return 1;
    }

    // CBCGPProgressDlg::OnInitDialog
    internal static unsafe int BCGPProgressDlgOnInitDialog(CBCGPProgressDlg* p)
    {
        return 1;
    }

    // CBCGPDialog::PreTranslateMessage
    internal static unsafe int BCGPDialogPreTranslateMessage(CBCGPDialog* p, tagMSG* pMsg)
    {
        return 0;
    }

    // CBCGPDialog::OnCreate
    internal static unsafe int BCGPDialogOnCreate(CBCGPDialog* p, tagCREATESTRUCTW* lpCreateStruct)
    {
        return 0;
    }

    // CBCGPInternalScrollBarWrapper::FilterMessage
    internal static unsafe int BCGPInternalScrollBarWrapperFilterMessage(CBCGPInternalScrollBarWrapper* p, uint message, uint wParam, int lParam)
    {
        return 0;
    }

    // CBCGPDialog::OnSize
    internal static unsafe void BCGPDialogOnSize(CBCGPDialog* p, uint nType, int cx, int cy)
    {
    }

    // CBCGPDialog::OnSysCommand
    internal static unsafe void BCGPDialogOnSysCommand(CBCGPDialog* p, uint nID, int lParam)
    {
    }

    // The base handler that OnTimer and OnDestroy end with.
    internal static unsafe void WndBaseHandler(CWnd* p)
    {
    }

    // CWnd::Default
    internal static unsafe void WndDefault(CWnd* p)
    {
    }

    // CBCGPButton::DrawItem
    internal static unsafe void BCGPButtonDrawItem(CBCGPButton* p)
    {
    }

    // CBCGPEdit::PreSubclassWindow
    internal static unsafe void BCGPEditPreSubclassWindow(CBCGPEdit* p)
    {
    }

    // The base grid control's metrics.
    internal static unsafe void BCGPGridCtrlScaleMetrics(CBCGPGridCtrl* p)
    {
    }

    // The destructors of CBCGPGridCtrl, CBCGPReportCtrl, CBCGPGridItem, CBCGPListCtrl and
    // CBCGPVisualManager2013.
    internal static unsafe void BCGPGridCtrlDestructor(CBCGPGridCtrl* p)
    {
    }

    internal static unsafe void BCGPReportCtrlDestructor(CBCGPReportCtrl* p)
    {
    }

    internal static unsafe void BCGPGridItemDestructor(CBCGPGridItem* p)
    {
    }

    internal static unsafe void BCGPListCtrlDestructor(CBCGPListCtrl* p)
    {
    }

    internal static unsafe void BCGPVisualManager2013Destructor(CBCGPVisualManager2013* p)
    {
    }

    // CBCGPProgressDlg::SetPos
    internal static unsafe void BCGPProgressDlgSetPos(CBCGPProgressDlg* p, int nPos)
    {
        Window.Get(*(int*)((nint)p + 32)).Position = nPos;
    }

    // CBCGPButton::IsChecked
    internal static unsafe int BCGPButtonIsChecked(CBCGPButton* p)
    {
        return Window.Get(*(int*)((nint)p + 32)).Check;
    }

    // CDC::FillSolidRect
    internal static unsafe void DCFillSolidRect(CDC* p, tagRECT* lpRect, uint clr)
    {
        *(tagRECT*)((nint)p + 16) = *lpRect;
        *(uint*)((nint)p + 32) = clr;
    }

    // CGdiObject::Attach
    internal static unsafe int GdiObjectAttach(CGdiObject* p, void* hObject)
    {
        *(int*)((nint)p + 4) = (int)hObject;
        // MFC's CGdiObject::Attach returns FALSE for a null handle and leaves the object
        // unchanged. This stub writes the handle at +4 even when it is null, and only then returns
        // 0.
        return hObject != null ? 1 : 0;
    }

    // AfxFindResourceHandle: the program's module handle, the image base of a 32-bit program.
    internal static int AfxFindResourceHandle(uint lpszName, int lpszType)
    {
        return 0x400000;
    }

    // CListCtrl::InsertItem
    internal static unsafe int ListCtrlInsertItem(CListCtrl* p, uint nMask, int nItem, char* lpszItem, uint nState, uint nStateMask, int nImage, int lParam)
    {
        Window w = Window.Get(*(int*)((nint)p + 32));
        if (w == null)
        {
            return -1;
        }
        lock (w)
        {
            int index = Math.Min(Math.Max(nItem, 0), w.Items.Count);
            w.Items.Insert(index, new string(lpszItem));
            return index;
        }
    }

    private static int runtimeClass, appRuntimeClass, visualManagerRuntimeClass;

    // The dialogs' shared CRuntimeClass record.
    internal static unsafe CRuntimeClass* GetThisClass()
    {
        return (CRuntimeClass*)Record(ref runtimeClass, (uint)sizeof(CRuntimeClass));
    }

    // The application's CRuntimeClass record.
    internal static unsafe CRuntimeClass* AppGetThisClass()
    {
        return (CRuntimeClass*)Record(ref appRuntimeClass, (uint)sizeof(CRuntimeClass));
    }

    // The visual manager's CRuntimeClass record.
    internal static unsafe CRuntimeClass* VisualManagerGetThisClass()
    {
        return (CRuntimeClass*)Record(ref visualManagerRuntimeClass, (uint)sizeof(CRuntimeClass));
    }

    internal static void AfxThrowInvalidArgException()
    {
        throw new CInvalidArgException();
    }

    internal static void AfxThrowArchiveException(int cause, int lpszArchiveName)
    {
        throw new CArchiveException(cause);
    }

    internal static void AfxThrowMemoryException()
    {
        throw new CMemoryException();
    }

    internal static void AfxThrowOleException(int sc)
    {
        throw new COleException(sc);
    }

    // CPlex::FreeDataChain: the blocks are chained through their first 4 bytes.
    internal static unsafe void PlexFreeDataChain(int p)
    {
        while (p != 0)
        {
            int next = *(int*)p;
            delete((void*)p);
            p = next;
        }
    }

    // A null-terminated copy of s in the arena.
    internal static unsafe char* NewChars(string s)
    {
        char* chars = (char*)@new((uint)(s.Length + 1) * 2u);
        for (int i = 0; i < s.Length; i++)
        {
            chars[i] = s[i];
        }
        return chars;
    }

    // CStringW::CStringW(const wchar_t*)
    internal static unsafe ATL.CStringW* CStringConstruct(ATL.CStringW* p, char* psz)
    {
        *(int*)p = (int)NewChars(new string(psz));
        return p;
    }

    // CStringW::Compare: ordinal.
    internal static unsafe int CStringCompare(ATL.CStringW* p, char* psz)
    {
        return Math.Sign(string.CompareOrdinal(new string(CStringGetString((ATL.CSimpleStringT*)p)), new string(psz)));
    }

    // CSimpleStringT::GetString
    internal static unsafe char* CStringGetString(ATL.CSimpleStringT* p)
    {
        return (char*)*(int*)p;
    }

    // CStringW::~CStringW
    internal static unsafe void CStringDestructor(ATL.CStringW* p)
    {
        delete((void*)*(int*)p);
        *(int*)p = 0;
    }

    private static unsafe void Assign(ATL.CStringW* p, string s)
    {
        delete((void*)*(int*)p);
        *(int*)p = (int)NewChars(s);
    }

    // CStringW::Remove
    internal static unsafe int CStringRemove(ATL.CStringW* p, char chRemove)
    {
        string s = new string(CStringGetString((ATL.CSimpleStringT*)p));
        string kept = s.Replace(chRemove.ToString(), "");
        Assign(p, kept);
        return s.Length - kept.Length;
    }

    // CStringW::TrimRight
    internal static unsafe ATL.CStringW* CStringTrimRight(ATL.CStringW* p)
    {
        Assign(p, new string(CStringGetString((ATL.CSimpleStringT*)p)).TrimEnd());
        return p;
    }

    // CStringW::TrimLeft
    internal static unsafe ATL.CStringW* CStringTrimLeft(ATL.CStringW* p)
    {
        Assign(p, new string(CStringGetString((ATL.CSimpleStringT*)p)).TrimStart());
        return p;
    }

    // COleVariant::operator=(LPCTSTR)
    internal static unsafe COleVariant* OleVariantAssign(COleVariant* p, char* lpszSrc)
    {
        VariantClear((tagVARIANT*)p);
        *(short*)p = 8;
        *(int*)((nint)p + 8) = SysAllocString(lpszSrc);
        return p;
    }

    // CArchive::CArchive over a memory buffer of nBufSize bytes, holding nLength bytes when loading.
    internal static unsafe CArchive* ArchiveConstruct(CArchive* ar, int nMode, byte* lpBuf, int nBufSize, int nLength)
    {
        *(int*)((nint)ar + 24) = nMode;
        *(int*)((nint)ar + 28) = nBufSize;
        *(int*)((nint)ar + 36) = (int)lpBuf;
        *(int*)((nint)ar + 40) = (int)lpBuf + ((nMode & 1) != 0 ? nLength : nBufSize);
        *(int*)((nint)ar + 44) = (int)lpBuf;
        return ar;
    }

    // CArchive::Write: appends, moving to a larger buffer when this one is full.
    internal static unsafe void ArchiveWrite(CArchive* ar, void* lpBuf, uint nMax)
    {
        int start = *(int*)((nint)ar + 44);
        int used = *(int*)((nint)ar + 36) - start;
        // MFC's CArchive::Write throws a CArchiveException when the archive is loading, and
        // flushes a full buffer to its file. This stub makes no mode check. When the buffer is
        // full it moves the data to a larger arena block instead, sized used + nMax + the old
        // size. For example, 60 bytes used in a 64-byte buffer plus a 10-byte write gives a
        // 134-byte buffer.
        if (used + nMax > *(int*)((nint)ar + 28))
        {
            int size = used + (int)nMax + *(int*)((nint)ar + 28);
            byte* larger = (byte*)@new((uint)size);
            Buffer.MemoryCopy((void*)start, larger, size, used);
            ArchiveConstruct(ar, *(int*)((nint)ar + 24), larger, size, 0);
            *(int*)((nint)ar + 36) += used;
        }
        Buffer.MemoryCopy(lpBuf, (void*)*(int*)((nint)ar + 36), nMax, nMax);
        *(int*)((nint)ar + 36) += (int)nMax;
    }

    // CArchive::Read: up to nMax bytes from the position; returns how many.
    internal static unsafe uint ArchiveRead(CArchive* ar, void* lpBuf, uint nMax)
    {
        int cur = *(int*)((nint)ar + 36);
        // MFC's CArchive::Read refills its buffer from the file when the buffer runs out. This
        // stub returns only the bytes left before m_lpBufMax, so a short count means the memory
        // buffer has no more data.
        uint count = Math.Min(nMax, (uint)(*(int*)((nint)ar + 40) - cur));
        Buffer.MemoryCopy((void*)cur, lpBuf, nMax, count);
        *(int*)((nint)ar + 36) = cur + (int)count;
        return count;
    }
}
