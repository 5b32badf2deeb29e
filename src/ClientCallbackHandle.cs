/*
 * Wraps a HorizonClient event callback delegate so native code can call it through a function
 * pointer, and holds the CallbackToken returned when that pointer is registered. GetFunction turns
 * the stored delegate into the pointer. The Token setter takes over a registration token. Dispose
 * drops the delegate and disposes the token.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
namespace EvteTo.Horizon.Client.SDK
{
    internal partial class ClientCallbackHandle : IDisposable
    {
        private HorizonClient.EventCallbackDelegate delegation;
        private readonly CallbackToken token;

        public CallbackToken Token
        {
            get { return new CallbackToken(token); }
            set
            {
                try
                {
                    // The incoming token is assigned into the held one, then disposed in the
                    // finally block even if the assignment throws, so a caller must not use a
                    // token after passing it here.
                    token.op_Assign(value);
                }
                finally
                {
                    if (value != null)
                    {
                        value.Dispose();
                    }
                }
            }
        }

        public ClientCallbackHandle(HorizonClient.EventCallbackDelegate callback)
        {
            delegation = callback;
            token = new CallbackToken();
        }

        private void ClearEventCallback()
        {
            delegation = null;
        }

        public unsafe void* GetFunction()
        {
            IntPtr function = Marshal.GetFunctionPointerForDelegate<HorizonClient.EventCallbackDelegate>(delegation);
            void* pointer = function.ToPointer();
            // Keeps this handle reachable until the pointer has been produced, so it is not
            // finalized in the middle of the call.
            GC.KeepAlive(this);
            return pointer;
        }
        public unsafe void* op_Implicit()
        {
            return GetFunction();
        }
        /// <summary>
        /// Both paths drop the delegate, but only a disposing call disposes the token.
        /// </summary>
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (!disposing)
            {
                ClearEventCallback();

                return;
            }

            try
            {
                ClearEventCallback();
                return;
            }
            finally
            {
                token.Dispose();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
