/*
 * Drives the program's string, date, variant and cleanup helpers on objects built in raw arena
 * memory, setting fields by byte offset. The cleanup tests rely on the arena returning the block
 * just freed to the next request of the same size.
 */
using System;
using Xunit;

public unsafe class StringTests
{
	[Fact]
	public void StringComparisonsFollowCompare()
	{
		ATL.CStringW* abc = Native.Str("abc"), same = Native.Str("abc"), abd = Native.Str("abd");
		fixed (char* chars = "abc")
		{
			// Equals and NotEquals agree with an ordinal compare, and AreStringsDifferent gives
			// true only for "abd".
			Assert.Equal(new[] { true, false, false, true, false, true }, new[]
			{
				Module1.StringEquals(abc, same), Module1.StringEquals(abc, abd), Module1.StringNotEquals(abc, chars),
				Module1.StringNotEquals(abd, chars), Module1.AreStringsDifferent(chars, abc), Module1.AreStringsDifferent(chars, abd),
			});
		}
		// CompareStringElements returns 1 for equal strings and 0 otherwise, and throws
		// CInvalidArgException when given null.
		Assert.Equal(1, Module1.CompareStringElements(abc, same));
		Assert.Equal(0, Module1.CompareStringElements(abc, abd));
		Assert.Throws<CInvalidArgException>(() => { Module1.CompareStringElements(abc, null); });
	}

	[Fact]
	public void TreeKeysAreNotLessFromTheNodeKeyUpAndNeverAtNil()
	{
		// The node is 24 bytes, with the key's buffer at offset 16 and the nil flag at byte 13.
		byte* node = (byte*)Module1.@new(24);
		*(int*)(node + 16) = *(int*)Native.Str("m");
		// Against the node key "m", "a" gives false while "m" and "z" give true, and a set nil
		// flag forces false.
		foreach (var (key, nil, expected) in new[] { ("a", 0, false), ("m", 0, true), ("z", 0, true), ("z", 1, false) })
		{
			node[13] = (byte)nil;
			ATL.CStringW* keyval = Native.Str(key);
			Assert.Equal(expected, Module1.IsMappingTreeKeyNotLess(null, (std.ge*)node, keyval));
			Assert.Equal(expected, Module1.IsFirstTreeKeyNotLess(null, (std.iv*)node, keyval));
			Assert.Equal(expected, Module1.IsSecondTreeKeyNotLess(null, (std.kr*)node, keyval));
		}
	}

	[Fact]
	public void FolderAndFileNamesLoseForbiddenAndControlCharacters()
	{
		ATL.CStringW* name = Native.Str("  Re: \"Q1\" <x>|y?*/\\\r\n\ta\u0001\u001F  ");
		Module1.FormatedStringForFolderAndFileName(name);
		Assert.Equal("Re Q1 xya", Native.Text(name));
	}

	[Fact]
	public void WideStringBufferIsInlineBelowCapacity8()
	{
		// Offset 0 holds the heap pointer and offset 20 the capacity. At capacity 7 the characters
		// sit inline at the object itself, and at 8 the pointer is used.
		std.wstring* s = Native.New<std.wstring>();
		*(int*)s = 0x1234;
		*(int*)((nint)s + 20) = 7;
		Assert.True(Module1.WideStringBuffer(s) == (char*)s);
		*(int*)((nint)s + 20) = 8;
		Assert.True(Module1.WideStringBuffer(s) == (char*)0x1234);
	}

	[Fact]
	public void WriteUnsignedDigitsWritesBackwards()
	{
		// The digits are written backwards from the end, and the returned start pointer bounds the
		// text. The 20 digits of 10000000000000000001 fit in 24 chars.
		char* buffer = stackalloc char[24];
		foreach (ulong value in new[] { 0UL, 42UL, 10000000000000000001UL })
		{
			char* start = Module1.WriteUnsignedDigits(buffer + 24, value);
			Assert.Equal(value.ToString(), new string(start, 0, (int)(buffer + 24 - start)));
		}
	}

	[Fact]
	public void SetHexBaseReplacesTheBaseField()
	{
		// The format flags live at offset 16. The 0x200 bit is replaced by 0x800 while the 0x1 bit
		// is kept, so 0x201 becomes 0x801.
		std.ios_base* ios = Native.New<std.ios_base>();
		*(int*)((nint)ios + 16) = 0x201;
		Module1.SetHexBase(ios);
		Assert.Equal(0x801, *(int*)((nint)ios + 16));
	}

	/// <summary>
	/// The date's value is the double at offset 0 and its status is the int at offset 8.
	/// </summary>
	private static ATL.COleDateTime* Date(double value, int status = 0)
	{
		ATL.COleDateTime* date = Native.New<ATL.COleDateTime>();
		*(double*)date = value;
		*(int*)((nint)date + 8) = status;
		return date;
	}

