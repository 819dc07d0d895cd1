/*
 * Helpers for several MFC dialogs, grid controls and containers, each working on a raw object
 * pointer through fixed byte offsets. Most dialog helpers read a control's window handle from 32
 * bytes into its wrapper. DoDataExchange methods bind resource IDs to member controls.
 * PreTranslateMessage methods swallow Enter and Escape key codes. Check-box handlers enable or
 * disable dependent controls, sometimes calling another handler so that the last one decides.
 * Allocation helpers send large requests through AllocateAligned, and the list helpers share one
 * layout: head at +4, count at +12, free list at +16 and block chain at +20.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Security;

internal partial class Module1
{
	internal static unsafe CRuntimeClass* GetGroupToMemberMappingRuntimeClass()
	{
		return GetThisClass();
	}

	internal static unsafe void GroupToMemberMappingDoDataExchange(CDlgGroupToMemberMapping* p, CDataExchange* pDX)
	{
	}

	internal static unsafe AFX_MSGMAP* GroupToMemberMappingGetMessageMap(CDlgGroupToMemberMapping* p)
	{
		return GroupToMemberMappingGetThisMessageMap();
	}

	internal static unsafe void EnableControlWindow(CWnd* p)
	{
		// The int at +32 of the wrapper is used as the window handle. Passing 1 enables the
		// window; DisableControlWindow below passes 0 to the same handle.
		EnableWindow(*(int*)((nint)p + 32), 1);
	}

	internal static unsafe void DisableControlWindow(CWnd* p)
	{
		EnableWindow(*(int*)((nint)p + 32), 0);
	}

	internal static unsafe void WndDoDataExchange(CWnd* p, CDataExchange* pDX)
	{
	}

	internal static unsafe void FreeMemory(void* p)
	{
		delete(p);
	}

	internal static unsafe void ObjectSerialize(CObject* p, CArchive* ar)
	{
	}

	internal static unsafe void ObjectAssertValid(CObject* p)
	{
	}

	internal static unsafe void ObjectDump(CObject* p, CDumpContext* dc)
	{
	}

	internal static unsafe CRuntimeClass* GetLicenseConsumedDetailRuntimeClass()
	{
		return GetThisClass();
	}

	internal static unsafe void LicenseConsumedDetailDoDataExchange(CDlgLicenseConsumedDetail* p, CDataExchange* pDX)
	{
		// Binds controls 1003, 1082 and 1081 to the members at +4584, +4712 and +4840. Each offset
		// must match that member's place in the dialog object, or the control attaches to the
		// wrong memory.
		DDX_Control(pDX, 1003, (CWnd*)((nint)p + 4584));
		DDX_Control(pDX, 1082, (CWnd*)((nint)p + 4712));
		DDX_Control(pDX, 1081, (CWnd*)((nint)p + 4840));
	}

	internal static unsafe AFX_MSGMAP* LicenseConsumedDetailGetMessageMap(CDlgLicenseConsumedDetail* p)
	{
		return LicenseConsumedDetailGetThisMessageMap();
	}

	internal static unsafe uint WideStringMaxSize(std.wstring* p)
	{
		// AllocateWideChars refuses counts above 2147483647, one more than this bound.
		return 2147483646u;
	}

	internal static unsafe void* AllocateAligned(uint _Bytes)
	{
		// The 35 extra bytes cover 31 bytes of alignment slack plus 4 bytes for the saved block
		// pointer; a sum that wraps past uint.MaxValue is not greater than _Bytes and goes to _Xlength_error.
		uint total = _Bytes + 35u;
		if (total <= _Bytes)
		{
			_Xlength_error();
		}
		uint block = (uint)@new(total);
		if (block != 0u)
		{
			// Adding 35 and clearing the low five bits with the mask gives the first 32-byte
			// boundary with at least 4 bytes before it. For block 4096 this is (4096 + 35) & mask
			// = 4128, and 4096 is stored at 4124, so the real start can be found from the result.
			void* result = (void*)((block + 35u) & 4294967264u);
			*(int*)((nint)result - 4) = (int)block;
			return result;
		}
		_invalid_parameter_noinfo_noreturn();
		return null;
	}

	internal static unsafe char* AllocateWideChars(std.allocator_wchar_t* p, uint _Count)
	{
		// Counts above 2147483647 are refused before doubling, so the byte size 2 * _Count always
		// fits a uint (at most 4294967294).
		if (_Count > 2147483647u)
		{
			_Xlength_error();
		}
		uint size = _Count * 2u;
		void* result;
		// Requests of 4096 bytes or more take the aligned path. For example, 3000 characters need
		// 6000 bytes and go to AllocateAligned, 100 characters need 200 bytes and go straight to
		// @new, and zero characters return null without allocating.
		if (size >= 4096u)
		{
			result = AllocateAligned(size);
		}
		else if (size != 0u)
		{
			result = @new(size);
		}
		else
		{
			result = null;
		}
		return (char*)result;
	}

	internal static unsafe void BoxDestructor(std.ej._Bxty* p)
	{
	}

	internal static unsafe void AllocatorDestructor(std.ek* p)
	{
	}

	internal static unsafe char* WideStringBuffer(std.wstring* p)
	{
		char* result = (char*)p;
		// The int at +20 is the capacity. At 8 or more, the first word holds a pointer to a
		// separate buffer; below that, the characters sit inline at the start of the object.
		// Either way the result points at the first character.
		if (8u <= (uint)(*(int*)((nint)p + 20)))
		{
			result = (char*)(*(int*)p);
		}
		return result;
	}

	internal static unsafe int InsertListItem(CListCtrl* p, int nItem, char* lpszItem)
	{
		// Passes mask 1 with the index and text and zeros for the rest, and hands the insert
		// call's return value back unchanged.
		return ListCtrlInsertItem(p, 1u, nItem, lpszItem, 0u, 0u, 0, 0);
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool StringNotEquals(ATL.CStringW* str1, char* psz2)
	{
		// True for any nonzero compare result, so this is exactly the negation of a CStringCompare
		// match.
		return CStringCompare(str1, psz2) != 0;
	}

	internal static unsafe void CheckObject(CObject* p)
	{
	}

	internal static unsafe Crc32* Crc32Construct(Crc32* p)
	{
		*(int*)p = 0;
		return p;
	}

	internal static unsafe void Crc32Destruct(Crc32* p)
	{
	}

	internal static unsafe void Crc32SetValue(Crc32* p, uint crc)
	{
		*(int*)p = (int)crc;
	}

	internal static unsafe int CreateDirectory(char* lpPathName, _SECURITY_ATTRIBUTES* lpSecurityAttributes)
	{
		return CreateDirectoryW(lpPathName, lpSecurityAttributes);
	}

	internal static unsafe void ButtonFullColourDrawItem(CButtonFullColour* p)
	{
		BCGPButtonDrawItem((CBCGPButton*)p);
	}

	internal static unsafe void ButtonFullColourDrawText(CButtonFullColour* p, CDC* pDC, CRect* rectClient, uint uiState)
	{
	}

	internal static unsafe void ButtonFullColourFillBackground(CButtonFullColour* p, CDC* pDC, CRect* rectClient)
	{
		// A checked button is filled with the colour stored at +3148 and an unchecked one with the
		// colour at +3144. The rectangle is filled directly by this call alone.
		if (BCGPButtonIsChecked((CBCGPButton*)p) != 0)
		{
			DCFillSolidRect(pDC, (tagRECT*)rectClient, (uint)(*(int*)((nint)p + 3148)));
		}
		else
		{
			DCFillSolidRect(pDC, (tagRECT*)rectClient, (uint)(*(int*)((nint)p + 3144)));
		}
	}

	internal static unsafe CRuntimeClass* GetEditExRuntimeClass()
	{
		return GetThisClass();
	}

	internal static unsafe void EditExPreSubclassWindow(CBCGPEditEx* p)
	{
		BCGPEditPreSubclassWindow((CBCGPEdit*)p);
	}

	internal static unsafe void Filters365DoDataExchange(CDlg365Filters* p, CDataExchange* pDX)
	{
		// Fourteen ID-to-member pairings. What ties a control to its member is the offset, not the
		// order of these calls.
		DDX_Control(pDX, 1011, (CWnd*)((nint)p + 14128));
		DDX_Control(pDX, 1013, (CWnd*)((nint)p + 14368));
		DDX_Control(pDX, 1014, (CWnd*)((nint)p + 14496));
		DDX_Control(pDX, 1001, (CWnd*)((nint)p + 14784));
		DDX_Control(pDX, 1002, (CWnd*)((nint)p + 17936));
		DDX_Control(pDX, 1, (CWnd*)((nint)p + 21088));
		DDX_Control(pDX, 2, (CWnd*)((nint)p + 24240));
		DDX_Control(pDX, 1044, (CWnd*)((nint)p + 27392));
		DDX_Control(pDX, 1045, (CWnd*)((nint)p + 30544));
		DDX_Control(pDX, 1003, (CWnd*)((nint)p + 30672));
		DDX_Control(pDX, 1055, (CWnd*)((nint)p + 33960));
		DDX_Control(pDX, 1047, (CWnd*)((nint)p + 37104));
		DDX_Control(pDX, 1048, (CWnd*)((nint)p + 37232));
		DDX_Control(pDX, 1004, (CWnd*)((nint)p + 37744));
	}

	internal static unsafe AFX_MSGMAP* Filters365GetMessageMap(CDlg365Filters* p)
	{
		return Filters365GetThisMessageMap();
	}

	internal static unsafe void ProgressDlgExOnClose(CBCGPProgressDlgEx* p)
	{
		BCGPProgressDlgOnClose((CBCGPProgressDlg*)p);
	}

	internal static unsafe void Filters365OnCheckBox1012(CDlg365Filters* p)
	{
		// Message 240 with zero parameters reads the state of control 1012 through its handle at
		// +32. Any nonzero state enables 1013 and 1014; zero disables both.
		if (SendMessageW(*(int*)((nint)WndGetDlgItem((CWnd*)p, 1012) + 32), 240u, 0u, 0) != 0)
		{
			WndEnableWindow(WndGetDlgItem((CWnd*)p, 1013), 1);
			WndEnableWindow(WndGetDlgItem((CWnd*)p, 1014), 1);
		}
		else
		{
			WndEnableWindow(WndGetDlgItem((CWnd*)p, 1013), 0);
			WndEnableWindow(WndGetDlgItem((CWnd*)p, 1014), 0);
		}
	}

	internal static unsafe void Filters365OnCheckBox1015(CDlg365Filters* p)
	{
		// Same pattern as the 1012 handler, with six dependents, 1016 through 1021, that follow
		// 1015 together.
		if (SendMessageW(*(int*)((nint)WndGetDlgItem((CWnd*)p, 1015) + 32), 240u, 0u, 0) != 0)
		{
			WndEnableWindow(WndGetDlgItem((CWnd*)p, 1016), 1);
			WndEnableWindow(WndGetDlgItem((CWnd*)p, 1017), 1);
			WndEnableWindow(WndGetDlgItem((CWnd*)p, 1018), 1);
			WndEnableWindow(WndGetDlgItem((CWnd*)p, 1019), 1);
			WndEnableWindow(WndGetDlgItem((CWnd*)p, 1020), 1);
			WndEnableWindow(WndGetDlgItem((CWnd*)p, 1021), 1);
		}
		else
		{
			WndEnableWindow(WndGetDlgItem((CWnd*)p, 1016), 0);
			WndEnableWindow(WndGetDlgItem((CWnd*)p, 1017), 0);
			WndEnableWindow(WndGetDlgItem((CWnd*)p, 1018), 0);
			WndEnableWindow(WndGetDlgItem((CWnd*)p, 1019), 0);
			WndEnableWindow(WndGetDlgItem((CWnd*)p, 1020), 0);
			WndEnableWindow(WndGetDlgItem((CWnd*)p, 1021), 0);
		}
	}

	internal static unsafe void Filters365OnCheckBox1033(CDlg365Filters* p)
	{
		if (SendMessageW(*(int*)((nint)WndGetDlgItem((CWnd*)p, 1033) + 32), 240u, 0u, 0) != 0)
		{
			WndEnableWindow(WndGetDlgItem((CWnd*)p, 1034), 1);
			WndEnableWindow(WndGetDlgItem((CWnd*)p, 1060), 1);
			// After 1034 and 1060 are enabled, the 1060 handler runs so that 1034 is disabled
			// again when 1060 is checked. Without this call, 1034 would stay enabled whatever
			// 1060's state. When 1033 is clear, both stay disabled and 1060 is not read.
			Filters365OnCheckBox1060(p);
		}
		else
		{
			WndEnableWindow(WndGetDlgItem((CWnd*)p, 1034), 0);
			WndEnableWindow(WndGetDlgItem((CWnd*)p, 1060), 0);
		}
	}

	internal static unsafe void Filters365OnOK(CDlg365Filters* p)
	{
		DialogOnOK((CDialog*)p);
	}

	internal static unsafe void Filters365OnCheckBox1060(CDlg365Filters* p)
	{
		// Inverse coupling: a checked 1060 disables 1034, and a clear one enables it.
		if (SendMessageW(*(int*)((nint)WndGetDlgItem((CWnd*)p, 1060) + 32), 240u, 0u, 0) != 0)
		{
			WndEnableWindow(WndGetDlgItem((CWnd*)p, 1034), 0);
		}
		else
		{
			WndEnableWindow(WndGetDlgItem((CWnd*)p, 1034), 1);
		}
	}

	internal static unsafe void FreeBstr(ATL.CComBSTR* p)
	{
		// The BSTR handle is read from the first int of the wrapper.
		SysFreeString(*(int*)p);
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool DateIsGreater(ATL.COleDateTime* p, ATL.COleDateTime* date)
	{
		// Both dates need zero in the int at +8. If either does not, the result is false whatever
		// the stored values are.
		if (*(int*)((nint)p + 8) == 0 && 0 == *(int*)((nint)date + 8))
		{
			double first;
			double firstValue = *(double*)p;
			// Values above the small negative threshold are compared as stored. Below it, the
			// fraction is mirrored around the ceiling so that time of day counts forward. For
			// -1.25 the ceiling is -1, and the result is -1 - (-1.25 + 1) = -0.75, which orders
			// above -1.0.
			if (firstValue > -5.787037037037037E-06)
			{
				first = firstValue;
			}
			else
			{
				double firstCeiling = Math.Ceiling(firstValue);
				first = firstCeiling - (firstValue - firstCeiling);
			}
			double second;
			double secondValue = *(double*)date;
			if (secondValue > -5.787037037037037E-06)
			{
				second = secondValue;
			}
			else
			{
				double secondCeiling = Math.Ceiling(secondValue);
				second = secondCeiling - (secondValue - secondCeiling);
			}
			return first > second;
		}
		return false;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool IsMappingTreeKeyNotLess(std.gd* p, std.ge* _Bound, ATL.CStringW* _Keyval)
	{
		// The byte at +13 of the bound node must be zero, and then the key must compare at or
		// above the node's string at +16. A nonzero byte gives false without any string
		// comparison.
		return *(sbyte*)((nint)_Bound + 13) == 0 && CStringCompare(_Keyval, CStringGetString((ATL.CSimpleStringT*)((nint)_Bound + 16))) >= 0;
	}

	internal static unsafe std.ge* AllocateMappingTreeNodes(std.gl* p, uint _Count)
	{
		// 178956970 is the largest count whose size in 24-byte nodes fits a uint (178956970 * 24 =
		// 4294967280), so the multiplication below cannot wrap.
		if (_Count > 178956970u)
		{
			_Xlength_error();
		}
		uint size = _Count * 24u;
		void* result;
		// Same size routing as AllocateWideChars. For example, 200 nodes are 4800 bytes and go to
		// AllocateAligned, 10 nodes are 240 bytes and use @new, and 0 returns null.
		if (size >= 4096u)
		{
			result = AllocateAligned(size);
		}
		else if (size != 0u)
		{
			result = @new(size);
		}
		else
		{
			result = null;
		}
		return (std.ge*)result;
	}

	internal static unsafe void DeallocateMappingTreeStorage(std.gm* p)
	{
		// The storage pointer sits at +4. Zero is skipped; a nonzero pointer is freed with a size
		// of 24, one node's worth.
		uint buffer = (uint)(*(int*)((nint)p + 4));
		if (buffer != 0u)
		{
			delete((void*)buffer, 24u);
		}
	}

	internal static unsafe void DestroyMappingTreeStorage(std.gn* p)
	{
		DeallocateMappingTreeStorage((std.gm*)p);
	}

	internal static unsafe int StringListGetCount(CList_CString* p)
	{
		// This count field at +12 is the one StringListFreeNode decrements and the RemoveAll
		// helpers reset.
		return *(int*)((nint)p + 12);
	}

	internal static unsafe void StringListFreeNode(CList_CString* p, CList_CString.CNode* pNode)
	{
		// The node's string is destroyed, then the node is pushed onto the free list at +16
		// and the count at +12 drops by one.
		CStringDestructor((ATL.CStringW*)((nint)pNode + 8));
		*(int*)pNode = *(int*)((nint)p + 16);
		*(int*)((nint)p + 16) = (int)pNode;
		*(int*)((nint)p + 12) = *(int*)((nint)p + 12) - 1;
		// When the last node goes, the whole list is reset. This also releases the block chain at
		// +20 that the free-list nodes live in.
		if (*(int*)((nint)p + 12) == 0)
		{
			StringListRemoveAll(p);
		}
	}

	[SecuritySafeCritical]
	internal static unsafe CCommonAsposeManager GetAsposeManager(gcroot_CCommonAsposeManager* p)
	{
		// The first int of the wrapper is a GCHandle value. Target returns the managed object that
		// handle keeps alive, cast to the manager type.
		GCHandle gcHandle = (GCHandle)new IntPtr(*(int*)p);
		return (CCommonAsposeManager)gcHandle.Target;
	}

	[SecurityCritical]
	[DebuggerStepThrough]
	internal static unsafe void FreeAsposeManagerHandle(gcroot_CCommonAsposeManager* p)
	{
		// After Free, the stored value is set to 0, so the released handle value does not stay in
		// the wrapper.
		GCHandle gcHandle = (GCHandle)new IntPtr(*(int*)p);
		gcHandle.Free();
		*(int*)p = 0;
	}

	[SecuritySafeCritical]
	internal static unsafe CCommonAsposeManager GetAsposeManagerFromHandle(gcroot_CCommonAsposeManager* p)
	{
		GCHandle gcHandle = (GCHandle)new IntPtr(*(int*)p);
		// Same lookup as GetAsposeManager.
		return (CCommonAsposeManager)gcHandle.Target;
	}

	internal static unsafe void ClearVariant(_variant_t* p)
	{
		VariantClear((tagVARIANT*)p);
	}

	internal static unsafe void ClearOleVariant(COleVariant* p)
	{
		VariantClear((tagVARIANT*)p);
	}

	internal static unsafe COleVariant* CreateOleVariantFromString(COleVariant* p, char* lpszSrc)
	{
		*(short*)p = 0;
		OleVariantAssign(p, lpszSrc);
		return p;
	}

	internal static unsafe void SerializeGridRows(CArchive* ar, CBCGPGridRow** pElements, int nCount)
	{
		// A nonzero count with a null array throws at once. A zero count with a null array is
		// allowed and moves no data.
		if (nCount != 0 && pElements == null)
		{
			AfxThrowInvalidArgException();
		}
		// Bit 0 of the int at +24 selects the direction: clear writes the array to the archive,
		// set reads into it.
		if ((*(int*)((nint)ar + 24) & 1) == 0)
		{
			uint remaining = (uint)nCount;
			CBCGPGridRow** current = pElements;
			if ((uint)nCount > 0u)
			{
				do
				{
					// Chunks are capped at 536870911 elements so that chunk * 4 stays within a
					// uint (2147483644). For 5 elements, one 20-byte chunk is written and the
					// pointer advances by 20.
					uint chunk = remaining >= 536870911u ? 536870911u : remaining;
					ArchiveWrite(ar, (void*)current, chunk * 4u);
					remaining -= chunk;
					current = (CBCGPGridRow**)((int)(chunk * 4u) + (nint)current);
				}
				while (remaining > 0u);
			}
		}
		else
		{
			uint remaining = (uint)nCount;
			CBCGPGridRow** current = pElements;
			if ((uint)nCount > 0u)
			{
				do
				{
					uint chunk = remaining >= 536870911u ? 536870911u : remaining;
					uint byteCount = chunk * 4u;
					// A short read throws an archive exception with code 3. Elements read by
					// earlier chunks remain in the array.
					if (ArchiveRead(ar, (void*)current, byteCount) != byteCount)
					{
						AfxThrowArchiveException(3, 0);
						return;
					}
					remaining -= chunk;
					current = (CBCGPGridRow**)((int)(chunk * 4u) + (nint)current);
				}
				while (remaining > 0u);
			}
		}
	}

	internal static unsafe void GridRowListRemoveAll(CList_CBCGPGridRow* p)
	{
		// The loop only follows next links from the head and destroys nothing, unlike
		// StringListRemoveAll. Afterwards the fields at +4, +8, +12 and +16 are zeroed, and the
		// block chain at +20 is freed and cleared.
		CList_CBCGPGridRow.CNode* node = (CList_CBCGPGridRow.CNode*)(*(int*)((nint)p + 4));
		if (node != null)
		{
			do
			{
				node = (CList_CBCGPGridRow.CNode*)(*(int*)node);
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

	internal static unsafe void SerializeInts(CArchive* ar, int* pElements, int nCount)
	{
		if (nCount != 0 && pElements == null)
		{
			AfxThrowInvalidArgException();
		}
		if ((*(int*)((nint)ar + 24) & 1) == 0)
		{
			// Same direction bit, chunking and short-read handling as SerializeGridRows, applied
			// to 4-byte ints.
			uint remaining = (uint)nCount;
			int* current = pElements;
			if ((uint)nCount > 0u)
			{
				do
				{
					uint chunk = remaining >= 536870911u ? 536870911u : remaining;
					ArchiveWrite(ar, (void*)current, chunk * 4u);
					remaining -= chunk;
					current = (int*)((int)(chunk * 4u) + (nint)current);
				}
				while (remaining > 0u);
			}
		}
		else
		{
			uint remaining = (uint)nCount;
			int* current = pElements;
			if ((uint)nCount > 0u)
			{
				do
				{
					uint chunk = remaining >= 536870911u ? 536870911u : remaining;
					uint byteCount = chunk * 4u;
					if (ArchiveRead(ar, (void*)current, byteCount) != byteCount)
					{
						AfxThrowArchiveException(3, 0);
						return;
					}
					remaining -= chunk;
					current = (int*)((int)(chunk * 4u) + (nint)current);
				}
				while (remaining > 0u);
			}
		}
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool StringEquals(ATL.CStringW* str1, ATL.CStringW* str2)
	{
		// True only when CStringCompare reports 0 against the second string's text.
		return CStringCompare(str1, CStringGetString((ATL.CSimpleStringT*)str2)) == 0;
	}

	internal static unsafe ATL.CStringW* StringListGetNext(CList_CString* p, __POSITION** rPosition)
	{
		// The position advances to the next node, and the string is returned from 8 bytes into the
		// current node.
		CList_CString.CNode* node = (CList_CString.CNode*)(*(int*)rPosition);
		*(int*)rPosition = *(int*)node;
		return (ATL.CStringW*)((nint)node + 8);
	}

	internal static unsafe __POSITION* StringListGetHeadPosition(CList_CString* p)
	{
		// The head node pointer at +4 serves as the first position. Zero means an empty list, and
		// StringListGetNext must not be called with it.
		return (__POSITION*)(*(int*)((nint)p + 4));
	}

	internal static unsafe void IntStringMapRemoveAll(y* p)
	{
		// Same reset as GridRowListRemoveAll: links are followed without touching elements, then
		// the fields are zeroed and the block chain is freed.
		y.CNode* node = (y.CNode*)(*(int*)((nint)p + 4));
		if (node != null)
		{
			do
			{
				node = (y.CNode*)(*(int*)node);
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

	internal static unsafe void StringListRemoveAll(CList_CString* p)
	{
		CList_CString.CNode* node = (CList_CString.CNode*)(*(int*)((nint)p + 4));
		if (node != null)
		{
			do
			{
				// Each string is destroyed before moving on, because the nodes' memory is
				// freed in bulk through the block chain afterwards.
				CStringDestructor((ATL.CStringW*)((nint)node + 8));
				node = (CList_CString.CNode*)(*(int*)node);
			}
			while (node != null);
		}
		*(int*)((nint)p + 12) = 0;
		*(int*)((nint)p + 16) = 0;
		*(int*)((nint)p + 8) = 0;
		*(int*)((nint)p + 4) = 0;
		// The chain is freed only after every node's string has been destroyed. Freeing it first
		// would leave the loop reading released memory.
		PlexFreeDataChain(*(int*)((nint)p + 20));
		*(int*)((nint)p + 20) = 0;
	}

	internal static void ThrowOleErrorFromResult(int hr)
	{
		// This one HRESULT becomes an MFC memory exception. Every other value, success codes
		// included, goes to AfxThrowOleException.
		if (hr == -2147024882)
		{
			AfxThrowMemoryException();
		}
		AfxThrowOleException(hr);
	}

	internal static unsafe CRuntimeClass* GetAbout365RuntimeClass()
	{
		return GetThisClass();
	}

	internal static unsafe void About365DoDataExchange(CDlgAbout365* p, CDataExchange* pDX)
	{
		DDX_Control(pDX, 1001, (CWnd*)((nint)p + 4584));
		DDX_Control(pDX, 1002, (CWnd*)((nint)p + 7768));
		DDX_Control(pDX, 1003, (CWnd*)((nint)p + 10952));
		DDX_Control(pDX, 1071, (CWnd*)((nint)p + 14144));
		DDX_Control(pDX, 1072, (CWnd*)((nint)p + 14272));
	}

	internal static unsafe AFX_MSGMAP* About365GetMessageMap(CDlgAbout365* p)
	{
		return About365GetThisMessageMap();
	}

	internal static unsafe void About365OnCancel(CDlgAbout365* p)
	{
		DialogOnCancel((CDialog*)p);
	}

	internal static unsafe int LoadBitmapResource(CBitmap* p, uint nIDResource)
	{
		// Only the low 16 bits of the ID are used, both for the resource-handle lookup with type 2
		// and for LoadBitmapW. For example, 0x10065 is treated as 0x65.
		ushort resourceId = (ushort)nIDResource;
		return GdiObjectAttach((CGdiObject*)p, (void*)LoadBitmapW(AfxFindResourceHandle(resourceId, 2), resourceId));
	}

	internal static unsafe void Explorer1Default(CExplorer1* p)
	{
		WndDefault((CWnd*)p);
	}

	internal static unsafe CRuntimeClass* GetExplorer1RuntimeClass()
	{
		return GetThisClass();
	}

	internal static unsafe void ImapInfoDestructor(ST_IMAP_INFO* p)
	{
		// Only the string member at +8 is destroyed here.
		CStringDestructor((ATL.CStringW*)((nint)p + 8));
	}

	internal static unsafe void GridCtrlFilter1Destructor(CBCGPGridCtrlFilter1* p)
	{
		BCGPGridCtrlDestructor((CBCGPGridCtrl*)p);
	}

	internal static unsafe void EditEx1PreSubclassWindow(CBCGPEditEx1* p)
	{
		BCGPEditPreSubclassWindow((CBCGPEdit*)p);
	}

	internal static unsafe void MailBoxSelectionDoDataExchange(CDlgMailBoxSelection* p, CDataExchange* pDX)
	{
		DDX_Control(pDX, 1030, (CWnd*)((nint)p + 4616));
		DDX_Control(pDX, 1012, (CWnd*)((nint)p + 14768));
		DDX_Control(pDX, 1032, (CWnd*)((nint)p + 17992));
		DDX_Control(pDX, 1052, (CWnd*)((nint)p + 21280));
		DDX_Control(pDX, 1045, (CWnd*)((nint)p + 21448));
		DDX_Control(pDX, 1049, (CWnd*)((nint)p + 21584));
		DDX_Control(pDX, 1008, (CWnd*)((nint)p + 21712));
		DDX_Control(pDX, 1009, (CWnd*)((nint)p + 24856));
	}

	internal static unsafe AFX_MSGMAP* MailBoxSelectionGetMessageMap(CDlgMailBoxSelection* p)
	{
		return MailBoxSelectionGetThisMessageMap();
	}

	internal static unsafe int MailBoxSelectionOnMessage(CDlgMailBoxSelection* p, uint wp, int lParam)
	{
		// Whatever the parameters, the dialog is cancelled and 1 is returned.
		DialogOnCancel((CDialog*)p);
		return 1;
	}

	internal static unsafe int MailBoxSelectionPreTranslateMessage(CDlgMailBoxSelection* p, tagMSG* pMsg)
	{
		// The int at +8 of the message is compared with 27 and 13 without checking the message
		// type. A match returns 1, so the base handler never sees it; everything else goes to
		// BCGPDialogPreTranslateMessage.
		uint key = (uint)(*(int*)((nint)pMsg + 8));
		if (key == 27 || key == 13)
		{
			return 1;
		}
		return BCGPDialogPreTranslateMessage((CBCGPDialog*)p, pMsg);
	}

	internal static unsafe void MailBoxSelectionUpdateControls(CDlgMailBoxSelection* p)
	{
		// +14800 is the window handle 32 bytes into the control bound to 1012 at +14768. Checked
		// enables the six main controls and disables 1015 and 1010. Clear disables the six,
		// enables 1015 and lets the 1015 handler decide 1010.
		if (SendMessageW(*(int*)((nint)p + 14800), 240u, 0u, 0) != 0)
		{
			WndEnableWindow(WndGetDlgItem((CWnd*)p, 1011), 1);
			WndEnableWindow(WndGetDlgItem((CWnd*)p, 1001), 1);
			WndEnableWindow(WndGetDlgItem((CWnd*)p, 1004), 1);
			WndEnableWindow(WndGetDlgItem((CWnd*)p, 1030), 1);
			WndEnableWindow(WndGetDlgItem((CWnd*)p, 1005), 1);
			WndEnableWindow(WndGetDlgItem((CWnd*)p, 1006), 1);
			WndEnableWindow(WndGetDlgItem((CWnd*)p, 1015), 0);
			WndEnableWindow(WndGetDlgItem((CWnd*)p, 1010), 0);
		}
		else
		{
			WndEnableWindow(WndGetDlgItem((CWnd*)p, 1011), 0);
			WndEnableWindow(WndGetDlgItem((CWnd*)p, 1001), 0);
			WndEnableWindow(WndGetDlgItem((CWnd*)p, 1004), 0);
			WndEnableWindow(WndGetDlgItem((CWnd*)p, 1030), 0);
			WndEnableWindow(WndGetDlgItem((CWnd*)p, 1005), 0);
			WndEnableWindow(WndGetDlgItem((CWnd*)p, 1006), 0);
			WndEnableWindow(WndGetDlgItem((CWnd*)p, 1015), 1);
			MailBoxSelectionOnCheckBox1015(p);
		}
	}

	internal static unsafe void MailBoxSelectionUncheck(CDlgMailBoxSelection* p)
	{
		// Message 241 with 0 sets the state of the control at +14800 (MailBoxSelectionCheck passes
		// 1). The refresh that follows brings the dependent controls in line with the new state.
		SendMessageW(*(int*)((nint)p + 14800), 241u, 0u, 0);
		MailBoxSelectionUpdateControls(p);
	}

	internal static unsafe void MailBoxSelectionCheck(CDlgMailBoxSelection* p)
	{
		SendMessageW(*(int*)((nint)p + 14800), 241u, 1u, 0);
		MailBoxSelectionUpdateControls(p);
	}

	internal static unsafe void MailBoxSelectionOnCheckBox1015(CDlgMailBoxSelection* p)
	{
		if (SendMessageW(*(int*)((nint)WndGetDlgItem((CWnd*)p, 1015) + 32), 240u, 0u, 0) != 0)
		{
			WndEnableWindow(WndGetDlgItem((CWnd*)p, 1010), 1);
		}
		else
		{
			WndEnableWindow(WndGetDlgItem((CWnd*)p, 1010), 0);
		}
	}

	internal static unsafe int CompareStringElements(ATL.CStringW* pElement1, ATL.CStringW* pElement2)
	{
		if (pElement1 == null || pElement2 == null)
		{
			AfxThrowInvalidArgException();
		}
		// Either null pointer throws. Otherwise 1 means equal and 0 means different, the reverse
		// of a compare function's zero-for-equal.
		return CStringCompare(pElement1, CStringGetString((ATL.CSimpleStringT*)pElement2)) == 0 ? 1 : 0;
	}

	internal static unsafe CRuntimeClass* GetMfaOrLegacyAuthRuntimeClass()
	{
		return GetThisClass();
	}

	internal static unsafe void MfaOrLegacyAuthDoDataExchange(CDlgMfaOrLagasyAuth* p, CDataExchange* pDX)
	{
	}

	internal static unsafe AFX_MSGMAP* MfaOrLegacyAuthGetMessageMap(CDlgMfaOrLagasyAuth* p)
	{
		return MfaOrLegacyAuthGetThisMessageMap();
	}

	internal static unsafe int MfaOrLegacyAuthOnInitDialog(CDlgMfaOrLagasyAuth* p)
	{
		BCGPDialogOnInitDialog((CBCGPDialog*)p);
		// Message 241 with 1 is sent to control 1042 after base initialisation, when the dialog's
		// controls exist.
		SendMessageW(*(int*)((nint)WndGetDlgItem((CWnd*)p, 1042) + 32), 241u, 1u, 0);
		return 1;
	}

	internal static unsafe void MfaOrLegacyAuthOnOK(CDlgMfaOrLagasyAuth* p)
	{
		// The state of 1041 is read into +4584 before BCGPDialogOnOK runs, so it is captured while
		// the controls still exist.
		*(byte*)((nint)p + 4584) = (byte)(SendMessageW(*(int*)((nint)WndGetDlgItem((CWnd*)p, 1041) + 32), 240u, 0u, 0) != 0 ? 1 : 0);
		BCGPDialogOnOK((CBCGPDialog*)p);
	}

	internal static unsafe CRuntimeClass* GetNewRegistrationUrlRuntimeClass()
	{
		return GetThisClass();
	}

	internal static unsafe void NewRegistrationUrlDoDataExchange(CDlgNewRegistrationURL* p, CDataExchange* pDX)
	{
		DDX_Control(pDX, 1001, (CWnd*)((nint)p + 7760));
		DDX_Control(pDX, 1002, (CWnd*)((nint)p + 4616));
		DDX_Control(pDX, 1, (CWnd*)((nint)p + 10904));
	}

	internal static unsafe AFX_MSGMAP* NewRegistrationUrlGetMessageMap(CDlgNewRegistrationURL* p)
	{
		return NewRegistrationUrlGetThisMessageMap();
	}

	internal static unsafe int NewRegistrationUrlPreTranslateMessage(CDlgNewRegistrationURL* p, tagMSG* pMsg)
	{
		uint key = (uint)(*(int*)((nint)pMsg + 8));
		if (key == 27 || key == 13)
		{
			return 1;
		}
		return BCGPDialogPreTranslateMessage((CBCGPDialog*)p, pMsg);
	}

	internal static unsafe CRuntimeClass* GetPleaseWaitRuntimeClass()
	{
		return GetThisClass();
	}

	internal static unsafe void PleaseWaitDoDataExchange(CDlgPleaseWaitDlg* p, CDataExchange* pDX)
	{
		DDX_Control(pDX, 1035, (CWnd*)((nint)p + 4584));
	}

	internal static unsafe AFX_MSGMAP* PleaseWaitGetMessageMap(CDlgPleaseWaitDlg* p)
	{
		return PleaseWaitGetThisMessageMap();
	}

	internal static unsafe int PleaseWaitOnInitDialog(CDlgPleaseWaitDlg* p)
	{
		BCGPDialogOnInitDialog((CBCGPDialog*)p);
		// Timer 1 fires every 1000 ms on the dialog's own handle at +32, and the int at +4716 is
		// set to 1.
		SetTimer(*(int*)((nint)p + 32), 1u, 1000u, 0);
		*(int*)((nint)p + 4716) = 1;
		return 1;
	}

	internal static unsafe int PleaseWaitPreTranslateMessage(CDlgPleaseWaitDlg* p, tagMSG* pMsg)
	{
		uint key = (uint)(*(int*)((nint)pMsg + 8));
		if (key == 27 || key == 13)
		{
			return 1;
		}
		return BCGPDialogPreTranslateMessage((CBCGPDialog*)p, pMsg);
	}

	internal static unsafe void PleaseWaitOnTimer(CDlgPleaseWaitDlg* p, uint nIDEvent)
	{
		// Each tick sends message 1029 to the handle at +4616, which is 32 bytes into the member
		// bound to 1035. nIDEvent is not checked, so every timer on this dialog produces the same
		// message.
		SendMessageW(*(int*)((nint)p + 4616), 1029u, 0u, 0);
		WndBaseHandler((CWnd*)p);
	}

	internal static unsafe void ReportCtrlExScaleMetrics(CBCGPReportCtrlEX* p)
	{
		BCGPGridCtrlScaleMetrics((CBCGPGridCtrl*)p);
		// When the int at +4028 is nonzero, the values at +4076 and +4080 are doubled, so 16
		// becomes 32. Otherwise +2712 is set to a fixed 20 and +2716 is doubled.
		if (*(int*)((nint)p + 4028) != 0)
		{
			*(int*)((nint)p + 4076) = *(int*)((nint)p + 4076) << 1;
			*(int*)((nint)p + 4080) = *(int*)((nint)p + 4080) << 1;
		}
		else
		{
			*(int*)((nint)p + 2712) = 20;
			*(int*)((nint)p + 2716) = *(int*)((nint)p + 2716) << 1;
		}
	}

	internal static unsafe int GridCtrlExDefaultValue(CBCGPGridCtrlEX* p)
	{
		return 0;
	}

	internal static unsafe void GridCtrlExScaleMetrics(CBCGPGridCtrlEX* p)
	{
		BCGPGridCtrlScaleMetrics((CBCGPGridCtrl*)p);
		*(int*)((nint)p + 1468) = 0;
		if (*(int*)((nint)p + 4028) != 0)
		{
			*(int*)((nint)p + 4076) = *(int*)((nint)p + 4076) << 1;
			*(int*)((nint)p + 4080) = *(int*)((nint)p + 4080) << 1;
		}
		else
		{
			*(int*)((nint)p + 2712) = 20;
			*(int*)((nint)p + 2716) = *(int*)((nint)p + 2716) << 1;
		}
	}

	internal static unsafe CRuntimeClass* GetReportCtrlExRuntimeClass()
	{
		return GetThisClass();
	}

	internal static unsafe void ReportCtrlExDestructor(CBCGPReportCtrlEX* p)
	{
		BCGPReportCtrlDestructor((CBCGPReportCtrl*)p);
	}

	internal static unsafe void GridCtrlExDestructor(CBCGPGridCtrlEX* p)
	{
		BCGPGridCtrlDestructor((CBCGPGridCtrl*)p);
	}

	internal static unsafe void PstTo365MigrationDoDataExchange(CDlgPstTo365Migration* p, CDataExchange* pDX)
	{
		// Thirty ID-to-member pairings. Each offset must stay in step with the dialog object's
		// layout for the binding to reach the intended member.
		DDX_Control(pDX, 1024, (CWnd*)((nint)p + 32096));
		DDX_Control(pDX, 1025, (CWnd*)((nint)p + 32592));
		DDX_Control(pDX, 1026, (CWnd*)((nint)p + 32720));
		DDX_Control(pDX, 1027, (CWnd*)((nint)p + 32848));
		DDX_Control(pDX, 1028, (CWnd*)((nint)p + 33360));
		DDX_Control(pDX, 1029, (CWnd*)((nint)p + 33872));
		DDX_Control(pDX, 1032, (CWnd*)((nint)p + 34384));
		DDX_Control(pDX, 1036, (CWnd*)((nint)p + 70792));
		DDX_Control(pDX, 1040, (CWnd*)((nint)p + 73944));
		DDX_Control(pDX, 1041, (CWnd*)((nint)p + 77096));
		DDX_Control(pDX, 1042, (CWnd*)((nint)p + 80248));
		DDX_Control(pDX, 1043, (CWnd*)((nint)p + 83400));
		DDX_Control(pDX, 1001, (CWnd*)((nint)p + 86552));
		DDX_Control(pDX, 1002, (CWnd*)((nint)p + 89704));
		DDX_Control(pDX, 1003, (CWnd*)((nint)p + 92856));
		DDX_Control(pDX, 1004, (CWnd*)((nint)p + 96008));
		DDX_Control(pDX, 1005, (CWnd*)((nint)p + 99160));
		DDX_Control(pDX, 1006, (CWnd*)((nint)p + 102312));
		DDX_Control(pDX, 1011, (CWnd*)((nint)p + 105464));
		DDX_Control(pDX, 1012, (CWnd*)((nint)p + 108616));
		DDX_Control(pDX, 1013, (CWnd*)((nint)p + 111768));
		DDX_Control(pDX, 1008, (CWnd*)((nint)p + 114920));
		DDX_Control(pDX, 1009, (CWnd*)((nint)p + 118072));
		DDX_Control(pDX, 1007, (CWnd*)((nint)p + 121224));
		DDX_Control(pDX, 1073, (CWnd*)((nint)p + 124384));
		DDX_Control(pDX, 1044, (CWnd*)((nint)p + 124512));
		DDX_Control(pDX, 1045, (CWnd*)((nint)p + 127664));
		DDX_Control(pDX, 1046, (CWnd*)((nint)p + 130816));
		DDX_Control(pDX, 1047, (CWnd*)((nint)p + 133968));
		DDX_Control(pDX, 1049, (CWnd*)((nint)p + 137120));
	}

	internal static unsafe AFX_MSGMAP* PstTo365MigrationGetMessageMap(CDlgPstTo365Migration* p)
	{
		return PstTo365MigrationGetThisMessageMap();
	}

	internal static unsafe void GridItemExComboDestructor(CBCGPGridItemExCombo* p)
	{
		BCGPGridItemDestructor((CBCGPGridItem*)p);
	}

	internal static unsafe void DestroyMemberMappingTree(std.z* p)
	{
		// The same pointer is passed twice, once as each of the two types TidyFirstTree expects.
		TidyFirstTree((std.iu*)p, (std.iy*)p);
	}

	internal static unsafe void PstTo365MigrationRunHandler(CDlgPstTo365Migration* p)
	{
		ciz(p);
	}

	internal static unsafe int PstTo365MigrationPreTranslateMessage(CDlgPstTo365Migration* p, tagMSG* pMsg)
	{
		uint key = (uint)(*(int*)((nint)pMsg + 8));
		if (key == 27 || key == 13)
		{
			return 1;
		}
		return BCGPDialogPreTranslateMessage((CBCGPDialog*)p, pMsg);
	}

	internal static unsafe int PstTo365MigrationOnCreate(CDlgPstTo365Migration* p, tagCREATESTRUCTW* lpCreateStruct)
	{
		int result = -1;
		// A base result of -1 is returned as -1, and any other base result becomes 0.
		if (BCGPDialogOnCreate((CBCGPDialog*)p, lpCreateStruct) != -1)
		{
			result = 0;
		}
		return result;
	}

	internal static unsafe void PstTo365MigrationOnSysCommand(CDlgPstTo365Migration* p, uint nID, int lParam)
	{
		BCGPDialogOnSysCommand((CBCGPDialog*)p, nID, lParam);
	}

	internal static unsafe void PstTo365MigrationRunSecondaryHandler(CDlgPstTo365Migration* p)
	{
		cio(p);
	}

	internal static unsafe void DestroyFirstTree(std.iq* p)
	{
		TidyFirstTree((std.iu*)p, (std.iy*)p);
	}

	internal static unsafe void ConstructFirstTree(std.iq* p)
	{
		*(int*)p = (int)BuyFirstTreeHeadNode((std.iy*)p);
	}
}
