/*
 * Describes a broker connection in three groups: state queries, events, and commands. Each event
 * is a HorizonEventT that callers Add handlers to. Its value is the server itself, a message
 * string, or a record copied from native data. The example drives it in this order: Connect,
 * ContinueAuthentication, RefreshLaunchItemList, DownloadAllIcons, LockSSO, UnlockSSO, then
 * Disconnect(true). The session is reached only through SessionCreated.
 */
using System;
using System.Security;

namespace EvteTo.Horizon.Client.SDK
{
    /// <summary>
    /// A broker connection: its state, the events the broker sends, and the calls that drive it.
    /// </summary>
    public interface IHorizonServer : IDisposable
    {
        bool IsAnonymousAuthenticated { get; }
        bool IsSamlAuthenticated { get; }
        bool IsLoggedIn { get; }
        bool HasPendingLaunch { get; }
        bool IsLaunchingFailed { get; }
        bool IsWs1Mode { get; }
        bool IsTitanMode { get; }
        bool IsReauthAvailable { get; }
        /// <summary>
        /// SignedInUser and SignedInUserName are separate queries. The example reads SignedInUser
        /// inside the LoggedIn handler, once login has happened.
        /// </summary>
        string SignedInUser { get; }
        string SignedInUserName { get; }
        SecureString RefreshToken { get; }
        /// <summary>
        /// Events typed IHorizonServer pass the server, so a handler can query its state directly.
        /// Handlers leave with Remove, which takes the same delegate instance that was added.
        /// </summary>
        HorizonEventT<IHorizonServer> Connecting { get; }
        HorizonEventT<IHorizonServer> Connected { get; }
        HorizonEventT<IHorizonServer> Handoff { get; }
        /// <summary>
        /// String-typed events carry a message; the example prints it after the event's name.
        /// </summary>
        HorizonEventT<string> ConnectionFailed { get; }
        /// <summary>
        /// Carries a copied user name and domain, so the values stay readable after the handler
        /// returns.
        /// </summary>
        HorizonEventT<IHorizonAuthentication> AuthenticationRequired { get; }
        HorizonEventT<IHorizonServer> Authenticating { get; }
        HorizonEventT<string> AuthenticationFailed { get; }
        HorizonEventT<IHorizonServer> LoggedIn { get; }
        HorizonEventT<string> Loaded { get; }
        HorizonEventT<string> IconReady { get; }
        HorizonEventT<IHorizonServer> FileInstallInfoAllReady { get; }
        HorizonEventT<IHorizonInstallationInfo> FileInstallDone { get; }
        HorizonEventT<IHorizonServer> FileInstallAllDone { get; }
        HorizonEventT<IHorizonServer> AllIconsReady { get; }
        HorizonEventT<IHorizonServer> Locked { get; }
        HorizonEventT<IHorizonServer> Unlocking { get; }
        HorizonEventT<IHorizonServer> Unlocked { get; }
        HorizonEventT<IHorizonEntitlement> Launching { get; }
        HorizonEventT<string> LaunchFailed { get; }
        HorizonEventT<string> PrelaunchFailed { get; }
        HorizonEventT<IHorizonServer> LaunchDone { get; }
        HorizonEventT<IHorizonServer> LoggingOut { get; }
        HorizonEventT<string> LogoutRequired { get; }
        HorizonEventT<IHorizonServer> LoggedOut { get; }
        /// <summary>
        /// The session passed here is the only way a caller gets an IHorizonSession. The example
        /// keeps it, works its devices and drives, then disconnects and disposes it itself.
        /// </summary>
        HorizonEventT<IHorizonSession> SessionCreated { get; }
        HorizonEventT<IHorizonServer> SessionConnected { get; }
        HorizonEventT<HorizonSessionTrueSSOUnlock> SessionTrueSSOUnlock { get; }
        /// <summary>
        /// The example ignores this event's value and prints only its name.
        /// </summary>
        HorizonEventT<IHorizonSession> SessionEnded { get; }
        HorizonEventT<IHorizonServer> IdleTimeoutWarning { get; }
        HorizonEventT<IHorizonServer> IdleTimeout { get; }
        HorizonEventT<string> BrokerSessionTimeout { get; }
        HorizonEventT<HorizonBrokerSessionTimeoutWarning> BrokerSessionTimeoutWarning { get; }
        HorizonEventT<HorizonShortcuts> ShortcutsInstalled { get; }
        HorizonEventT<IHorizonServer> ShortcutsUninstalled { get; }
        HorizonEventT<IHorizonServer> SmartCardRemoved { get; }
        HorizonEventT<HorizonSwitchProtocolInfo> LaunchSwitchProtocol { get; }
        HorizonEventT<HorizonLaunchRetryInfo> LaunchRetry { get; }
        HorizonEventT<string> BrokerErrorConfiguration { get; }
        HorizonEventT<string> BrokerErrorKillSession { get; }
        HorizonEventT<string> BrokerErrorNotAuthenticated { get; }
        HorizonEventT<string> BrokerErrorNotEntitled { get; }
        HorizonEventT<string> ServerErrorNotInCompliance { get; }
        HorizonEventT<string> ErrorWarning { get; }
        HorizonEventT<string> ErrorGeneral { get; }
        HorizonEventT<HorizonAppExtensions> AppAssociationRegistered { get; }
        HorizonEventT<HorizonAppExtensions> AppAssociationUnregistered { get; }
        HorizonEventT<IHorizonCertificateError> CertificateError { get; }
        HorizonEventT<string> TunnelDisconnected { get; }
        HorizonEventT<string> TunnelNetworkInterrupted { get; }
        HorizonEventT<string> TunnelSocketError { get; }
        HorizonEventT<string> TunnelReconnectDisallowed { get; }
        HorizonEventT<string> TunnelGeneralError { get; }
        HorizonEventT<IHorizonServer> GetAuthStatusDone { get; }
        HorizonEventT<HorizonLaunchRequest> PartnerAppLaunchRequest { get; }
        /// <summary>
        /// False means the connection failed; the example then stops with exit code 1.
        /// </summary>
        bool Connect();
        /// <summary>
        /// The example ends its run with fullyLogout set to true.
        /// </summary>
        bool Disconnect(bool fullyLogout);
        bool Disconnect();
        void CancelLaunchItemConnect();
        void RetryLaunch();
        void DownloadAllIcons();
        void LockSSO();
        /// <summary>
        /// Unlike LockSSO, UnlockSSO reports its outcome as a bool.
        /// </summary>
        bool UnlockSSO();
        void CancelUnlockSSO();
        void RefreshLaunchItemList();
        void RequestGetAuthStatus();
        /// <summary>
        /// Returns a value of the managed certificate state enum.
        /// </summary>
        HorizonCertificateState GetCertificateState();
        void AuthenticationCanceled();
        bool ContinueAuthentication();
        bool IsShortcutsConfigured();
    }
}
