/*
 * Two disposable nodes built on context_node_base that hold unmanaged memory. pointer_node hands
 * its pointer to Module1.oe when disposed. string_node copies a managed string into HGlobal
 * memory, writes the address back through the char** parameter, and frees it with FreeHGlobal on
 * dispose.
 */
using System;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

namespace msclr.interop
{
    /// <summary>
    /// Holds an unmanaged pointer that is released with the native delete operator.
    /// </summary>
    internal class pointer_node : context_node_base, IDisposable
    {
        private unsafe sbyte* _ptr;

        private unsafe void FreePointer()
        {
            Module1.oe(_ptr);
        }

        [HandleProcessCorruptedStateExceptions]
        protected virtual unsafe void Dispose(bool disposing)
        {
            // Both branches end in the same Module1.oe call on _ptr, whether or not disposing is
            // true.
            if (disposing)
            {
                Module1.oe(_ptr);
            }
            else
            {
                FreePointer();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }

    /// <summary>
    /// Copies a managed string to unmanaged memory and frees it on dispose.
    /// </summary>
    internal class string_node : context_node_base, IDisposable
    {
        private IntPtr _ip;

        public unsafe string_node(char** _to_object, string _from_object)
        {
            // The caller's pointer stays valid until this node is disposed. A null string gives
            // IntPtr.Zero, which Cleanup then skips.
            _ip = Marshal.StringToHGlobalUni(_from_object);
            *_to_object = (char*)_ip.ToPointer();
        }

        private void Cleanup()
        {
            if (_ip != IntPtr.Zero)
                Marshal.FreeHGlobal(_ip);
        }

        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose(bool disposing)
        {
            // Cleanup runs whether or not disposing is true.
            Cleanup();
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
