/*
 * Checks that each archive serializer loads back the three ints it stored and raises MFC
 * exceptions on a short archive or a null array. It also checks that failing HRESULTs and the last
 * Win32 error turn into MFC exceptions.
 */
using System;
using System.IO;
using Xunit;

public unsafe class ArchiveTests
{
	private static CArchive* Archive(int mode, byte* buffer, int size)
	{
		return Module1.ArchiveConstruct(Native.New<CArchive>(), mode, buffer, size, size);
	}

	[Fact]
	public void SerializersLoadWhatTheyStored()
	{
		var serializers = new Action<IntPtr, IntPtr, int>[]
		{
			(ar, e, n) => Module1.SerializeInts((CArchive*)ar, (int*)e, n),
			(ar, e, n) => Module1.SerializeGridRows((CArchive*)ar, (CBCGPGridRow**)e, n),
			(ar, e, n) => Module1.SerializeGridItemPointers((CArchive*)ar, (CBCGPGridItem**)e, n),
		};
		foreach (var serialize in serializers)
		{
			int[] stored = { 7, -1, 1 << 30 }, loaded = new int[3];
			// Three ints take 12 bytes, more than this 4-byte buffer, so the loads read the stored
			// bytes through the buffer pointer the archive holds at +44.
			CArchive* store = Archive(0, (byte*)Module1.@new(4), 4);
			fixed (int* values = stored, back = loaded)
			{
				serialize((IntPtr)store, (IntPtr)values, 3);
				byte* data = (byte*)*(int*)((nint)store + 44);
				serialize((IntPtr)Archive(1, data, 12), (IntPtr)back, 3);
				Assert.Equal(stored, loaded);
				IntPtr shortArchive = (IntPtr)Archive(1, data, 8), into = (IntPtr)back;
				var error = Assert.Throws<CArchiveException>(() => serialize(shortArchive, into, 3));
				// Cause 3 is CArchiveException's end-of-file cause: 8 bytes hold only two of the
				// three ints.
				Assert.Equal(3, error.m_cause);
			}
			Assert.Throws<CInvalidArgException>(() => serialize((IntPtr)store, IntPtr.Zero, 1));
			// With a count of 0, a null array is accepted, because nothing is read or written.
			serialize((IntPtr)store, IntPtr.Zero, 0);
		}
	}

	[Fact]
	public void ErrorsBecomeMfcExceptions()
	{
		Assert.Throws<CMemoryException>(() => Module1.ThrowOleErrorFromResult(unchecked((int)0x8007000E)));
		Assert.Equal(unchecked((int)0x80004005), Assert.Throws<COleException>(() => Module1.ThrowOleErrorFromResult(unchecked((int)0x80004005))).m_sc);
		fixed (char* path = Path.GetTempPath())
		{
			Assert.Equal(0, Module1.CreateDirectory(path, null));
		}
		// The temp directory already exists, so CreateDirectory failed with error 183, which comes
		// back as the HRESULT 0x80070000 | 0xB7.
		Assert.Equal(unchecked((int)0x800700B7), Assert.Throws<COleException>(() => Module1.ThrowLastWin32Error()).m_sc);
	}
}
