// Stand-in for the Win32 API the files call (user32, kernel32, advapi32, oleaut32): one table
// of windows keyed by handle, the registry handed on to Microsoft.Win32.Registry, directories
// on the real file system, and BSTRs and VARIANTs in the arena.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using Microsoft.Win32;

internal sealed class Window
{
    private static int lastHandle = 0x1000;
    private static readonly ConcurrentDictionary<int, Window> table = new ConcurrentDictionary<int, Window>();

    internal readonly int Handle = NewHandle();
    internal bool Enabled = true;
    internal int Check, Position, Result, X, Y, Width, Height;
    // The CWnd bound by DDX_Control, and the temporary one GetDlgItem made.
    internal int Bound, Temp;
    internal readonly Dictionary<uint, uint> Timers = new Dictionary<uint, uint>();
    internal readonly List<string> Items = new List<string>();
    private readonly Dictionary<int, Window> children = new Dictionary<int, Window>();

    internal static int NewHandle()
    {
        return Interlocked.Add(ref lastHandle, 4);
    }

    internal static Window Create()
    {
        Window w = new Window();
        table[w.Handle] = w;
        return w;
    }

    internal static Window Get(int hWnd)
    {
        table.TryGetValue(hWnd, out Window w);
        return w;
    }

    // The child with this ID, made on first use as the dialog template would have made it.
    internal static Window Child(int hWndParent, int nID)
    {
        Window parent = Get(hWndParent);
        if (parent == null)
        {
            return null;
        }
        lock (parent.children)
        {
            if (!parent.children.TryGetValue(nID, out Window child))
            {
                parent.children[nID] = child = Create();
            }
            return child;
        }
    }
}

internal partial class Module1
{
    [ThreadStatic]
    private static uint lastError;

    internal static int EnableWindow(int hWnd, int bEnable)
    {
        Window w = Window.Get(hWnd);
        bool wasDisabled = !w.Enabled;
        w.Enabled = bEnable != 0;
        return wasDisabled ? 1 : 0;
    }

    internal static int EndDialog(int hDlg, int nResult)
    {
        Window.Get(hDlg).Result = nResult;
        return 1;
    }

    internal static int SendMessageW(int hWnd, uint Msg, uint wParam, int lParam)
    {
        Window w = Window.Get(hWnd);
        if (w == null)
        {
            return 0;
        }
        switch (Msg)
        {
            case 240u: // BM_GETCHECK
                return w.Check;
            case 241u: // BM_SETCHECK
                w.Check = (int)wParam;
                return 0;
            // The step of 10 and the range of 0 to 100 are fixed here, unlike a real progress bar,
            // which steps by the increment set with PBM_SETSTEP and starts over at the bottom of
            // the range set with PBM_SETRANGE.
            case 1029u: // PBM_STEPIT, step 10 in the range 0 to 100
                int old = w.Position;
                w.Position = old + 10 > 100 ? 0 : old + 10;
                return old;
        }
        return 0;
    }

    /// <summary>
    /// The timer is only recorded and never fires, unlike Windows, which posts WM_TIMER to the
    /// window each time uElapse milliseconds pass; lpTimerFunc is ignored.
    /// </summary>
    internal static uint SetTimer(int hWnd, uint nIDEvent, uint uElapse, int lpTimerFunc)
    {
        Window w = Window.Get(hWnd);
        lock (w.Timers)
        {
            w.Timers[nIDEvent] = uElapse;
        }
        return nIDEvent;
    }

    // The program's bitmaps are not in the files: each load gives a new blank bitmap's handle.
    internal static int LoadBitmapW(int hInstance, uint lpBitmapName)
    {
        return Window.NewHandle();
    }

    internal static unsafe int CreateDirectoryW(char* lpPathName, _SECURITY_ATTRIBUTES* lpSecurityAttributes)
    {
        string path = new string(lpPathName);
        if (Directory.Exists(path) || File.Exists(path))
        {
            lastError = 183; // ERROR_ALREADY_EXISTS
            return 0;
        }
        if (!Directory.Exists(Path.GetDirectoryName(Path.GetFullPath(path))))
        {
            lastError = 3; // ERROR_PATH_NOT_FOUND
            return 0;
        }
        Directory.CreateDirectory(path);
        return 1;
    }

