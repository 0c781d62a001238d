// Stand-in for the framework's Marshal (System.Runtime.InteropServices.Marshal) as src/ uses it, in the global namespace.
// A plain stand-in that lets the project's code run: Mono's Marshal.ReleaseComObject throws on the stand-in's
// managed objects, and src/ (namespace TORTEZA.NSFReader) finds this global type first. It releases nothing for
// managed objects and hands real COM objects and memory calls to System.Runtime.InteropServices.Marshal.
public static class Marshal
{
    public static int ReleaseComObject(object o)
    {
        if (o != null && System.Runtime.InteropServices.Marshal.IsComObject(o))
            return System.Runtime.InteropServices.Marshal.ReleaseComObject(o);
        // Non-COM objects give 0; the framework's Marshal throws ArgumentException.
        return 0;
    }

    public static System.IntPtr AllocCoTaskMem(int cb)
    {
        return System.Runtime.InteropServices.Marshal.AllocCoTaskMem(cb);
    }

    public static void FreeCoTaskMem(System.IntPtr ptr)
    {
        System.Runtime.InteropServices.Marshal.FreeCoTaskMem(ptr);
    }
}
