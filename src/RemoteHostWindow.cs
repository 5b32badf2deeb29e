/*
 * Window type returned by NativeWindow.Create; it adds only an empty managed-release step to
 * Dispose.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
namespace EvteTo.Horizon.Client.SDK
{
    internal class RemoteHostWindow : EvteTo.Horizon.Client.SDK.NativeWindow
    {
        public RemoteHostWindow()
         : base()
        {
        }

        private void ReleaseManaged()
        {
        }

        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (!disposing)
            {
                base.Dispose(false);
                return;
            }

            // base.Dispose(true) runs in finally, so the base is disposed even if ReleaseManaged
            // throws.
            try
            {
                ReleaseManaged();
                return;
            }
            finally
            {
                base.Dispose(true);
            }
        }
    }
}
