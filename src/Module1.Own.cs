// The program's own parts that the rest of Module1 uses: its native types, sized to cover
// every offset the files touch (a dialog's controls are bound at the offsets its
// DoDataExchange names, each control's window handle 32 bytes in), the message-map records,
// the tree tidies, the progress dialog's handle and the mail batch upload.
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Threading;
using Aspose.Email;
using Microsoft.Exchange.WebServices.Data;

// The application: CWinApp, then its four lists at +1040, +1068, +1096, +1124.
[StructLayout(LayoutKind.Sequential, Size = 1152)] [NativeCppClass] internal struct CKernelForPstPasswordApp { }
[StructLayout(LayoutKind.Sequential, Size = 4584)] [NativeCppClass] internal struct CDlgGroupToMemberMapping { }
[StructLayout(LayoutKind.Sequential, Size = 4876)] [NativeCppClass] internal struct CDlgLicenseConsumedDetail { }
[StructLayout(LayoutKind.Sequential, Size = 37780)] [NativeCppClass] internal struct CDlg365Filters { }
[StructLayout(LayoutKind.Sequential, Size = 14308)] [NativeCppClass] internal struct CDlgAbout365 { }
[StructLayout(LayoutKind.Sequential, Size = 24892)] [NativeCppClass] internal struct CDlgMailBoxSelection { }
[StructLayout(LayoutKind.Sequential, Size = 4588)] [NativeCppClass] internal struct CDlgMfaOrLagasyAuth { }
[StructLayout(LayoutKind.Sequential, Size = 10940)] [NativeCppClass] internal struct CDlgNewRegistrationURL { }
[StructLayout(LayoutKind.Sequential, Size = 4720)] [NativeCppClass] internal struct CDlgPleaseWaitDlg { }
[StructLayout(LayoutKind.Sequential, Size = 137156)] [NativeCppClass] internal struct CDlgPstTo365Migration { }
[StructLayout(LayoutKind.Sequential, Size = 11040)] [NativeCppClass] internal struct CDlgPstTo365WelcomeScreen { }
[StructLayout(LayoutKind.Sequential, Size = 15372)] [NativeCppClass] internal struct CDlgRecoveryProgress { }
[StructLayout(LayoutKind.Sequential, Size = 8036)] [NativeCppClass] internal struct CDlgSaveAs { }
[StructLayout(LayoutKind.Sequential, Size = 4620)] [NativeCppClass] internal struct CDlgShowGroupOptions { }
[StructLayout(LayoutKind.Sequential, Size = 10924)] [NativeCppClass] internal struct CDlgSourceTargetMapping { }
[StructLayout(LayoutKind.Sequential, Size = 15820)] [NativeCppClass] internal struct CNewRegistrationOnline { }
[StructLayout(LayoutKind.Sequential, Size = 36)] [NativeCppClass] internal struct CBCGPProgressDlgEx { }
[StructLayout(LayoutKind.Sequential, Size = 4084)] [NativeCppClass] internal struct CBCGPGridCtrlEX { }
[StructLayout(LayoutKind.Sequential, Size = 4084)] [NativeCppClass] internal struct CBCGPReportCtrlEX { }
[StructLayout(LayoutKind.Sequential, Size = 4084)] [NativeCppClass] internal struct CBCGPReportCtrlEX1 { }
[StructLayout(LayoutKind.Sequential, Size = 36)] [NativeCppClass] internal struct CBCGPGridCtrlFilter1 { }
[StructLayout(LayoutKind.Sequential, Size = 4)] [NativeCppClass] internal struct CBCGPGridItemExCombo { }
[StructLayout(LayoutKind.Sequential, Size = 4)] [NativeCppClass] internal struct CBCGPGridItemExCombo1 { }
[StructLayout(LayoutKind.Sequential, Size = 36)] [NativeCppClass] internal struct CBCGPEditEx { }
[StructLayout(LayoutKind.Sequential, Size = 36)] [NativeCppClass] internal struct CBCGPEditEx1 { }
[StructLayout(LayoutKind.Sequential, Size = 36)] [NativeCppClass] internal struct CBCGPListCtrlEx { }
// Colours at +3144 (clear) and +3148 (checked).
[StructLayout(LayoutKind.Sequential, Size = 3152)] [NativeCppClass] internal struct CButtonFullColour { }
[StructLayout(LayoutKind.Sequential, Size = 36)] [NativeCppClass] internal struct CExplorer1 { }
[StructLayout(LayoutKind.Sequential, Size = 4)] [NativeCppClass] internal struct CVisualManager2013WithCaptionIcon { }
// The open key at +0.
[StructLayout(LayoutKind.Sequential, Size = 4)] [NativeCppClass] internal struct CRegistry { }
[StructLayout(LayoutKind.Sequential, Size = 4)] [NativeCppClass] internal struct Crc32 { }
// A CString at +8.
[StructLayout(LayoutKind.Sequential, Size = 12)] [NativeCppClass] internal struct ST_IMAP_INFO { }
// A CString at +8.
[StructLayout(LayoutKind.Sequential, Size = 12)] [NativeCppClass] internal struct ListItemUpdationInfo { }
// gcroot<CCommonAsposeManager^>: a GCHandle's value.
[StructLayout(LayoutKind.Sequential, Size = 4)] [NativeCppClass] internal struct gcroot_CCommonAsposeManager { }
// gcroot<ST_BULK_ITEM^>.
[StructLayout(LayoutKind.Sequential, Size = 4)] [NativeCppClass] internal struct gcroot_ST_BULK_ITEM { }
// The scroll-bar wrapper, 128 bytes into its owner window.
[StructLayout(LayoutKind.Sequential, Size = 4)] [NativeCppClass] internal struct ScrollBarWrapper { }

