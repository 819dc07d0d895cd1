// The start: plays MFC's part for each dialog of the files, then flushes one batch of mail.
using System;
using System.Collections.Generic;
using System.Linq;
using Aspose.Email;
using Microsoft.Exchange.WebServices.Data;

/// <summary>
/// Plays the framework's part for each dialog: allocates the object with Module1.@new, creates its
/// window and runs its data exchange. It then sets controls and calls handlers in the order the
/// framework would, and prints what changed. Control state is read back through Window.Get on the
/// handle stored at offset 32 of each window object.
/// </summary>
internal static unsafe class Program
{
    static void Main()
    {
        // Click only sends the check value to the control, so the matching OnCheckBox handler is
        // called right after each Click to run the dialog's reaction.
        var f = Dialog<CDlg365Filters>(&Module1.Filters365DoDataExchange);
        Click(f, 1012, 1);
        Module1.Filters365OnCheckBox1012(f);
        Click(f, 1015, 0);
        Module1.Filters365OnCheckBox1015(f);
        Click(f, 1033, 1);
        Module1.Filters365OnCheckBox1033(f);
        Click(f, 1060, 1);
        Module1.Filters365OnCheckBox1060(f);
        Module1.Filters365OnOK(f);
        Print("Filters365", f, $"{On(f, 1013, 1014)} {On(f, 1016, 1017, 1018, 1019, 1020, 1021)} {On(f, 1034)} {On(f, 1060)}");

        // The six controls are printed as one group after Uncheck and again after Check, so their
        // enabled states can be compared between the two calls.
        int[] six = { 1001, 1004, 1005, 1006, 1011, 1030 };
        var m = Dialog<CDlgMailBoxSelection>(&Module1.MailBoxSelectionDoDataExchange);
        Module1.MailBoxSelectionUncheck(m);
        string text = $"Uncheck: {On(m, six)} {On(m, 1015)} {On(m, 1010)}; ";
        Click(m, 1015, 1);
        Module1.MailBoxSelectionOnCheckBox1015(m);
        text += $"click 1015: {On(m, 1010)}; ";
        Module1.MailBoxSelectionCheck(m);
        text += $"Check: {On(m, six)} {On(m, 1015)} {On(m, 1010)}; {Keys(m, &Module1.MailBoxSelectionPreTranslateMessage)}";
        Module1.MailBoxSelectionOnMessage(m, 0, 0);
        Print("MailBoxSelection", m, text);

        var a = Dialog<CDlgMfaOrLagasyAuth>(&Module1.MfaOrLegacyAuthDoDataExchange);
        Module1.MfaOrLegacyAuthOnInitDialog(a);
        text = $"after OnInitDialog 1041={Win(a, 1041).Check} 1042={Win(a, 1042).Check}; ";
        Click(a, 1041, 1);
        Click(a, 1042, 0);
        Module1.MfaOrLegacyAuthOnOK(a);
        Print("MfaOrLegacyAuth", a, text + $"click 1041, OK: +4584={*(byte*)((nint)a + 4584)}");

        // Each id gets a fresh dialog so that only one button is checked when SaveAsOnOK runs. It
        // writes 1 for 1041, 4 for 1060 and 8 for 1064 into the int at offset 4584.
        foreach (int id in new[] { 1041, 1060, 1064 })
        {
            var s = Dialog<CDlgSaveAs>(&Module1.SaveAsDoDataExchange);
            Click(s, id, 1);
            Module1.SaveAsOnOK(s);
            Print("SaveAs", s, $"click {id}, OK: +4584={*(int*)((nint)s + 4584)}");
        }

        var w = Dialog<CDlgPleaseWaitDlg>(&Module1.PleaseWaitDoDataExchange);
        Module1.PleaseWaitOnInitDialog(w);
        // The interval is read from the window's timer table under id 1, the same id OnTimer is
        // then called with twelve times, and 1035's position is sampled after each tick.
        text = $"timer 1 every {Win(w).Timers[1]} ms; 1035 after each of 12 ticks:";
        for (int i = 0; i < 12; i++)
        {
            Module1.PleaseWaitOnTimer(w, 1);
            text += " " + Win(w, 1035).Position;
        }
        Print("PleaseWait", w, $"{text}; {Keys(w, &Module1.PleaseWaitPreTranslateMessage)}");

        // Each tuple is written into the fields that WelcomeScreenOnSize branches on before it
        // runs at 800x600. Traced through that code, (1,0,0) puts 1001 at 730,560 60x20 and leaves
        // 1002 alone. (0,2,1) gives 1001 690,570 and 1002 475,570. (0,2,0) gives 690,565 and
        // 475,565. (0,1,0) gives 1001 707,350 83x20.
        foreach (var (full, mode, small) in new[] { (1, 0, 0), (0, 2, 1), (0, 2, 0), (0, 1, 0) })
        {
            var ws = Dialog<CDlgPstTo365WelcomeScreen>(&Module1.WelcomeScreenDoDataExchange);
            *(byte*)((nint)ws + 11036) = (byte)full;
            *(byte*)((nint)ws + 11037) = (byte)small;
            *(int*)((nint)ws + 4724) = mode;
            Module1.WelcomeScreenOnSize(ws, 0, 800, 600);
            Print("WelcomeScreen", ws, $"+11036={full} +4724={mode} +11037={small}, size 800x600: {Pos(ws, 1001)}, {Pos(ws, 1002)}; {Keys(ws, &Module1.WelcomeScreenPreTranslateMessage)}");
        }

        // The progress dialog has no data exchange, so passing null skips that step in Dialog.
        var p = Dialog<CBCGPProgressDlgEx>(null);
        Module1.ProgressDlgOnInitDialog(p);
        // ProgressDlgOnInitDialog copies the handle at offset 32 into the static
        // ProgressDlgWindow. ProgressDlgOnDestroy comes last because it resets that static to 0.
        text = $"its handle is its window {Module1.ProgressDlgWindow == *(int*)((nint)p + 32)}; ";
        Module1.ProgressDlgOnUpdatePosition(p, 40, 0);
        Module1.ProgressDlgExOnClose(p);
        Module1.ProgressDlgOnDestroy(p);
        Print("ProgressDlg", p, text + $"update 40: position {Win(p).Position}; close, destroy: handle {Module1.ProgressDlgWindow}");

        var about = Dialog<CDlgAbout365>(&Module1.About365DoDataExchange);
        Module1.About365OnCancel(about);
        Print("About365", about, "Cancel");

        var r = Dialog<CNewRegistrationOnline>(&Module1.RegistrationDoDataExchange);
        text = Keys(r, &Module1.RegistrationPreTranslateMessage);
        Module1.RegistrationOnOK(r);
        Print("Registration", r, text + "; OK");
        // A fresh dialog is made for the Cancel case, since the first one has already ended
        // through OK.
        r = Dialog<CNewRegistrationOnline>(&Module1.RegistrationDoDataExchange);
        Module1.RegistrationOnCancel(r);
        Print("Registration", r, "Cancel");

        var st = Dialog<CDlgSourceTargetMapping>(&Module1.SourceTargetMappingDoDataExchange);
        text = Keys(st, &Module1.SourceTargetMappingPreTranslateMessage);
        Module1.SourceTargetMappingOnOK(st);
        Print("SourceTargetMapping", st, text + "; OK");

        var u = Dialog<CDlgNewRegistrationURL>(&Module1.NewRegistrationUrlDoDataExchange);
        Print("NewRegistrationUrl", u, Keys(u, &Module1.NewRegistrationUrlPreTranslateMessage));
        var mg = Dialog<CDlgPstTo365Migration>(&Module1.PstTo365MigrationDoDataExchange);
        Print("PstTo365Migration", mg, Keys(mg, &Module1.PstTo365MigrationPreTranslateMessage));
        var rp = Dialog<CDlgRecoveryProgress>(&Module1.RecoveryProgressDoDataExchange);
        Print("RecoveryProgress", rp, Keys(rp, &Module1.RecoveryProgressPreTranslateMessage));
        Print("LicenseConsumedDetail", Dialog<CDlgLicenseConsumedDetail>(&Module1.LicenseConsumedDetailDoDataExchange), "no input");
        Print("ShowGroupOptions", Dialog<CDlgShowGroupOptions>(&Module1.ShowGroupOptionsDoDataExchange), "no input");
        Print("GroupToMemberMapping", Dialog<CDlgGroupToMemberMapping>(&Module1.GroupToMemberMappingDoDataExchange), "no input");

        var manager = new CCommonAsposeManager();
        string url = "Inbox";
        List<MailMessage> read = new List<MailMessage>(), unread = new List<MailMessage>();
        List<Item> readItems = new List<Item>(), unreadItems = new List<Item>();
        // The processed-names list is a raw native block sized for CList_CString, and
        // AddBunchRecodrsIfItemCountLimitReached empties it after each flush.
        CList_CString* processed = (CList_CString*)Module1.@new((uint)sizeof(CList_CString));
        ulong totalRead = 0, totalUnread = 0, size = 1000;
        // Twenty-one messages of 1000 bytes each leave totalRead at 21000 and the read list one
        // past the limit of 20. The call below therefore flushes it and zeroes totalRead.
        for (int i = 1; i <= 21; i++)
        {
            Module1.AddMailMessageToList(true, read, new MailMessage { Subject = "Message " + i }, &totalRead, &size, unread, &totalUnread);
        }
        text = $"{read.Count} read messages, {totalRead} bytes -> ";
        Module1.AddBunchRecodrsIfItemCountLimitReached(read, manager, url, readItems, unreadItems, processed, &totalRead, unread, &totalUnread);
        List<Item> folder = manager.Folders[url];
        Console.WriteLine($"Mail batch: {text}{url} holds {folder.Count} items ({folder[0].Subject}..{folder[20].Subject}); read list {read.Count}, items read {readItems.Count} unread {unreadItems.Count}; read total {totalRead}");
    }

