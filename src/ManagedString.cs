using System;
using System.Runtime.InteropServices;

namespace EvteTo.Horizon.Client.SDK
{
    /// <summary>
    /// A native C string; UTF8 copies it into a managed string, null for a null pointer.
    /// </summary>
    internal unsafe struct ManagedString
    {
        private readonly sbyte* mText;

        public ManagedString(sbyte* text)
        {
            mText = text;
        }

        public string UTF8()
        {
            return Marshal.PtrToStringUTF8((IntPtr)mText);
        }
    }
}
