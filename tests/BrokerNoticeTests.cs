/*
 * Tests that events pushed by the broker to a signed-in server reach the matching managed event,
 * with the payload converted. Payloads cover UTF-8 text, numbers, split lists, and certificate or
 * install details. Each test signs in one server at Address, adds a handler, sends one event
 * through Broker.Send and checks what arrived. Dispose releases the server after every test.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EvteTo.Horizon.Client.SDK;
using Xunit;

namespace EvteTo.Horizon.Client.SDK.Tests
{
    public class BrokerNoticeTests : IDisposable
    {
        private const string Address = "notices@broker.test";
        private readonly IHorizonServer mServer = Servers.SignIn(Address);

        public void Dispose()
        {
            mServer.Dispose();
        }

        /// <summary>
        /// The broker sends the event; the handler reads the payload after the callback, when the
        /// stand-in has wiped the native data.
        /// </summary>
        private T Receive<T>(Func<IHorizonServer, HorizonEventT<T>> horizonEvent, HzEvent @event, string text, string text2 = null, int number = 0)
        {
            // The handler is a list's Add, and Assert.Single then fails on zero deliveries or on
            // more than one. The arguments text2 and number fill whichever extra payload fields
            // the event uses.
            List<T> received = new List<T>();
            horizonEvent(mServer).Add(received.Add);
            Broker.Send(Address, @event, text, text2, number);
            return Assert.Single(received);
        }

        [Fact]
        public void EachNoticeReachesItsOwnEventWithItsText()
        {
            // Text events must be recorded as "Name:text" in the order sent; the plain events are
            // recorded by name only, so their text is dropped. The ü checks that non-ASCII UTF-8
            // survives the trip.
            string[] textEvents = { "ConnectionFailed", "AuthenticationFailed", "Loaded", "IconReady", "LaunchFailed", "PrelaunchFailed", "BrokerSessionTimeout", "LogoutRequired", "BrokerErrorConfiguration", "BrokerErrorKillSession", "BrokerErrorNotAuthenticated", "BrokerErrorNotEntitled", "ServerErrorNotInCompliance", "ErrorWarning", "ErrorGeneral", "TunnelGeneralError", "TunnelDisconnected", "TunnelNetworkInterrupted", "TunnelSocketError", "TunnelReconnectDisallowed" };
            string[] plainEvents = { "Handoff", "IdleTimeout", "SmartCardRemoved", "FileInstallInfoAllReady", "FileInstallAllDone" };
            List<string> events = Servers.Record(mServer);

            foreach (string name in textEvents.Concat(plainEvents))
            {
                Broker.Send(Address, Enum.Parse<HzEvent>(name), "text of " + name + " ü", null, 0);
            }

            // Example: ConnectionFailed is recorded as "ConnectionFailed:text of ConnectionFailed
            // ü", while Handoff is recorded as just "Handoff".
            Assert.Equal(textEvents.Select(name => name + ":text of " + name + " ü").Concat(plainEvents), events);
        }

        [Fact]
        public void ANullTextArrivesAsNull()
        {
            // A null text arrives as null, not as an empty string.
            Assert.Null(Receive(server => server.ErrorGeneral, HzEvent.ErrorGeneral, null));
        }

        [Fact]
        public void TrueSSOUnlock()
        {
            HorizonSessionTrueSSOUnlock unlock = Receive(server => server.SessionTrueSSOUnlock, HzEvent.SessionTrueSSOUnlock, "session-7", "notices");
            Assert.Equal("session-7", unlock.SessionId);
            Assert.Equal("notices", unlock.UserName);
        }

        [Fact]
        public void BrokerSessionTimeoutWarning()
        {
            HorizonBrokerSessionTimeoutWarning warning = Receive(server => server.BrokerSessionTimeoutWarning, HzEvent.BrokerSessionTimeoutWarning, "session ends soon", null, 120);
            Assert.Equal("session ends soon", warning.Message);
            Assert.Equal(120, warning.SecondsLeft);
        }

        [Fact]
        public void ShortcutsGatherByKeyAndConfigureTheServer()
        {
            Assert.False(mServer.IsShortcutsConfigured());
            // The pairs are separated by semicolons and Ctrl+C appears twice, so both of its
            // targets gather under one key in send order. Count is therefore 2 keys, not 3 pairs.
            HorizonShortcuts shortcuts = Receive(server => server.ShortcutsInstalled, HzEvent.ShortcutsInstalled, "Ctrl+C=Cmd+C;Ctrl+V=Cmd+V;Ctrl+C=Ctrl+Insert");
            Assert.Equal(new[] { "Cmd+C", "Ctrl+Insert" }, shortcuts["Ctrl+C"]);
            Assert.Equal(new[] { "Cmd+V" }, shortcuts["Ctrl+V"]);
            Assert.Equal(2, shortcuts.Count);
            Assert.True(mServer.IsShortcutsConfigured());

            // An uninstall delivers null and turns the configured flag back off.
            Assert.Null(Receive(server => server.ShortcutsUninstalled, HzEvent.ShortcutsUninstalled, null));
            Assert.False(mServer.IsShortcutsConfigured());
        }

        [Fact]
        public void AppAssociations()
        {
            // The second text is a comma list that is split into the extension array ".txt",
            // ".log".
            HorizonAppExtensions registered = Receive(server => server.AppAssociationRegistered, HzEvent.AppAssociationRegistered, "notepad", ".txt,.log");
            Assert.Equal("notepad", registered.AppId);
            Assert.Equal(new[] { ".txt", ".log" }, registered.Extensions);
            HorizonAppExtensions unregistered = Receive(server => server.AppAssociationUnregistered, HzEvent.AppAssociationUnregistered, "paint", ".bmp");
            Assert.Equal(new[] { ".bmp" }, unregistered.Extensions);
        }

        [Fact]
        public void LaunchSwitchProtocol()
        {
            HorizonSwitchProtocolInfo info = Receive(server => server.LaunchSwitchProtocol, HzEvent.LaunchSwitchProtocol, "Desktop", "RDP");
            Assert.Equal("Desktop", info.LaunchItemId);
            Assert.Equal("RDP", info.Protocol);
        }

        [Fact]
        public void LaunchRetry()
        {
            HorizonLaunchRetryInfo info = Receive(server => server.LaunchRetry, HzEvent.LaunchRetry, "Desktop", null, 30);
            Assert.Equal("Desktop", info.LaunchItemId);
            Assert.Equal(30, info.RetryAfterSeconds);
        }

        [Fact]
        public void PartnerAppLaunchRequest()
        {
            HorizonLaunchRequest request = Receive(server => server.PartnerAppLaunchRequest, HzEvent.PartnerAppLaunchRequest, "Notepad", "--open notes.txt");
            Assert.Equal("Notepad", request.LaunchItemId);
            Assert.Equal("--open notes.txt", request.Arguments);
        }

        [Fact]
        public void CertificateErrorAndTheStateItLeaves()
        {
            // The number carries the state as an int, here 2 for Invalid. The server keeps that
            // state after the event.
            IHorizonCertificateError error = Receive(server => server.CertificateError, HzEvent.CertificateError, "broker.test", "certificate expired", (int)HzCertificateState.Invalid);
            Assert.Equal("broker.test", error.Host);
            Assert.Equal(HorizonCertificateState.Invalid, error.State);
            Assert.Equal("certificate expired", error.Reason);
            Assert.Equal(HorizonCertificateState.Invalid, mServer.GetCertificateState());
        }

        [Fact]
        public void FileInstallDone()
        {
            // A number of 1 reads as UpToDate being true, and the second text becomes
            // InstalledVersion.
            IHorizonInstallationInfo installed = Receive(server => server.FileInstallDone, HzEvent.FileInstallDone, "package-1", "2.1", 1);
            Assert.Equal("package-1", installed.Id);
            Assert.Equal("2.1", installed.InstalledVersion);
            Assert.True(installed.UpToDate);
        }
    }
}
