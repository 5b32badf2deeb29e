using System.Runtime.InteropServices;

namespace evteto.horizon.client.@internal
{
    /// <summary>
    /// Native objects that the 16-byte blocks point at; managed code only passes them back.
    /// </summary>
    public struct Server
    {
    }

    public struct Session
    {
    }

    public struct RunningApplication
    {
    }

    public struct StorageDrive
    {
    }

    public struct UsbDevice
    {
    }

    /// <summary>
    /// The launch item that a Launching event's block points at.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public unsafe struct Entitlement
    {
        public sbyte* Name;
    }
}

namespace EvteTo.Horizon.Client.SDK
{
    public struct CdsUpdateMgr
    {
    }

    public struct HWND__
    {
    }

    /// <summary>
    /// The update service's answer to a check, as UTF-8 text.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public unsafe struct CdsNewVersion
    {
        public sbyte* ProductName;
        public sbyte* MarketVersion;
        public sbyte* BuildVersion;
        public sbyte* BuildNumber;
        public sbyte* WhatIsNew;
        public sbyte* LearnMoreLink;
    }

    // Event payloads: valid only while the event callback runs, text as UTF-8.
    [StructLayout(LayoutKind.Sequential)]
    public unsafe struct AuthenticationInfo
    {
        public sbyte* UserName;
        public sbyte* Domain;
    }

    [StructLayout(LayoutKind.Sequential)]
    public unsafe struct HzSessionTrueSSOUnlock
    {
        public sbyte* SessionId;
        public sbyte* UserName;
    }

    [StructLayout(LayoutKind.Sequential)]
    public unsafe struct HzSwitchProtocolInfo
    {
        public sbyte* LaunchItemId;
        public sbyte* Protocol;
    }

    [StructLayout(LayoutKind.Sequential)]
    public unsafe struct HzLaunchRequest
    {
        public sbyte* LaunchItemId;
        public sbyte* Arguments;
    }

    [StructLayout(LayoutKind.Sequential)]
    public unsafe struct HzBrokerSessionTimeoutWarning
    {
        public sbyte* Message;
        public int SecondsLeft;
    }

    [StructLayout(LayoutKind.Sequential)]
    public unsafe struct HzLaunchRetryInfo
    {
        public sbyte* LaunchItemId;
        public int RetryAfterSeconds;
    }

    [StructLayout(LayoutKind.Sequential)]
    public unsafe struct CdkCertificateError
    {
        public sbyte* Host;
        public HzCertificateState State;
        public sbyte* Reason;
    }

    [StructLayout(LayoutKind.Sequential)]
    public unsafe struct _CdkInstallationInfo
    {
        public sbyte* Id;
        public int UpToDate;
        public sbyte* InstalledVersion;
    }

    /// <summary>
    /// Parallel arrays: WindowsKeys[i] translates to Shortcuts[i]; a key may repeat.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public unsafe struct NativeShortcuts
    {
        public sbyte** WindowsKeys;
        public sbyte** Shortcuts;
        public int Count;
    }

    [StructLayout(LayoutKind.Sequential)]
    public unsafe struct NativeAppExtensions
    {
        public sbyte* AppId;
        public sbyte** Extensions;
        public int Count;
    }
}