// Only its type is used: a GCHandle of gcroot_ST_BULK_ITEM keeps one alive.
internal class ST_BULK_ITEM
{
}

internal partial class Module1
{
    // The progress dialog's window handle while it is open.
    internal static int ProgressDlgWindow;

    private static readonly int[] messageMaps = new int[17];

    // A record made once in the arena; cell keeps its address.
    internal static unsafe void* Record(ref int cell, uint size)
    {
        if (cell == 0)
        {
            void* record = @new(size);
            if (Interlocked.CompareExchange(ref cell, (int)record, 0) != 0)
            {
                delete(record);
            }
        }
        return (void*)cell;
    }

    // CDlgGroupToMemberMapping's message map.
    internal static unsafe AFX_MSGMAP* GroupToMemberMappingGetThisMessageMap()
    {
        return (AFX_MSGMAP*)Record(ref messageMaps[0], (uint)sizeof(AFX_MSGMAP));
    }

    // CDlgLicenseConsumedDetail's message map.
    internal static unsafe AFX_MSGMAP* LicenseConsumedDetailGetThisMessageMap()
    {
        return (AFX_MSGMAP*)Record(ref messageMaps[1], (uint)sizeof(AFX_MSGMAP));
    }

    // CDlg365Filters's message map.
    internal static unsafe AFX_MSGMAP* Filters365GetThisMessageMap()
    {
        return (AFX_MSGMAP*)Record(ref messageMaps[2], (uint)sizeof(AFX_MSGMAP));
    }

    // CDlgAbout365's message map.
    internal static unsafe AFX_MSGMAP* About365GetThisMessageMap()
    {
        return (AFX_MSGMAP*)Record(ref messageMaps[3], (uint)sizeof(AFX_MSGMAP));
    }

    // CDlgMailBoxSelection's message map.
    internal static unsafe AFX_MSGMAP* MailBoxSelectionGetThisMessageMap()
    {
        return (AFX_MSGMAP*)Record(ref messageMaps[4], (uint)sizeof(AFX_MSGMAP));
    }

    // CDlgMfaOrLagasyAuth's message map.
    internal static unsafe AFX_MSGMAP* MfaOrLegacyAuthGetThisMessageMap()
    {
        return (AFX_MSGMAP*)Record(ref messageMaps[5], (uint)sizeof(AFX_MSGMAP));
    }

    // CDlgNewRegistrationURL's message map.
    internal static unsafe AFX_MSGMAP* NewRegistrationUrlGetThisMessageMap()
    {
        return (AFX_MSGMAP*)Record(ref messageMaps[6], (uint)sizeof(AFX_MSGMAP));
    }

    // CDlgPleaseWaitDlg's message map.
    internal static unsafe AFX_MSGMAP* PleaseWaitGetThisMessageMap()
    {
        return (AFX_MSGMAP*)Record(ref messageMaps[7], (uint)sizeof(AFX_MSGMAP));
    }

