/*
 * Collects objects in _clean_up_list and, on Dispose, disposes each one that implements
 * IDisposable, in insertion order.
 */
using System;
using System.Collections.Generic;

namespace msclr.interop
{
    internal class marshal_context : IDisposable
    {
        internal readonly LinkedList<object> _clean_up_list = new LinkedList<object>();

        public marshal_context()
        {
        }

        private void ReleaseAll()
        {
            foreach (object item in _clean_up_list)
            {
                // Items that do not implement IDisposable stay in the list and are skipped without
                // error.
                IDisposable disp = item as IDisposable;
                if (disp != null)
                    disp.Dispose();
            }
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                ReleaseAll();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
