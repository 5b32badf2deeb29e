/*
 * Keeps one HorizonStorageDrive event delegate reachable and exposes it to native code as a
 * function pointer, next to a CallbackToken for its registration. The token is filled through
 * set_Token, which takes ownership of what it is given. Both dispose paths drop the delegate, but
 * only the Dispose(true) path disposes the token.
 */
using System;
using System.Runtime.InteropServices;

namespace EvteTo.Horizon.Client.SDK
{
    /// <summary>
    /// Holds the delegate and the native registration of one HorizonStorageDrive, as
    /// UsbEventCallback does for a USB device.
    /// </summary>
    internal class StorageEventCallback : IDisposable
    {
        private HorizonStorageDrive.EventCallbackDelegate delegation;
        private readonly CallbackToken token;

        public StorageEventCallback(HorizonStorageDrive.EventCallbackDelegate callback)
        {
            delegation = callback;
            token = new CallbackToken();
        }

        public void get_Token(ref CallbackToken value)
        {
            // Hands out a new CallbackToken built from the held one, never the held token itself.
            value = new CallbackToken(token);
        }

        /// <summary>
        /// Takes ownership of value: it is disposed after assignment.
        /// </summary>
        public void set_Token(CallbackToken value)
        {
            try
            {
                token.op_Assign(value);
            }
            finally
            {
                if (value != null)
                {
                    value.Dispose();
                }
            }
            GC.KeepAlive(this);
        }

        public unsafe void* GetFunction()
        {
            // Once Dispose has cleared delegation, this call passes null and Marshal throws
            // ArgumentNullException.
            void* pointer = Marshal.GetFunctionPointerForDelegate(delegation).ToPointer();
            GC.KeepAlive(this);
            return pointer;
        }

        private void Cleanup()
        {
            delegation = null;
        }

        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                try
                {
                    Cleanup();
                }
                finally
                {
                    token.Dispose();
                }
            }
            else
            {
                Cleanup();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