    // CDlgPstTo365Migration's message map.
    internal static unsafe AFX_MSGMAP* PstTo365MigrationGetThisMessageMap()
    {
        return (AFX_MSGMAP*)Record(ref messageMaps[8], (uint)sizeof(AFX_MSGMAP));
    }

    // CDlgPstTo365WelcomeScreen's message map.
    internal static unsafe AFX_MSGMAP* WelcomeScreenGetThisMessageMap()
    {
        return (AFX_MSGMAP*)Record(ref messageMaps[9], (uint)sizeof(AFX_MSGMAP));
    }

    // CDlgRecoveryProgress's message map.
    internal static unsafe AFX_MSGMAP* RecoveryProgressGetThisMessageMap()
    {
        return (AFX_MSGMAP*)Record(ref messageMaps[10], (uint)sizeof(AFX_MSGMAP));
    }

    // CDlgSaveAs's message map.
    internal static unsafe AFX_MSGMAP* SaveAsGetThisMessageMap()
    {
        return (AFX_MSGMAP*)Record(ref messageMaps[11], (uint)sizeof(AFX_MSGMAP));
    }

    // CDlgShowGroupOptions's message map.
    internal static unsafe AFX_MSGMAP* ShowGroupOptionsGetThisMessageMap()
    {
        return (AFX_MSGMAP*)Record(ref messageMaps[12], (uint)sizeof(AFX_MSGMAP));
    }

    // CDlgSourceTargetMapping's message map.
    internal static unsafe AFX_MSGMAP* SourceTargetMappingGetThisMessageMap()
    {
        return (AFX_MSGMAP*)Record(ref messageMaps[13], (uint)sizeof(AFX_MSGMAP));
    }

    // CKernelForPstPasswordApp's message map.
    internal static unsafe AFX_MSGMAP* AppGetThisMessageMap()
    {
        return (AFX_MSGMAP*)Record(ref messageMaps[14], (uint)sizeof(AFX_MSGMAP));
    }

    // CNewRegistrationOnline's message map.
    internal static unsafe AFX_MSGMAP* RegistrationGetThisMessageMap()
    {
        return (AFX_MSGMAP*)Record(ref messageMaps[15], (uint)sizeof(AFX_MSGMAP));
    }

    // CBCGPProgressDlgEx's message map.
    internal static unsafe AFX_MSGMAP* ProgressDlgGetThisMessageMap()
    {
        return (AFX_MSGMAP*)Record(ref messageMaps[16], (uint)sizeof(AFX_MSGMAP));
    }

    // std::_Tree::_Tidy for the first tree: erases it from the root, then frees the head node.
    internal static unsafe void TidyFirstTree(std.iu* p, std.iy* _Al)
    {
        std.iv* head = (std.iv*)*(int*)p;
        EraseFirstTree(p, _Al, (std.iv*)*(int*)((nint)head + 4));
        delete((void*)head, 24u);
        *(int*)p = 0;
        *(int*)((nint)p + 4) = 0;
    }

    // The same for the second tree.
    internal static unsafe void TidySecondTree(std.ks* p, std.ku* _Al)
    {
        std.kr* head = (std.kr*)*(int*)p;
        EraseSecondTree(p, _Al, (std.kr*)*(int*)((nint)head + 4));
        delete((void*)head, 24u);
        *(int*)p = 0;
        *(int*)((nint)p + 4) = 0;
    }

    // Uploads one batch: waits out a token refresh, appends the messages to the Office 365
    // folder at strFolderUrl, keeps the items that come back with the read or the unread ones,
    // and empties the batch.
    internal static void AddBunchRecords(CCommonAsposeManager pCCommonAsposeManager, string strFolderUrl, List<MailMessage> strListMessages, bool bRead, List<Item> strListMessagesReadEWS, List<Item> strListMessagesUnreadEWS)
    {
        CheckAndWaitPtr(pCCommonAsposeManager);
        List<Item> items = pCCommonAsposeManager.AppendMessages(strFolderUrl, strListMessages);
        (bRead ? strListMessagesReadEWS : strListMessagesUnreadEWS).AddRange(items);
        strListMessages.Clear();
    }
}
