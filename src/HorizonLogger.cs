/*
 * Routes log lines from the native logger to a managed delegate. The single HorizonLogger, built
 * by the static constructor, registers OnLoggerCallback with the native logger instance when
 * SetLogger is called. OnLoggerCallback decodes each line's source and message from UTF-8 before
 * calling the delegate. LoggerCallbackHandle keeps the callback delegate and its registration
 * token, and disposing it drops both.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
namespace EvteTo.Horizon.Client.SDK
{
    public class HorizonLogger : IDisposable
    {
        private static HorizonLogger mCurrent;
        private HorizonLoggerDelegate mLogger;
        private LoggerCallbackHandle mCallback;

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        internal unsafe delegate void LoggerDelegate(sbyte* source, HzLogLevel level, sbyte* message);

        public static HorizonLogger Current()
        {
            return mCurrent;
        }

        /// <summary>
        /// Hands the native log lines to logger from now on; with null they are dropped.
        /// </summary>
        public unsafe void SetLogger(HorizonLoggerDelegate logger)
        {
            // Any earlier registration handle is disposed first, so each call leaves exactly one
            // handle in mCallback.
            ClearCallback();
            mLogger = logger;
            mCallback = new LoggerCallbackHandle(OnLoggerCallback);
            // The temporary token is consumed by the Token setter, and mCallback keeps the
            // delegate referenced while native code may call its pointer.
            mCallback.Token = new CallbackToken(Module1.AddEventCallback(Module1.GetLoggerInstance(), mCallback.GetFunction(), null));
            GC.KeepAlive(this);
        }

        public unsafe void Exit()
        {
            // Releases the native logger instance; mCallback and mLogger are left unchanged.
            Module1.ReleaseLogger(Module1.GetLoggerInstance());
            GC.KeepAlive(this);
        }

        private unsafe void ClearCallback()
        {
            if (mCallback != null && mCallback.GetFunction() != null)
            {
                mCallback.Dispose();
                mCallback = null;
            }
        }

        private HorizonLogger()
        {
        }

        static HorizonLogger()
        {
            mCurrent = new HorizonLogger();
        }

        private unsafe void OnLoggerCallback(sbyte* source, HzLogLevel level, sbyte* message)
        {
            // Reads mLogger once, so the null check and the call use the same delegate; the native
            // level is cast to HorizonLogLevel by its numeric value.
            HorizonLoggerDelegate logger = mLogger;
            if (logger != null)
            {
                string messageText = new ManagedString(message).UTF8();
                string sourceText = new ManagedString(source).UTF8();
                logger(sourceText, (HorizonLogLevel)level, messageText);
            }
            GC.KeepAlive(this);
        }

        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                ClearCallback();
            }
            else
            {
                ClearCallback();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
namespace EvteTo.Horizon.Client.SDK
{
    internal partial class LoggerCallbackHandle : IDisposable
    {
        /// <summary>
        /// Target of the function pointer handed to the native logger; Dispose clears it.
        /// </summary>
        private HorizonLogger.LoggerDelegate delegation;
        private readonly CallbackToken token;

        public CallbackToken Token
        {
            get { return new CallbackToken(token); }
            set
            {
                try
                {
                    // The passed token is assigned into the held one and then disposed in the
                    // finally block, even if the assignment fails.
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

        public LoggerCallbackHandle(HorizonLogger.LoggerDelegate callback)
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
            IntPtr function = Marshal.GetFunctionPointerForDelegate<HorizonLogger.LoggerDelegate>(delegation);
            void* pointer = function.ToPointer();
            GC.KeepAlive(this);
            return pointer;
        }
        public unsafe void* op_Implicit()
        {
            return GetFunction();
        }
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            // Only a disposing call disposes the token; both branches drop the delegate.
            if (disposing)
            {
                try
                {
                    ClearEventCallback();
                }
                finally
                {
                    token.Dispose();
                }
            }
            else
            {
                ClearEventCallback();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
