/*
 * A session's USB device: state, connect and disconnect returning bool, matching events.
 */
using System;

namespace EvteTo.Horizon.Client.SDK
{
    public interface IHorizonUsbDevice : IDisposable
    {
        HorizonUsbDeviceState State { get; }
        HorizonEventT<IHorizonUsbDevice> Connected { get; }
        HorizonEventT<IHorizonUsbDevice> Disconnected { get; }
        bool Connect();
        bool Disconnect();
    }
}
