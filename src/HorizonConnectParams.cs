using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
namespace EvteTo.Horizon.Client.SDK
{
    /// <summary>
    /// Printer entry passed to the host; several entries may be marked default or selected, since
    /// nothing here enforces a single one.
    /// </summary>
    internal class HorizonPrinterInfo : IHorizonPrinterInfo
    {
        private string mName;
        private bool mIsDefault;
        private bool mIsSelected;
        public virtual string Name
        {
            get { return mName; }
            set { mName = value; }
        }
        public virtual bool IsDefault
        {
            get { return mIsDefault; }
            set { mIsDefault = value; }
        }
        public virtual bool IsSelected
        {
            get { return mIsSelected; }
            set { mIsSelected = value; }
        }
        /// <summary>
        /// The U1 marshalling lets the bools cross from native code as single bytes.
        /// </summary>
        public HorizonPrinterInfo(string name, [MarshalAs(UnmanagedType.U1)] bool isDefault, [MarshalAs(UnmanagedType.U1)] bool isSelected)
         : base()
        {
            mName = name;
            mIsDefault = isDefault;
            mIsSelected = isSelected;
        }
    }
    /// <summary>
    /// Audio/video device entry; Id and Name are stored as given.
    /// </summary>
    internal class HorizonRtavDeviceInfo : IHorizonRtavDeviceInfo
    {
        private string mId;
        private string mName;
        public virtual string Id
        {
            get { return mId; }
            set { mId = value; }
        }
        public virtual string Name
        {
            get { return mName; }
            set { mName = value; }
        }

        public HorizonRtavDeviceInfo(string id, string name)
         : base()
        {

            mId = id;
            mName = name;
        }
    }
}
namespace EvteTo.Horizon.Client.SDK
{
    internal partial class ClientCallbackHandle : IDisposable
    {
        private HorizonClient.EventCallbackDelegate delegation;
        private readonly CallbackToken token;

        public CallbackToken Token
        {
            // Returns a copy that the caller owns and must dispose.
            get { return new CallbackToken(token); }
            set
            {
                try
                {
                    // Copies the value into the stored token, then always disposes the incoming
                    // token, even if copying throws.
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
            // The native side keeps this pointer; the delegate field must outlive every native
            // call through it.
            IntPtr function = Marshal.GetFunctionPointerForDelegate<HorizonClient.EventCallbackDelegate>(delegation);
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
                // Always releases the token, even when clearing the callback throws.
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
