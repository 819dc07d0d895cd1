/*
 * Checks the native allocation helpers and the MFC list and tree routines on memory laid out by
 * hand, in the layouts the tests spell out. Large or aligned allocations keep the raw block's
 * address just below the returned pointer. Oversized counts raise std::length_error. The list and
 * tree tests build nodes directly and then check which fields the routines zero.
 */
using Xunit;

public unsafe class MemoryTests
{
	[Fact]
	public void AllocateAlignedRoundsUpAndKeepsTheBlockBelow()
	{
		byte* p = (byte*)Module1.AllocateAligned(100);
		// The raw block's address is kept in the 4 bytes just below the aligned pointer.
		uint block = *(uint*)(p - 4);
		Assert.Equal(0u, (uint)p % 32);
		// The gap is 4 bytes for that stored address plus 0 to 31 bytes of padding up to a 32-byte
		// boundary, so 4 to 35.
		Assert.InRange((uint)p - block, 4u, 35u);
		Assert.Throws<std.length_error>(() => { Module1.AllocateAligned(0xFFFFFFF0u); });
	}

	[Fact]
	public void AllocateWideCharsTakesTheAlignedPathFrom4096Bytes()
	{
		// A count of 0 gives null, and a small count comes from an ordinary allocation.
		Assert.True(Module1.AllocateWideChars(null, 0) == null);
		Assert.True(Module1.AllocateWideChars(null, 10) != null);
		// 2048 wide chars are 4096 bytes, the size at which the 32-byte aligned path with the
		// stored block address is used.
		byte* large = (byte*)Module1.AllocateWideChars(null, 2048);
		Assert.Equal(0u, (uint)large % 32);
		Assert.InRange((uint)large - *(uint*)(large - 4), 4u, 35u);
		// 0x80000000 chars would need 2^32 bytes, which overflows 32 bits.
		Assert.Throws<std.length_error>(() => { Module1.AllocateWideChars(null, 0x80000000u); });
	}

	[Fact]
	public void NodeAllocatorsRefuseCountsPastTheLimit()
	{
		// 178956971 is one more than 4294967295 / 24 (178956970.6), so for 24-byte nodes, as the
		// tree test builds, the byte count no longer fits 32 bits.
		Assert.Throws<std.length_error>(() => { Module1.AllocateMappingTreeNodes(null, 178956971u); });
		Assert.Throws<std.length_error>(() => { Module1.AllocateFirstTreeNodes(null, 178956971u); });
		Assert.Throws<std.length_error>(() => { Module1.AllocateSecondTreeNodes(null, 178956971u); });
	}

	internal static int Key(string s)
	{
		// Reads the first int of the native CString, which is its data pointer, so it can be
		// stored as a list or tree value.
		return *(int*)Native.Str(s);
	}

	// Fills a CList as MFC leaves it: its nodes in one block chained from +20, linked from +4.
	internal static int[] Fill(void* list, params int[] data)
	{
		// The 4 bytes at the block's start are its link to the next block; each node takes 12
		// bytes: next at +0, prev at +4 and data at +8.
		int block = (int)Module1.@new((uint)(4 + 12 * data.Length));
		int[] nodes = new int[data.Length];
		for (int i = 0; i < data.Length; i++)
		{
			nodes[i] = block + 4 + 12 * i;
			*(int*)(nodes[i] + 8) = data[i];
			if (i > 0)
			{
				*(int*)nodes[i - 1] = nodes[i];
				*(int*)(nodes[i] + 4) = nodes[i - 1];
			}
		}
		*(int*)((nint)list + 4) = nodes[0];
		*(int*)((nint)list + 8) = nodes[data.Length - 1];
		*(int*)((nint)list + 12) = data.Length;
		*(int*)((nint)list + 20) = block;
		return nodes;
	}

	[Fact]
	public void StringListWalksAndFreesNodesUntilItEmpties()
	{
		CList_CString* list = Native.New<CList_CString>();
		int[] nodes = Fill(list, Key("a"), Key("b"));
		__POSITION* pos = Module1.StringListGetHeadPosition(list);
		Assert.Equal("a", Native.Text(Module1.StringListGetNext(list, &pos)));
		Assert.Equal("b", Native.Text(Module1.StringListGetNext(list, &pos)));
		// Past the tail, GetNext leaves the position null.
		Assert.True(pos == null);
		Module1.StringListFreeNode(list, (CList_CString.CNode*)nodes[0]);
		Assert.Equal(1, Module1.StringListGetCount(list));
		// A freed node goes onto the free list at +16 while other nodes remain.
		Assert.Equal(nodes[0], *(int*)((nint)list + 16));
		Module1.StringListFreeNode(list, (CList_CString.CNode*)nodes[1]);
		// Freeing the last node clears head, tail, count, free list and block chain, +4 through
		// +20.
		for (int offset = 4; offset <= 20; offset += 4)
		{
			Assert.Equal(0, *(int*)((nint)list + offset));
		}
	}

