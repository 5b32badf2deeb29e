/*
 * Tests connecting and disconnecting USB devices and a storage drive on a session. The broker
 * offers Desktop with two USB devices and one drive, C:. The constructor signs in to an address
 * ending in /Desktop, so the launch creates the session, which the SessionCreated handler
 * captures. Each test then toggles one device and checks the return values, the state and the
 * order of events.
 */
using System;
using System.Collections.Generic;
using EvteTo.Horizon.Client.SDK;
using Xunit;

namespace EvteTo.Horizon.Client.SDK.Tests
{
    public class DeviceTests : IDisposable
    {
        private readonly IHorizonServer mServer;
        private IHorizonSession mSession;
        private readonly List<string> mEvents = new List<string>();

        public DeviceTests()
        {
            Broker.Offer("Desktop", "YubiKey,Camera", "C:");
            mServer = HorizonClient.CreateServer("devices@broker.test/Desktop");
            mServer.SessionCreated.Add(session => mSession = session);
            mServer.Connect();
            mServer.ContinueAuthentication();
        }

        public void Dispose()
        {
            mSession.Dispose();
            mServer.Dispose();
        }

        [Fact]
        public void ConnectsAndDisconnectsAUsbDevice()
        {
            Assert.Equal(2, mSession.UsbDevices.Count);
            IHorizonUsbDevice device = mSession.UsbDevices[1];
            // ReferenceEquals checks that the handler receives the same device object the test
            // holds.
            device.Connected.Add(value => mEvents.Add("Connected " + value.State + " " + ReferenceEquals(value, device)));
            device.Disconnected.Add(value => mEvents.Add("Disconnected " + value.State));
            Assert.Equal(HorizonUsbDeviceState.Disconnected, device.State);

            // A repeated Connect or Disconnect returns false and, as the event list below shows,
            // raises no second event.
            Assert.True(device.Connect());
            Assert.False(device.Connect());
            Assert.Equal(HorizonUsbDeviceState.Connected, device.State);
            Assert.True(device.Disconnect());
            Assert.False(device.Disconnect());

            Assert.Equal(new[] { "Connected Connected True", "Disconnected Disconnected" }, mEvents);
            // Only device [1] was toggled, so device [0] is still Disconnected.
            Assert.Equal(HorizonUsbDeviceState.Disconnected, mSession.UsbDevices[0].State);
        }

        [Fact]
        public void ConnectsAndDisconnectsADrive()
        {
            IHorizonStorageDrive drive = Assert.Single(mSession.StorageDrives);
            drive.Connected.Add(value => mEvents.Add("Connected " + value.State + " " + ReferenceEquals(value, drive)));
            drive.Disconnected.Add(value => mEvents.Add("Disconnected " + value.State));
            Assert.Equal(HorizonStorageDriveState.Disconnected, drive.State);

            Assert.True(drive.Connect());
            Assert.False(drive.Connect());
            Assert.Equal(HorizonStorageDriveState.Connected, drive.State);
            Assert.True(drive.Disconnect());

            Assert.Equal(new[] { "Connected Connected True", "Disconnected Disconnected" }, mEvents);
        }
    }
}
