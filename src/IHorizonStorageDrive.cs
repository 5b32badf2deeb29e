/*
 * A session's storage drive: its state, connect and disconnect calls that return a bool, and
 * matching events.
 */
using System;

namespace EvteTo.Horizon.Client.SDK
{
    public interface IHorizonStorageDrive : IDisposable
    {
        HorizonStorageDriveState State { get; }
        HorizonEventT<IHorizonStorageDrive> Connected { get; }
        HorizonEventT<IHorizonStorageDrive> Disconnected { get; }
        bool Connect();
        bool Disconnect();
    }
}
