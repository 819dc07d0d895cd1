// Stand-in for the Microsoft C runtime and C++ standard library that the program links:
// operator new, delete and free over one arena mapped below 2 GiB (the 32-bit code keeps
// pointers in 4-byte ints), std::_Xlength_error, _invalid_parameter_noinfo_noreturn,
// _atexit_m, ios_base::setf, and the std types the files name.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace std
{
    // std::length_error, thrown by std::_Xlength_error.
    internal sealed class length_error : Exception { internal length_error() : base("length_error") { } }

    // std::ios_base: format flags (_Fmtfl) at +16.
    [StructLayout(LayoutKind.Sequential, Size = 40)] internal struct ios_base { }
    // std::wstring: 16-byte buffer or pointer at +0, length +16, capacity +20.
    [StructLayout(LayoutKind.Sequential, Size = 24)] internal struct wstring { }
    internal struct allocator_wchar_t { }
    internal struct ej { internal struct _Bxty { } }
    internal struct ek { }
    internal struct gd { }
    // A tree node: left +0, parent +4, right +8, colour +12, is-nil +13, value +16.
    [StructLayout(LayoutKind.Sequential, Size = 24)] internal struct ge { }
    internal struct gi { }
    internal struct gl { }
    internal struct gm { }
    internal struct gn { }
    internal struct io { }
    // A tree: head node +0, size +4.
    [StructLayout(LayoutKind.Sequential, Size = 8)] internal struct iq { }
    internal struct iu { }
    [StructLayout(LayoutKind.Sequential, Size = 24)] internal struct iv { }
    internal struct iy { }
    internal struct jb { }
    internal struct jc { }
    [StructLayout(LayoutKind.Sequential, Size = 8)] internal struct km { }
    internal struct kn { }
    internal struct kq { }
    [StructLayout(LayoutKind.Sequential, Size = 24)] internal struct kr { }
    internal struct ks { }
    internal struct ku { }
    internal struct kx { }
    internal struct ky { }
    internal struct lr { }
    internal struct ls { }
    internal struct lt { internal struct _Bxty { } }
    internal struct lv { }
    internal struct me { }
    [StructLayout(LayoutKind.Sequential, Size = 8)] internal struct z { }
}

namespace c
{
    internal struct __clr_placement_new_t { }
}

internal partial class Module1
{
    private const uint ArenaSize = 1u << 28;
    private static readonly object arenaLock = new object();
    private static readonly Dictionary<uint, Stack<uint>> freeBlocks = new Dictionary<uint, Stack<uint>>();
    private static uint arenaNext, arenaEnd;

    [DllImport("libc")]
    private static extern IntPtr mmap(IntPtr addr, UIntPtr length, int prot, int flags, int fd, IntPtr offset);

    private static void MapArena()
    {
        // PROT_READ | PROT_WRITE; MAP_PRIVATE | MAP_ANONYMOUS | MAP_FIXED_NOREPLACE.
        for (long hint = 0x10000000; hint + ArenaSize <= 0x80000000L && arenaEnd == 0; hint += 0x10000000)
        {
            long got = (long)mmap((IntPtr)hint, (UIntPtr)ArenaSize, 3, 0x100022, -1, IntPtr.Zero);
            if (got > 0 && got + ArenaSize <= 0x80000000L)
            {
                arenaNext = (uint)got;
                arenaEnd = (uint)got + ArenaSize;
            }
        }
        if (arenaEnd == 0)
        {
            throw new OutOfMemoryException("no arena below 2 GiB");
        }
    }

    // operator new: a block of the arena, its size kept in the 8 bytes below it, zero-filled.
    internal static unsafe void* @new(uint size)
    {
        uint rounded = (uint)Math.Max(8, ((ulong)size + 7) & ~7UL);
        uint block;
        lock (arenaLock)
        {
            if (arenaEnd == 0)
            {
                MapArena();
            }
            if (freeBlocks.TryGetValue(rounded, out Stack<uint> free) && free.Count > 0)
            {
                block = free.Pop();
            }
            else
            {
                if ((ulong)arenaNext + rounded + 8 > arenaEnd)
                {
                    throw new OutOfMemoryException("arena exhausted");
                }
                block = arenaNext + 8;
                arenaNext += rounded + 8;
            }
        }
        *(uint*)(block - 8) = rounded;
        for (uint i = 0; i < rounded; i += 8)
        {
            *(ulong*)(block + i) = 0;
        }
        return (void*)block;
    }

    // operator delete: the block goes back for a later request of its size.
    internal static unsafe void delete(void* p)
    {
        if (p == null)
        {
            return;
        }
        uint block = (uint)p;
        uint size = *(uint*)(block - 8);
        lock (arenaLock)
        {
            if (!freeBlocks.TryGetValue(size, out Stack<uint> free))
            {
                freeBlocks[size] = free = new Stack<uint>();
            }
            free.Push(block);
        }
    }

    // sized operator delete
    internal static unsafe void delete(void* p, uint size)
    {
        delete(p);
    }

    internal static unsafe void free(void* p)
    {
        delete(p);
    }

    // std::_Xlength_error
    internal static void _Xlength_error()
    {
        throw new std.length_error();
    }

    internal static void _invalid_parameter_noinfo_noreturn()
    {
        throw new ArgumentException("invalid parameter");
    }

    private static readonly List<IntPtr> atExit = new List<IntPtr>();

    // _atexit_m: the functions run at process exit, last registered first.
    internal static unsafe int _atexit_m(delegate*<void> func)
    {
        lock (atExit)
        {
            if (atExit.Count == 0)
            {
                AppDomain.CurrentDomain.ProcessExit += (sender, e) =>
                {
                    for (int i = atExit.Count - 1; i >= 0; i--)
                    {
                        ((delegate*<void>)atExit[i])();
                    }
                };
            }
            atExit.Add((IntPtr)func);
        }
        return 0;
    }

    // ios_base::setf(flags, mask)
    internal static unsafe int IosBaseSetf(std.ios_base* p, int flags, int mask)
    {
        int old = *(int*)((nint)p + 16);
        *(int*)((nint)p + 16) = (old & ~mask) | (flags & mask);
        return old;
    }

    // basic_ostream and basic_ios destructors
    internal static unsafe void BasicOstreamDestructor(std.lv* p)
    {
    }

    internal static unsafe void BasicIosDestructor(std.me* p)
    {
    }
}
