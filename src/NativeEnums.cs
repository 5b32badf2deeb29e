/*
 * Declares the code sets used for native events, update-service events, log levels, certificate
 * state and device state. Every member takes its number implicitly from its position, counting
 * from zero, so the order of the members is what the numbers mean.
 */
namespace EvteTo.Horizon.Client.SDK
{
    /// <summary>
    /// Events of the native core, in the order of its header; the stand-in in stubs/native lists
    /// them in the same order.
    /// </summary>
    public enum HzEvent
    {
        /// <summary>
        /// Connecting is 0 and each later member is one higher, so FileInstallAllDone is 81.
        /// Inserting, removing or reordering a member renumbers every member after it, and incoming
        /// event codes would then decode as the wrong event.
        /// </summary>
        Connecting,
        Connected,
        Handoff,
        ConnectionFailed,
        AuthenticationRequired,
        Authenticating,
        AuthenticationFailed,
        LoggedIn,
        Loaded,
        IconReady,
        AllIconsReady,
        Locked,
        Unlocking,
        Unlocked,
        GetAuthStatusDone,
        Launching,
        LaunchFailed,
        LaunchDone,
        PrelaunchFailed,
        IdleTimeoutWarning,
        IdleTimeout,
        Disconnected,
        SessionCreated,
        SessionDisconnected,
        SessionReconnected,
        SessionConnected,
        SessionShowMessageAfterConnect,
        SessionLoggedOff,
        SessionLogoffCancel,
        SessionLogoffFail,
        SessionConnectFail,
        SessionLogoffForceByAgent,
        SessionTrueSSOUnlock,
        SessionEnded,
        BrokerSessionTimeoutWarning,
        BrokerSessionTimeout,
        ShortcutsInstalled,
        ShortcutsUninstalled,
        LoggingOut,
        LogoutRequired,
        LoggedOut,
        SessionReceivedContent,
        SessionAuthorised,
        SessionSharingState,
        SessionFileTransferBegin,
        SessionFileTransferEnd,
        AppAssociationRegistered,
        AppAssociationUnregistered,
        SmartCardRemoved,
        IdleTimedOut,
        SkipClosingSessions,
        LaunchSwitchProtocol,
        LaunchRetry,
        BrokerErrorConfiguration,
        BrokerErrorKillSession,
        BrokerErrorNotAuthenticated,
        BrokerErrorNotEntitled,
        ServerErrorNotInCompliance,
        ErrorWarning,
        ErrorGeneral,
        SessionMediaStreamConfig,
        SessionMediaNegotiationEvent,
        CertificateError,
        TunnelGeneralError,
        TunnelDisconnected,
        TunnelNetworkInterrupted,
        TunnelSocketError,
        TunnelAttemptClientTLS,
        TunnelReconnectDisallowed,
        SessionBroken,
        PartnerAppLaunchRequest,
        SyncedAppStateChanged,
        ScreencastStateChanged,
        ScreencastAdvertise,
        EmbeddedPageEvent,
        RtanSessionStateChanged,
        SynctakNotification,
        SynctakEnableChanged,
        SynctakPlatformStateChanged,
        FileInstallInfoAllReady,
        FileInstallDone,
        FileInstallAllDone
    }

    /// <summary>
    /// UPDATE_CHECK is 0 and ABORT is 10; these are also read by position.
    /// </summary>
    public enum HzCdsEvent
    {
        UPDATE_CHECK,
        DOWNLOAD_BEGIN,
        DOWNLOAD_PROGRESS,
        DOWNLOAD_END,
        DOWNLOAD_CANCEL,
        VERIFY_PROGRESS,
        UNINSTALL_BEGIN,
        UNINSTALL_PROGRESS,
        INSTALL_BEGIN,
        INSTALL_PROGRESS,
        ABORT
    }

    /// <summary>
    /// Trace is 0, Info is 2 and Error is 4.
    /// </summary>
    public enum HzLogLevel
    {
        Trace,
        Debug,
        Info,
        Warning,
        Error
    }

    /// <summary>
    /// Unknown is 0, Valid is 1 and Invalid is 2. The broker tests pass
    /// (int)HzCertificateState.Invalid, which is 2, as the event's number and expect Invalid to
    /// come back.
    /// </summary>
    public enum HzCertificateState
    {
        Unknown,
        Valid,
        Invalid
    }

    /// <summary>
    /// Disconnected is listed first, so it is the zero value here and in HzUsbDeviceState.
    /// </summary>
    public enum HzStorageDriveState
    {
        Disconnected,
        Connected
    }

    public enum HzUsbDeviceState
    {
        Disconnected,
        Connected
    }
}