    /// <summary>
    /// Allocates the dialog, creates its window, and, when a data exchange function is given,
    /// builds a CDataExchange whose int at offset 4 holds the dialog pointer cast to 32 bits before
    /// calling it.
    /// </summary>
    static T* Dialog<T>(delegate*<T*, CDataExchange*, void> ddx) where T : unmanaged
    {
        T* d = (T*)Module1.@new((uint)sizeof(T));
        Module1.CreateDialogWindow((CWnd*)d);
        if (ddx != null)
        {
            var dx = (CDataExchange*)Module1.@new((uint)sizeof(CDataExchange));
            *(int*)((nint)dx + 4) = (int)d;
            ddx(d, dx);
        }
        return d;
    }

    /// <summary>
    /// With id 0 the dialog itself is used, otherwise its child from WndGetDlgItem. Either way, the
    /// int at offset 32 is the handle that Window.Get looks up.
    /// </summary>
    static Window Win(void* d, int id = 0) => Window.Get(*(int*)((nint)(id == 0 ? d : Module1.WndGetDlgItem((CWnd*)d, id)) + 32));

    static void Click(void* d, int id, uint check) => Module1.SendMessageW(Win(d, id).Handle, 241u, check, 0);

    static string On(void* d, params int[] ids) => string.Join(" ", ids.Select(id => id + (Win(d, id).Enabled ? "=on" : "=off")));

    static string Pos(void* d, int id)
    {
        Window w = Win(d, id);
        return $"{id} at {w.X},{w.Y} {w.Width}x{w.Height}";
    }

    /// <summary>
    /// Reuses one message block, setting the field at offset 8 to 27 and then 13, and reports the
    /// handler's return value for each as Esc and Enter.
    /// </summary>
    static string Keys<T>(T* d, delegate*<T*, tagMSG*, int> pre) where T : unmanaged
    {
        var msg = (tagMSG*)Module1.@new((uint)sizeof(tagMSG));
        *(int*)((nint)msg + 8) = 27;
        int esc = pre(d, msg);
        *(int*)((nint)msg + 8) = 13;
        return $"Esc {esc} Enter {pre(d, msg)}";
    }

    static void Print(string name, void* d, string text)
    {
        // A result of 0 is printed as open, and any other value as the value the dialog ended
        // with.
        int result = Win(d).Result;
        Console.WriteLine($"{name}: {text}; {(result == 0 ? "open" : "ended " + result)}");
    }
}
