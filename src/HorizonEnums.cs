namespace EvteTo.Horizon.Client.SDK
{
    /// <summary>
    /// The managed twins of the native enums keep the same numeric values, because the wrappers
    /// cast one to the other.
    /// </summary>
    public enum HorizonLogLevel
    {
        Trace,
        Debug,
        Info,
        Warning,
        Error
    }

    public enum HorizonCertificateState
    {
        Unknown,
        Valid,
        Invalid
    }

    public enum HorizonStorageDriveState
    {
        Disconnected,
        Connected
    }

    public enum HorizonUsbDeviceState
    {
        Disconnected,
        Connected
    }

    public enum HorizonAutoUpdateAction
    {
        Idle,
        Downloading,
        Verifying,
        Extracting,
        Installing
    }

    public enum HorizonInstallFileFlag
    {
        None,
        Install,
        Uninstall
    }
}
