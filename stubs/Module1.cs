// Stand-in for the native delete helper that msclr's pointer_node calls; the native side is not in
// the project. Native memory here is CoTaskMem.
using System;
using System.Runtime.InteropServices;

namespace msclr.interop
{
    internal static unsafe class Module1
    {
        public static void oe(void* pointer)
        {
            Marshal.FreeCoTaskMem((IntPtr)pointer);
        }
    }
}
