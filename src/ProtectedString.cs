using System.Security;

namespace EvteTo.Horizon.Client.SDK
{
    /// <summary>
    /// A native UTF-8 secret copied into a read-only SecureString; a null secret gives an empty one.
    /// </summary>
    internal sealed class ProtectedString
    {
        private readonly SecureString mValue;

        public unsafe ProtectedString(sbyte* text)
        {
            string value = new ManagedString(text).UTF8() ?? string.Empty;
            fixed (char* chars = value)
            {
                mValue = new SecureString(chars, value.Length);
            }
            mValue.MakeReadOnly();
        }

        public static explicit operator SecureString(ProtectedString value)
        {
            return value.mValue;
        }
    }
}
