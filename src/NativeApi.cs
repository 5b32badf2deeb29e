/*
 * Declares the native server calls. One factory turns a UTF-8 address into a server block; every
 * other call takes the native server pointer and queries state or issues a command. User names and
 * the refresh token come back as raw UTF-8 pointers for the caller to convert. Certificate state
 * comes back as the native enum, and other results are bools or nothing.
 */
using System.Runtime.InteropServices;
using evteto.horizon.client.@internal;
using NativeTypes;

namespace EvteTo.Horizon.Client.SDK
{
    /// <summary>
    /// The native server's entry points. Bools cross as one byte, text as UTF-8.
    /// </summary>
    internal static unsafe class NativeApi
    {
        /// <summary>
        /// The same library name as Module1's imports, so both classes bind to one native module.
        /// </summary>
        private const string Core = "hzclient";

        /// <summary>
        /// Returns the block of a new server for the address, which the caller releases with
        /// Module1.ReleaseBlock16.
        /// </summary>
        [DllImport(Core)]
        internal static extern ServerBlock* CreateServer([MarshalAs(UnmanagedType.LPUTF8Str)] string address);

        /// <summary>
        /// Each query below reads the server's state at call time; nothing is cached on this side.
        /// </summary>
        [DllImport(Core)]
        [return: MarshalAs(UnmanagedType.U1)]
        internal static extern bool IsAnonymousAuthenticated(Server* server);

        /// <summary>
        /// The native name spells SAML in capitals, while the interface property is
        /// IsSamlAuthenticated.
        /// </summary>
        [DllImport(Core)]
        [return: MarshalAs(UnmanagedType.U1)]
        internal static extern bool IsSAMLAuthenticated(Server* server);

        [DllImport(Core)]
        [return: MarshalAs(UnmanagedType.U1)]
        internal static extern bool IsLoggedIn(Server* server);

        /// <summary>
        /// The native name is plural; the interface exposes it as HasPendingLaunch.
        /// </summary>
        [DllImport(Core)]
        [return: MarshalAs(UnmanagedType.U1)]
        internal static extern bool HasPendingLaunches(Server* server);

        [DllImport(Core)]
        [return: MarshalAs(UnmanagedType.U1)]
        internal static extern bool IsLaunchingFailed(Server* server);

        [DllImport(Core)]
        [return: MarshalAs(UnmanagedType.U1)]
        internal static extern bool IsWs1Mode(Server* server);

        [DllImport(Core)]
        [return: MarshalAs(UnmanagedType.U1)]
        internal static extern bool IsTitanMode(Server* server);

        [DllImport(Core)]
        [return: MarshalAs(UnmanagedType.U1)]
        internal static extern bool IsReauthAvailable(Server* server);

        /// <summary>
        /// Returns a native UTF-8 pointer, not a string. The caller converts it, for example
        /// through ManagedString, and a null pointer becomes null.
        /// </summary>
        [DllImport(Core)]
        internal static extern sbyte* GetSignedInUser(Server* server);

        [DllImport(Core)]
        internal static extern sbyte* GetSignedInUserName(Server* server);

        /// <summary>
        /// The refresh token also comes back as a raw pointer. The interface exposes it as a
        /// SecureString, which is built from this pointer.
        /// </summary>
        [DllImport(Core)]
        internal static extern sbyte* GetRefreshToken(Server* server);

        /// <summary>
        /// False from this call is what makes the example exit with code 1.
        /// </summary>
        [DllImport(Core)]
        [return: MarshalAs(UnmanagedType.U1)]
        internal static extern bool Connect(Server* server);

        /// <summary>
        /// FullyLogout crosses as one byte, like the bool result.
        /// </summary>
        [DllImport(Core)]
        [return: MarshalAs(UnmanagedType.U1)]
        internal static extern bool Disconnect(Server* server, [MarshalAs(UnmanagedType.U1)] bool fullyLogout);

        [DllImport(Core)]
        internal static extern void CancelLaunchItemConnect(Server* server);

        [DllImport(Core)]
        internal static extern void RetryLaunch(Server* server);

        [DllImport(Core)]
        internal static extern void DownloadAllIcons(Server* server);

        [DllImport(Core)]
        internal static extern void LockSSO(Server* server);

        /// <summary>
        /// UnlockSSO returns a bool, while LockSSO returns nothing.
        /// </summary>
        [DllImport(Core)]
        [return: MarshalAs(UnmanagedType.U1)]
        internal static extern bool UnlockSSO(Server* server);

        [DllImport(Core)]
        internal static extern void CancelUnlockSSO(Server* server);

        [DllImport(Core)]
        internal static extern void RefreshLaunchItemList(Server* server);

        [DllImport(Core)]
        internal static extern void RequestGetAuthStatus(Server* server);

        /// <summary>
        /// Returns the native enum, which callers cast to the managed HorizonCertificateState.
        /// </summary>
        [DllImport(Core)]
        internal static extern HzCertificateState GetCertificateState(Server* server);

        [DllImport(Core)]
        internal static extern void AuthenticationCanceled(Server* server);

        [DllImport(Core)]
        [return: MarshalAs(UnmanagedType.U1)]
        internal static extern bool ContinueAuthentication(Server* server);

        [DllImport(Core)]
        [return: MarshalAs(UnmanagedType.U1)]
        internal static extern bool IsShortcutsConfigured(Server* server);
    }
}