    internal static uint GetLastError()
    {
        return lastError;
    }

    internal static void Sleep(uint dwMilliseconds)
    {
        Thread.Sleep((int)dwMilliseconds);
    }

    private static readonly ConcurrentDictionary<int, RegistryKey> registryKeys = new ConcurrentDictionary<int, RegistryKey>();

    private static RegistryKey OpenedKey(int hKey)
    {
        switch ((uint)hKey)
        {
            case 0x80000001u:
                return Registry.CurrentUser;
            case 0x80000002u:
                return Registry.LocalMachine;
        }
        registryKeys.TryGetValue(hKey, out RegistryKey key);
        return key;
    }

    /// <summary>
    /// lpdwDisposition is never written and samDesired is ignored, unlike Windows, which reports
    /// through a non-null lpdwDisposition whether the key was created or only opened.
    /// </summary>
    internal static unsafe int RegCreateKeyExW(HKEY__* hKey, char* lpSubKey, uint Reserved, char* lpClass, uint dwOptions, uint samDesired, _SECURITY_ATTRIBUTES* lpSecurityAttributes, HKEY__** phkResult, uint* lpdwDisposition)
    {
        RegistryKey parent = OpenedKey((int)hKey);
        if (parent == null)
        {
            return 6; // ERROR_INVALID_HANDLE
        }
        try
        {
            int handle = Window.NewHandle();
            registryKeys[handle] = parent.CreateSubKey(new string(lpSubKey));
            *(int*)phkResult = handle;
            return 0;
        }
        catch (Exception)
        {
            return 5; // ERROR_ACCESS_DENIED
        }
    }

    internal static unsafe int RegSetValueExW(int hKey, char* lpValueName, uint Reserved, uint dwType, byte* lpData, uint cbData)
    {
        RegistryKey key = OpenedKey(hKey);
        if (key == null)
        {
            return 6;
        }
        try
        {
            if (dwType == 1u) // REG_SZ
            {
                key.SetValue(new string(lpValueName), new string((char*)lpData, 0, (int)cbData / 2).TrimEnd('\0'), RegistryValueKind.String);
            }
            else
            {
                byte[] data = new byte[cbData];
                System.Runtime.InteropServices.Marshal.Copy((IntPtr)lpData, data, 0, (int)cbData);
                key.SetValue(new string(lpValueName), data, RegistryValueKind.Binary);
            }
        }
        catch (ArgumentException)
        {
            return 87; // ERROR_INVALID_PARAMETER
        }
        return 0;
    }

    internal static int RegCloseKey(int hKey)
    {
        if (!registryKeys.TryRemove(hKey, out RegistryKey key))
        {
            return 6;
        }
        key.Dispose();
        return 0;
    }

    internal static unsafe int RegCloseKey(HKEY__* hKey)
    {
        return RegCloseKey((int)hKey);
    }

    // SysAllocString: a 4-byte length, then the characters; the BSTR points at the characters.
    internal static unsafe int SysAllocString(char* psz)
    {
        int bytes = 2 * new string(psz).Length;
        int block = (int)@new((uint)(4 + bytes + 2));
        *(int*)block = bytes;
        Buffer.MemoryCopy(psz, (void*)(block + 4), bytes, bytes);
        return block + 4;
    }

    internal static unsafe void SysFreeString(int bstrString)
    {
        if (bstrString != 0)
        {
            delete((void*)(bstrString - 4));
        }
    }

    internal static unsafe int VariantClear(tagVARIANT* pvarg)
    {
        // Only a BSTR is freed here, unlike the real VariantClear, which also releases interface
        // pointers, safe arrays and other owned contents before setting the type to VT_EMPTY.
        if (*(short*)pvarg == 8) // VT_BSTR
        {
            SysFreeString(*(int*)((nint)pvarg + 8));
        }
        *(short*)pvarg = 0;
        return 0;
    }
}