	[Fact]
	public void FindRowPositionSearchesFromTheHeadOrAfterAPosition()
	{
		CList_CBCGPGridRow* list = Native.New<CList_CBCGPGridRow>();
		int[] nodes = Fill(list, 100, 200, 100);
		// From the head, the first 100 found is node 0.
		Assert.Equal(nodes[1], (int)Module1.FindRowPosition(list, (CBCGPGridRow*)200, null));
		Assert.Equal(nodes[0], (int)Module1.FindRowPosition(list, (CBCGPGridRow*)100, null));
		// Given a position, the search starts after that node, so the second 100, node 2, is
		// found.
		Assert.Equal(nodes[2], (int)Module1.FindRowPosition(list, (CBCGPGridRow*)100, (__POSITION*)nodes[0]));
		Assert.True(Module1.FindRowPosition(list, (CBCGPGridRow*)300, null) == null);
	}

	[Fact]
	public void DestroyAppListsEmptiesTheFourLists()
	{
		byte* app = (byte*)Native.New<CKernelForPstPasswordApp>();
		// The four lists are 28 bytes apart, one CList each.
		int[] offsets = { 1040, 1068, 1096, 1124 };
		foreach (int offset in offsets)
		{
			Fill(app + offset, Key("k"), Key("l"));
		}
		Module1.DestroyAppLists((CKernelForPstPasswordApp*)app);
		foreach (int offset in offsets)
		{
			Assert.Equal(new[] { 0, 0, 0 }, new[] { *(int*)(app + offset + 4), *(int*)(app + offset + 12), *(int*)(app + offset + 20) });
		}
	}

	[Fact]
	public void TreesAreBuiltAroundAHeadNodeAndErasedWhole()
	{
		foreach (bool second in new[] { false, true })
		{
			std.iq* tree = Native.New<std.iq>();
			if (second)
			{
				Module1.ConstructSecondTree((std.km*)tree);
			}
			else
			{
				Module1.ConstructFirstTree(tree);
			}
			int head = *(int*)tree;
			// A new tree's head node points to itself as parent, left and right, and both flag
			// bytes at +12 and +13 are 1.
			Assert.Equal(new[] { head, head, head, 0x0101 }, new[] { *(int*)head, *(int*)(head + 4), *(int*)(head + 8), *(short*)(head + 12) });
			int root = (int)Module1.@new(24), right = (int)Module1.@new(24);
			foreach (int node in new[] { root, right })
			{
				*(int*)node = *(int*)(node + 4) = *(int*)(node + 8) = head;
				*(int*)(node + 16) = Key("n");
			}
			*(int*)(head + 4) = root;
			*(int*)(root + 8) = right;
			*(int*)(right + 4) = root;
			*(int*)((nint)tree + 4) = 2;
			if (second)
			{
				Module1.DestroySecondTree((std.km*)tree);
			}
			else
			{
				Module1.DestroyFirstTree(tree);
			}
			// Erasing frees both nodes and destroys their keys, so +16 reads 0 in each, and the
			// tree's head pointer and size are cleared.
			Assert.Equal(new[] { 0, 0, 0, 0 }, new[] { *(int*)tree, *(int*)((nint)tree + 4), *(int*)(root + 16), *(int*)(right + 16) });
		}
	}

	[Fact]
	public void RestartManagerFlagsAreEachTheirOwnBit()
	{
		CWinApp* app = Native.New<CWinApp>();
		int[] Read() => new[]
		{
			Module1.SupportsRestartManager(app), Module1.SupportsApplicationRecovery(app), Module1.SupportsAutosaveAtRestart(app),
			Module1.SupportsAutosaveAtInterval(app), Module1.ReopenPreviousFilesAtRestart(app), Module1.RestoreAutosavedFilesAtRestart(app),
		};
		*(int*)((nint)app + 172) = 0x15;
		Assert.Equal(new[] { 1, 0, 4, 0, 16, 0 }, Read());
		*(int*)((nint)app + 172) = 0x2A;
		Assert.Equal(new[] { 0, 2, 0, 8, 0, 32 }, Read());
	}
}