	[Fact]
	public void DatesCompareOnALinearScale()
	{
		// -1.75 is 29 December 1899, 18:00: later than -1.25, 06:00 the same day.
		foreach (var (a, b, statusA, statusB, greater) in new[] { (2.5, 1.25, 0, 0, true), (-1.75, -1.25, 0, 0, true), (2.5, 1.25, 1, 0, false), (2.5, 1.25, 0, 2, false) })
		{
			Assert.Equal(greater, Module1.DateIsGreater(Date(a, statusA), Date(b, statusB)));
			Assert.Equal(greater, Module1.IsDateBefore(Date(b, statusB), Date(a, statusA)));
		}
		// Equal roles reversed: 2.5 is not before 1.25.
		Assert.False(Module1.IsDateBefore(Date(2.5), Date(1.25)));
	}

	[Fact]
	public void SubtractDatesMarksSpansPastTheRangeInvalid()
	{
		ATL.COleDateTimeSpan* span = Native.New<ATL.COleDateTimeSpan>();
		// -1.75 minus -1.25 is +0.5 day. The full span between 2958465 and -657434 is beyond the
		// allowed range, so its status becomes 1 in both directions.
		foreach (var (first, second, days, status) in new[] { (-1.75, -1.25, 0.5, 0), (2958465.0, -657434.0, 3615899.0, 1), (-657434.0, 2958465.0, -3615899.0, 1) })
		{
			Module1.SubtractDates(Date(first), span, Date(second));
			Assert.Equal(days, *(double*)span, 9);
			Assert.Equal(status, *(int*)((nint)span + 8));
		}
	}

	// The block just freed is the one the next request of its size gets back; each test uses
	// a size of its own.
	private static void AssertFreed(int block, int chars)
	{
		// Requests 2*chars+2 bytes, the size of a string of that length with its terminator.
		Assert.Equal(block, (int)Module1.@new((uint)(2 * chars + 2)));
	}

	private static string Long(int chars)
	{
		return new string('k', chars);
	}

	[Fact]
	public void VariantsHoldAndFreeTheirBstr()
	{
		// Only FreeBstr, applied to the BSTR field at offset 8, leaves the type at 8.
		var clears = new (int chars, Action<IntPtr> clear)[]
		{
			(1001, v => Module1.ClearOleVariant((COleVariant*)v)),
			(1011, v => Module1.ClearVariant((_variant_t*)v)),
			(1021, v => Module1.FreeBstr((ATL.CComBSTR*)(v + 8))),
		};
		foreach (var (chars, clear) in clears)
		{
			COleVariant* variant = Native.New<COleVariant>();
			fixed (char* text = Long(chars))
			{
				Module1.CreateOleVariantFromString(variant, text);
			}
			int bstr = *(int*)((nint)variant + 8);
			// The type is 8, and the four bytes before the BSTR hold its byte length, 2*chars.
			Assert.Equal(new[] { 8, 2 * chars }, new[] { (int)*(short*)variant, *(int*)(bstr - 4) });
			Assert.Equal(Long(chars), new string((char*)bstr));
			clear((IntPtr)variant);
			Assert.Equal(chars == 1021 ? 8 : 0, *(short*)variant);
			// The block starts at the length prefix and spans 2*chars+6 bytes, so 1001 chars frees
			// 2008 bytes.
			AssertFreed(bstr - 4, chars + 2);
		}
	}

	[Fact]
	public void DestructorsFreeTheirStrings()
	{
		var frees = new (int chars, Action<IntPtr> destroy)[]
		{
			(1101, p => Module1.ImapInfoDestructor((ST_IMAP_INFO*)p)),
			(1111, p => Module1.DestroyListItemUpdationInfo((ListItemUpdationInfo*)p)),
		};
		foreach (var (chars, destroy) in frees)
		{
			byte* owner = (byte*)Module1.@new(12);
			// The owner's string buffer pointer sits at offset 8.
			int buffer = *(int*)(owner + 8) = *(int*)Native.Str(Long(chars));
			destroy((IntPtr)owner);
			AssertFreed(buffer, chars);
		}
		CList_CString* list = Native.New<CList_CString>();
		int first = *(int*)Native.Str(Long(1121)), second = *(int*)Native.Str(Long(1131));
		MemoryTests.Fill(list, first, second);
		Module1.StringListRemoveAll(list);
		AssertFreed(first, 1121);
		AssertFreed(second, 1131);
		// First the buffer pointer aims at the object's own storage at offset 4, which is not
		// freed. Then it aims at a heap string, which is freed.
		ATL.lx* conversion = Native.New<ATL.lx>();
		*(int*)conversion = (int)conversion + 4;
		Module1.ReleaseConversionBuffer(conversion);
		int heap = *(int*)conversion = *(int*)Native.Str(Long(1141));
		Module1.ReleaseConversionBuffer(conversion);
		AssertFreed(heap, 1141);
	}
}
