// Stand-in for parts of the program that the first commit does not show and no line of it
// describes: the migration dialog's run handlers, the recovery list's set-up, the welcome
// screen's handle release and four static destructors. They do nothing, so their callers run.
internal partial class Module1
{
    internal static unsafe void ciz(CDlgPstTo365Migration* p)
    {
    }

    internal static unsafe void cio(CDlgPstTo365Migration* p)
    {
    }

    internal static unsafe void cmr(CDlgRecoveryProgress* p, CListCtrl* pList, int nColumns, int nWidth)
    {
    }

    internal static void cjb(int handle)
    {
    }

    internal static void StaticCleanup1()
    {
    }

    internal static void StaticCleanup2()
    {
    }

    internal static void StaticCleanup3()
    {
    }

    internal static void StaticCleanup4()
    {
    }
}
