using System.Linq;
using Xunit;
using static Module1;
using static Xunit.Assert;

public unsafe class DialogTests
{
	/// <summary>
	/// Runs the dialog's DoDataExchange once, so every control member is bound before a handler
	/// touches it.
	/// </summary>
	T* Make<T>(delegate*<T*, CDataExchange*, void> ddx) where T : unmanaged
	{
		T* d = Native.Dialog<T>();
		ddx(d, Native.Dx(d));
		return d;
	}

	CDlg365Filters* Filters => Make<CDlg365Filters>(&Filters365DoDataExchange);
	CDlgAbout365* About => Make<CDlgAbout365>(&About365DoDataExchange);
	CDlgMailBoxSelection* Mail => Make<CDlgMailBoxSelection>(&MailBoxSelectionDoDataExchange);
	CDlgNewRegistrationURL* Url => Make<CDlgNewRegistrationURL>(&NewRegistrationUrlDoDataExchange);
	CDlgPleaseWaitDlg* Wait => Make<CDlgPleaseWaitDlg>(&PleaseWaitDoDataExchange);
	CDlgPstTo365Migration* Migration => Make<CDlgPstTo365Migration>(&PstTo365MigrationDoDataExchange);
	CDlgPstTo365WelcomeScreen* Welcome => Make<CDlgPstTo365WelcomeScreen>(&WelcomeScreenDoDataExchange);
	CDlgRecoveryProgress* Recovery => Make<CDlgRecoveryProgress>(&RecoveryProgressDoDataExchange);
	CDlgSaveAs* SaveAs => Make<CDlgSaveAs>(&SaveAsDoDataExchange);
	CDlgSourceTargetMapping* Mapping => Make<CDlgSourceTargetMapping>(&SourceTargetMappingDoDataExchange);
	CNewRegistrationOnline* Registration => Make<CNewRegistrationOnline>(&RegistrationDoDataExchange);

	/// <summary>
	/// Sets the check state of control id (message 241), runs the handler if given, and returns one
	/// digit per id in ids: 1 where that control is enabled, 0 where it is not.
	/// </summary>
	string Click<T>(T* d, int id, uint on, delegate*<T*, void> h, params int[] ids) where T : unmanaged
	{
		SendMessageW(W(d, id).Handle, 241u, on, 0);
		if (h != null) h(d);
		return string.Concat(ids.Select(i => W(d, i).Enabled ? 1 : 0));
	}

	Window W(void* d, int id = 0) => Native.Win(d, id);

	/// <summary>
	/// Returns the code that the handler passed to EndDialog: 1 for OK, 2 for Cancel.
	/// </summary>
	int End<T>(T* d, delegate*<T*, void> h) where T : unmanaged
	{
		h(d);
		return W(d).Result;
	}

	// Each (id, offset): GetDlgItem gives the member bound at that offset.
	void Bound(void* d, params int[] pairs)
	{
		for (int i = 0; i < pairs.Length; i += 2)
			Equal((nint)d + pairs[i + 1], (nint)WndGetDlgItem((CWnd*)d, pairs[i]));
	}

	[Fact]
	public void DoDataExchangeBindsControls()
	{
		Bound(Make<CDlgLicenseConsumedDetail>(&LicenseConsumedDetailDoDataExchange), 1003, 4584, 1082, 4712, 1081, 4840);
		Bound(Make<CDlgShowGroupOptions>(&ShowGroupOptionsDoDataExchange), 1052, 4584);
		Bound(Filters, 1011, 14128, 1013, 14368, 1014, 14496, 1001, 14784, 1002, 17936, 1, 21088, 2, 24240, 1044, 27392, 1045, 30544, 1003, 30672, 1055, 33960, 1047, 37104, 1048, 37232, 1004, 37744);
		Bound(About, 1001, 4584, 1002, 7768, 1003, 10952, 1071, 14144, 1072, 14272);
		Bound(Mail, 1030, 4616, 1012, 14768, 1032, 17992, 1052, 21280, 1045, 21448, 1049, 21584, 1008, 21712, 1009, 24856);
		Bound(Url, 1001, 7760, 1002, 4616, 1, 10904);
		Bound(Wait, 1035, 4584);
		Bound(Migration, 1024, 32096, 1025, 32592, 1026, 32720, 1027, 32848, 1028, 33360, 1029, 33872, 1032, 34384, 1036, 70792, 1040, 73944, 1041, 77096, 1042, 80248, 1043, 83400, 1001, 86552, 1002, 89704, 1003, 92856, 1004, 96008, 1005, 99160, 1006, 102312, 1011, 105464, 1012, 108616, 1013, 111768, 1008, 114920, 1009, 118072, 1007, 121224, 1073, 124384, 1044, 124512, 1045, 127664, 1046, 130816, 1047, 133968, 1049, 137120);
		Bound(Welcome, 1038, 4584, 1001, 4728, 1002, 7880);
		Bound(Recovery, 1003, 4584, 1, 5600, 1001, 8752, 1023, 11936, 1002, 12144, 1061, 15336);
		Bound(SaveAs, 1069, 4592, 1066, 4720, 1067, 7872, 1041, 8000);
		Bound(Mapping, 2, 4584, 1, 7736, 1053, 10888);
		Bound(Registration, 3, 4584, 1, 7728, 1048, 10880, 1045, 11392, 1046, 15784);
	}

