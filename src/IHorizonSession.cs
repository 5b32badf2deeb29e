/*
 * A launched session's device and drive lists, disconnect, and remote window attachment; callers
 * dispose it.
 */
using System;
using System.Collections.Generic;

namespace EvteTo.Horizon.Client.SDK
{
    public interface IHorizonSession : IDisposable
    {
        IReadOnlyList<IHorizonUsbDevice> UsbDevices { get; }
        IReadOnlyList<IHorizonStorageDrive> StorageDrives { get; }
        void Disconnect();
        IntPtr AttachRemoteWindow(IntPtr parent);
    }
}
