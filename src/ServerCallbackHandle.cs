/*
 * Wraps a HorizonServer event callback delegate for native code. GetFunction turns the delegate
 * into a function pointer. The Token setter takes over the token returned when that pointer is
 * registered. Dispose drops the delegate and disposes the token.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
namespace EvteTo.Horizon.Client.SDK
{
    internal partial class ServerCallbackHandle : IDisposable
    {
        private HorizonServer.EventCallbackDelegate delegation;
        private readonly CallbackToken token;
        public CallbackToken Token
        {
            get { return new CallbackToken(token); }
            set
            {
                try
                {
                    // The passed token is assigned into the held one and disposed in the finally
                    // block even if the assignment throws, so callers must not use it afterwards.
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

        public ServerCallbackHandle(HorizonServer.EventCallbackDelegate callback)
        {
            delegation = callback;
            token = new CallbackToken();
        }

        private void ClearEventCallback()
        {
            delegation = null;
        }

        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (!disposing)
            {
                ClearEventCallback();

                return;
            }

            // Token disposal sits in finally so it happens even if clearing the delegate throws;
            // the non-disposing path leaves the token alone.
            try
            {
                ClearEventCallback();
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

        public unsafe void* GetFunction()
        {
            IntPtr function = Marshal.GetFunctionPointerForDelegate<HorizonServer.EventCallbackDelegate>(delegation);
            void* pointer = function.ToPointer();
            // Keeps this handle alive until the pointer has been produced.
            GC.KeepAlive(this);
            return pointer;
        }
        public unsafe void* op_Implicit()
        {
            return GetFunction();
        }
    }
}