	[Fact]
	public void FiltersCheckBoxes()
	{
		var d = Filters;
		int[] a = [1013, 1014], b = [1016, 1017, 1018, 1019, 1020, 1021], c = [1034, 1060];
		// Unchecking 1012 or 1015 disables its group and checking it enables it again. The fifth
		// call only checks 1060 and gives an empty string, which is why there are two spaces. With
		// 1060 checked, checking 1033 leaves 1034 disabled and 1060 enabled, and unchecking 1060
		// then enables 1034.
		Equal("00 11 000000 111111 00  01 11", string.Join(" ",
			Click(d, 1012, 0, &Filters365OnCheckBox1012, a), Click(d, 1012, 1, &Filters365OnCheckBox1012, a),
			Click(d, 1015, 0, &Filters365OnCheckBox1015, b), Click(d, 1015, 1, &Filters365OnCheckBox1015, b),
			Click(d, 1033, 0, &Filters365OnCheckBox1033, c), Click(d, 1060, 1, null),
			Click(d, 1033, 1, &Filters365OnCheckBox1033, c), Click(d, 1060, 0, &Filters365OnCheckBox1060, c)));
	}

	[Fact]
	public void MailBoxChecks()
	{
		var d = Mail;
		int[] ids = [1011, 1001, 1004, 1030, 1005, 1006, 1015, 1010];
		Click(d, 1015, 1, null);
		// The check handler enables the first six ids, disables 1015 and 1010, and checks 1012;
		// the trailing digit is 1012's check state.
		Equal("111111001", Click(d, 0, 0, &MailBoxSelectionCheck, ids) + W(d, 1012).Check);
		Equal("000000110", Click(d, 0, 0, &MailBoxSelectionUncheck, ids) + W(d, 1012).Check);
		// Unchecking 1015 through its handler disables 1010.
		Equal("0", Click(d, 1015, 0, &MailBoxSelectionOnCheckBox1015, 1010));
		// The message handler returns 1 and ends the dialog with Cancel (2).
		Equal(1, MailBoxSelectionOnMessage(d, 0, 0));
		Equal(2, W(d).Result);
	}

	[Fact]
	public void RadiosStoredOnOK()
	{
		var m = Make<CDlgMfaOrLagasyAuth>(&MfaOrLegacyAuthDoDataExchange);
		MfaOrLegacyAuthOnInitDialog(m);
		// Init checks radio 1042 by default.
		Equal(1, W(m, 1042).Check);
		Click(m, 1041, 1, &MfaOrLegacyAuthOnOK);
		// OK stores the state of radio 1041 as one byte at +4584: 1 when checked and 0 when not.
		Equal(1, ((byte*)m)[4584]);
		Click(m, 1041, 0, &MfaOrLegacyAuthOnOK);
		Equal(0, ((byte*)m)[4584]);
		Equal(1, W(m).Result);
		int[] ids = [1041, 1042, 1059, 1060, 1061, 1062, 1063, 1064];
		for (int i = 0; i < 8; i++)
		{
			// Each pass uses a fresh dialog, so only the radio at index i is checked, and OK
			// stores i + 1 at +4584; for example 1059, at index 2, stores 3.
			var d = SaveAs;
			Click(d, ids[i], 1, &SaveAsOnOK);
			Equal($"{i + 1} 1", $"{*(int*)((nint)d + 4584)} {W(d).Result}");
		}
	}

	[Fact]
	public void ProgressMoves()
	{
		var d = Wait;
		PleaseWaitOnInitDialog(d);
		// Init starts timer 1 at 1000 ms and sets the int at +4716 to 1; one tick then moves
		// control 1035 from 0 to 10.
		Equal(1000u, W(d).Timers[1]);
		Equal(1, *(int*)((nint)d + 4716));
		PleaseWaitOnTimer(d, 1);
		Equal(10, W(d, 1035).Position);
		var p = Native.Dialog<CBCGPProgressDlgEx>();
		ProgressDlgOnInitDialog(p);
		// The progress dialog publishes its window handle on init and clears it to 0 on destroy;
		// closing ends it with Cancel (2).
		Equal(W(p).Handle, ProgressDlgWindow);
		ProgressDlgOnUpdatePosition(p, 42, 0);
		Equal(42, W(p).Position);
		ProgressDlgOnDestroy(p);
		Equal(0, ProgressDlgWindow);
		Equal(2, End(p, &ProgressDlgExOnClose));
	}

