/*
 * Checks the mail batching helpers against the in-memory folder manager. Messages are sorted into
 * read and unread lists with running byte totals. A side with more than 20 messages is appended to
 * the folder and then emptied. The token wait blocks until another thread clears the refresh flag,
 * and managed objects are recovered from and freed through their GCHandle slots.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using Aspose.Email;
using Microsoft.Exchange.WebServices.Data;
using Xunit;

public unsafe class MailTests
{
	[Fact]
	public void AddMailMessageToListSortsByReadState()
	{
		var read = new List<MailMessage>();
		var unread = new List<MailMessage>();
		ulong readSize = 5, unreadSize = 0, size = 100;
		// Each call adds size (100) to the total for its side: read goes from 5 to 105, and unread
		// goes from 0 to 200 after two calls.
		Module1.AddMailMessageToList(true, read, new MailMessage(), &readSize, &size, unread, &unreadSize);
		Module1.AddMailMessageToList(false, read, new MailMessage(), &readSize, &size, unread, &unreadSize);
		Module1.AddMailMessageToList(false, read, new MailMessage(), &readSize, &size, unread, &unreadSize);
		Assert.Equal(new[] { 1, 2 }, new[] { read.Count, unread.Count });
		Assert.Equal(new[] { 105UL, 200UL }, new[] { readSize, unreadSize });
	}

	[Fact]
	public void BatchesOfMoreThan20GoToTheFolder()
	{
		foreach (bool readSide in new[] { true, false })
		{
			var manager = new CCommonAsposeManager();
			var full = Enumerable.Range(0, 21).Select(i => new MailMessage { Subject = "m" + i }).ToList();
			var short20 = full.GetRange(0, 20);
			var readEws = new List<Item>();
			var unreadEws = new List<Item>();
			CList_CString* processed = Native.New<CList_CString>();
			*(int*)((nint)processed + 12) = 21;
			ulong fullSize = 2100, shortSize = 2000;
			if (readSide)
			{
				Module1.AddBunchRecodrsIfItemCountLimitReached(full, manager, "inbox", readEws, unreadEws, processed, &fullSize, short20, &shortSize);
			}
			else
			{
				Module1.AddBunchRecodrsIfItemCountLimitReached(short20, manager, "inbox", readEws, unreadEws, processed, &shortSize, full, &fullSize);
			}
			// All 21 messages reach the folder in order, so the last one, m20, is at index 20.
			Assert.Equal("m20", manager.Folders["inbox"][20].Subject);
			// Only the side with 21 messages is flushed and emptied; the 20 on the other side
			// stay.
			Assert.Equal(new[] { 21, 0, 20, 0 }, new[] { manager.Folders["inbox"].Count, full.Count, short20.Count, *(int*)((nint)processed + 12) });
			// The stored items go to the EWS list on the flushed side, and the other list stays
			// empty.
			Assert.Equal(21, (readSide ? readEws : unreadEws).Count);
			Assert.Empty(readSide ? unreadEws : readEws);
			// The flushed side's byte total is reset to 0, and the other side keeps its 2000.
			Assert.Equal(new[] { 0UL, 2000UL }, new[] { fullSize, shortSize });
		}
	}

	[Fact]
	public void CheckAndWaitPtrWaitsOutATokenRefresh()
	{
		var manager = new CCommonAsposeManager();
		Stopwatch watch = Stopwatch.StartNew();
		Module1.CheckAndWaitPtr(manager);
		Assert.True(watch.ElapsedMilliseconds < 1000);
		manager.m_bTokenINprogress = true;
		// A second thread clears the flag after 200 ms; the call must wait for that before it
		// returns.
		new Thread(() => { Thread.Sleep(200); manager.m_bTokenINprogress = false; }).Start();
		Module1.CheckAndWaitPtr(manager);
		Assert.False(manager.m_bTokenINprogress);
	}

	[Fact]
	public void ManagedObjectsComeBackFromTheirHandles()
	{
		var manager = new CCommonAsposeManager();
		var item = new ST_BULK_ITEM();
		gcroot_CCommonAsposeManager* g = Native.New<gcroot_CCommonAsposeManager>();
		gcroot_ST_BULK_ITEM* l = Native.New<gcroot_ST_BULK_ITEM>();
		*(int*)g = (int)GCHandle.ToIntPtr(GCHandle.Alloc(manager));
		*(int*)l = (int)GCHandle.ToIntPtr(GCHandle.Alloc(item));
		Assert.Same(manager, Module1.GetAsposeManager(g));
		Assert.Same(manager, Module1.GetAsposeManagerFromHandle(g));
		Assert.Same(item, Module1.GetBulkItem(l));
		Assert.Same(item, Module1.ToBulkItem(l));
		Module1.FreeAsposeManagerHandle(g);
		Module1.FreeBulkItemHandle(l);
		// Freeing a handle also zeroes its slot.
		Assert.Equal(new[] { 0, 0 }, new[] { *(int*)g, *(int*)l });
	}
}
