// Makes native objects in the arena, as the program's own code would find them.
internal static unsafe class Native
{
	internal static T* New<T>() where T : unmanaged
	{
		return (T*)Module1.@new((uint)sizeof(T));
	}

	internal static ATL.CStringW* Str(string s)
	{
		ATL.CStringW* p = New<ATL.CStringW>();
		fixed (char* chars = s)
		{
			Module1.CStringConstruct(p, chars);
		}
		return p;
	}

	internal static string Text(void* cstring)
	{
		return new string(Module1.CStringGetString((ATL.CSimpleStringT*)cstring));
	}

	// A dialog object with its window, as CDialog::Create leaves it.
	internal static T* Dialog<T>() where T : unmanaged
	{
		T* dialog = New<T>();
		Module1.CreateDialogWindow((CWnd*)dialog);
		return dialog;
	}

	// The CDataExchange that MFC hands to the dialog's DoDataExchange.
	internal static CDataExchange* Dx(void* dialog)
	{
		CDataExchange* dx = New<CDataExchange>();
		*(int*)((nint)dx + 4) = (int)dialog;
		return dx;
	}

	// The window of a CWnd object, or of a dialog's control.
	internal static Window Win(void* cwnd, int id = 0)
	{
		return Window.Get(*(int*)((nint)(id == 0 ? cwnd : Module1.WndGetDlgItem((CWnd*)cwnd, id)) + 32));
	}
}