	[Fact]
	public void WelcomeLayout()
	{
		// +11036, +11037, +4724; 1001 and 1002 (x,y,w,h) at 800 x 600.
		foreach (var (a, b, n, e) in new[] { (1, 0, 0, "730,560,60,20 0,0,0,0"), (0, 1, 2, "690,570,100,20 475,570,200,20"),
			(0, 0, 2, "690,565,100,20 475,565,200,20"), (0, 1, 0, "707,350,83,20 475,570,200,20") })
		{
			var d = Welcome;
			*(short*)((nint)d + 11036) = (short)(a | b << 8);
			*(int*)((nint)d + 4724) = n;
			// Each case needs a fresh dialog, because a control's rectangle from the previous case
			// would stay.
			WelcomeScreenOnSize(d, 0, 800, 600);
			Equal(e, string.Join(" ", new[] { 1001, 1002 }.Select(i => W(d, i)).Select(w => $"{w.X},{w.Y},{w.Width},{w.Height}")));
		}
	}

	/// <summary>
	/// Runs the filter on key codes 27 (Esc), 13 (Enter) and 65 ('A'), written into the message's
	/// wParam at +8, and joins the results.
	/// </summary>
	string Keys<T>(T* d, delegate*<T*, tagMSG*, int> f) where T : unmanaged => string.Concat(new[] { 27, 13, 65 }.Select(k =>
	{
		var m = Native.New<tagMSG>();
		*(int*)((nint)m + 8) = k;
		return f(d, m);
	}));

	[Fact]
	public void EscAndEnterSwallowed()
	{
		// Every dialog gives "110": it swallows Esc and Enter and lets 'A' through.
		Equal("110 110 110 110 110 110 110", string.Join(" ", Keys(Mail, &MailBoxSelectionPreTranslateMessage),
			Keys(Url, &NewRegistrationUrlPreTranslateMessage), Keys(Wait, &PleaseWaitPreTranslateMessage),
			Keys(Migration, &PstTo365MigrationPreTranslateMessage), Keys(Welcome, &WelcomeScreenPreTranslateMessage),
			Keys(Recovery, &RecoveryProgressPreTranslateMessage), Keys(Registration, &RegistrationPreTranslateMessage)));
	}

	[Fact]
	public void DialogsEnd()
	{
		// About and Registration both end with 2 on Cancel; Registration, Mapping and Filters end
		// with 1 on OK.
		Equal("2,1,2,1,1", string.Join(",", End(About, &About365OnCancel), End(Registration, &RegistrationOnOK),
			End(Registration, &RegistrationOnCancel), End(Mapping, &SourceTargetMappingOnOK), End(Filters, &Filters365OnOK)));
	}

	// +4028 set, then clear; +4076, +4080, +2712, +2716 after.
	string Scale<T>(delegate*<T*, void> f) where T : unmanaged => string.Join(" ", new[] { 1, 0 }.Select(on =>
	{
		// Indexes are ints, so p[1007] is +4028, p[1019] is +4076 and p[678] is +2712.
		int* p = (int*)Native.New<T>();
		p[1007] = on; p[1019] = 3; p[1020] = 5; p[678] = 7; p[679] = 9;
		f((T*)p);
		return $"{p[1019]},{p[1020]},{p[678]},{p[679]}";
	}));

	[Fact]
	public void Controls()
	{
		// With the flag set, only 3,5 change, doubled here to 6,10 and tripled in the third
		// control to 9,15; with it clear, only 7,9 change.
		Equal("6,10,7,9 3,5,20,18", Scale<CBCGPReportCtrlEX>(&ReportCtrlExScaleMetrics));
		Equal("6,10,7,9 3,5,20,18", Scale<CBCGPGridCtrlEX>(&GridCtrlExScaleMetrics));
		Equal("9,15,7,9 3,5,30,27", Scale<CBCGPReportCtrlEX1>(&ReportCtrlEx1ScaleMetrics));
		var b = Native.New<CButtonFullColour>();
		CreateDialogWindow((CWnd*)b);
		DisableControlWindow((CWnd*)b);
		False(W(b).Enabled);
		EnableControlWindow((CWnd*)b);
		True(W(b).Enabled);
		int* p = (int*)b, dc = (int*)Native.New<CDC>(), rc = (int*)Native.New<CRect>();
		// The ints at +3144 and +3148 hold 5 and 9; rc[3] is the rectangle's bottom, 40.
		p[786] = 5; p[787] = 9; rc[3] = 40;
		for (uint on = 0; on < 2; on++)
		{
			Click(b, 0, on, null);
			ButtonFullColourFillBackground(b, (CDC*)dc, (CRect*)rc);
			// The fill picks 5 when the button is unchecked and 9 when it is checked, and records
			// the bottom, 40, at the CDC's +28.
			Equal($"{on * 4 + 5} 40", $"{dc[8]} {dc[7]}");
		}
		var m = Native.New<CBitmap>();
		NotEqual(0, LoadBitmapResource(m, 0x10081));
		NotEqual(0, *(int*)((nint)m + 4));
		var l = Native.New<CListCtrl>();
		CreateDialogWindow((CWnd*)l);
		// Inserting "c" at index 1 pushes "b" down, so the list reads a, c, b.
		Equal([0, 1, 1], new[] { (0, "a"), (1, "b"), (1, "c") }.Select(r => InsertListItem(l, r.Item1, NewChars(r.Item2))));
		Equal(["a", "c", "b"], W(l).Items);
		Equal(0, ScrollBarWrapperFilterMessage(Native.New<ScrollBarWrapper>(), 4151, 0, 0));
	}
}
