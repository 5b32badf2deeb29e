/*
 * Tests the server lifecycle against the broker. It covers connecting and signing in, launching
 * the item named in the address path into a session, SSO lock and unlock, auth status, certificate
 * state, disconnect and logout, and that disposal stops handlers. Addresses take the form
 * user@host, with an optional /item and ?flags. Broker.Offer sets what the broker offers before a
 * server is created. Servers.Record collects event names, with payload text after a colon or a
 * label in parentheses.
 */
using System.Collections.Generic;
using System.Net;
using EvteTo.Horizon.Client.SDK;
using Xunit;

namespace EvteTo.Horizon.Client.SDK.Tests
{
    public class ServerTests
    {
        [Fact]
        public void ConnectsAndSignsIn()
        {
            using IHorizonServer server = HorizonClient.CreateServer("user1@broker.test");
            List<string> events = Servers.Record(server);
            IHorizonAuthentication authentication = null;
            server.AuthenticationRequired.Add(value => authentication = value);

            Assert.True(server.Connect());
            // Connect stops at AuthenticationRequired, so the server is not signed in until
            // ContinueAuthentication runs.
            Assert.False(server.IsLoggedIn);
            Assert.Null(server.SignedInUser);
            Assert.True(server.ContinueAuthentication());

            Assert.Equal(new[] { "Connecting", "Connected", "AuthenticationRequired(HorizonAuthentication)", "Authenticating", "LoggedIn" }, events);
            // The authentication payload splits the address at '@' into user name and domain.
            Assert.Equal("user1", authentication.UserName);
            Assert.Equal("broker.test", authentication.Domain);
            Assert.True(server.IsLoggedIn);
            Assert.Equal("user1@broker.test", server.SignedInUser);
            Assert.Equal("user1", server.SignedInUserName);
            // NetworkCredential reads the token back as a string so that its prefix can be
            // checked.
            Assert.StartsWith("user1@broker.test#", new NetworkCredential("", server.RefreshToken).Password);
            Assert.True(server.IsReauthAvailable);
            Assert.False(server.HasPendingLaunch);
        }

        [Fact]
        public void OneByteBoolsAndUtf8TextCrossTheBoundary()
        {
            using IHorizonServer named = Servers.SignIn("jörg@bröker.test?saml,titan");
            // The ?saml,titan flags turn on exactly those two modes. The non-ASCII names check
            // that UTF-8 text crosses the boundary in both directions.
            Assert.Equal("jörg", named.SignedInUserName);
            Assert.Equal("jörg@bröker.test", named.SignedInUser);
            Assert.True(named.IsSamlAuthenticated);
            Assert.True(named.IsTitanMode);
            Assert.False(named.IsWs1Mode);
            Assert.False(named.IsAnonymousAuthenticated);

            using IHorizonServer anonymous = Servers.SignIn("@broker.test");
            // An empty user name before '@' signs in anonymously.
            Assert.True(anonymous.IsAnonymousAuthenticated);
            Assert.False(anonymous.IsSamlAuthenticated);
        }

        [Fact]
        public void AnAddressWithNoHostFailsToConnect()
        {
            using IHorizonServer server = HorizonClient.CreateServer("user1@/Desktop");
            List<string> events = Servers.Record(server);

            // With nothing between '@' and '/', Connect returns false and gives the reason as the
            // ConnectionFailed text.
            Assert.False(server.Connect());

            Assert.Equal(new[] { "Connecting", "ConnectionFailed:no broker host in address 'user1@/Desktop'" }, events);
        }

        [Fact]
        public void CancelledAuthenticationLeavesTheServerSignedOut()
        {
            using IHorizonServer server = HorizonClient.CreateServer("user1@broker.test");
            server.Connect();
            List<string> events = Servers.Record(server);

            server.AuthenticationCanceled();

            Assert.False(server.IsLoggedIn);
            // The cancel itself raises no event; the single AuthenticationFailed entry comes from
            // this ContinueAuthentication.
            Assert.False(server.ContinueAuthentication());
            Assert.Equal(new[] { "AuthenticationFailed:no authentication is in progress" }, events);
            Assert.False(server.IsLoggedIn);
        }

        [Fact]
        public void LoadsLaunchItemsAndTheirIconsOnceSignedIn()
        {
            Broker.Offer("Desktop,Notepad", "", "");
            using IHorizonServer server = HorizonClient.CreateServer("user1@broker.test");
            List<string> events = Servers.Record(server);
            // Before sign-in, a refresh is refused with BrokerErrorNotAuthenticated and nothing is
            // loaded.
            server.RefreshLaunchItemList();
            Assert.Equal(new[] { "BrokerErrorNotAuthenticated:not signed in" }, events);
            server.Connect();
            server.ContinueAuthentication();
            events.Clear();

            server.RefreshLaunchItemList();
            server.DownloadAllIcons();

            // There is one IconReady per item, in offer order, followed by a single AllIconsReady.
            Assert.Equal(new[] { "Loaded:Desktop,Notepad", "IconReady:Desktop", "IconReady:Notepad", "AllIconsReady" }, events);
        }

        [Fact]
        public void LaunchesThePendingItemIntoASessionUntilItEnds()
        {
            Broker.Offer("Notepad,Desktop", "", "");
            using IHorizonServer server = HorizonClient.CreateServer("user1@broker.test/Desktop");
            // The /Desktop path makes Desktop pending before any connection is made.
            Assert.True(server.HasPendingLaunch);
            server.Connect();
            List<string> events = Servers.Record(server);
            IHorizonEntitlement entitlement = null;
            IHorizonSession session = null;
            server.Launching.Add(value => entitlement = value);
            server.SessionCreated.Add(value => session = value);

            server.ContinueAuthentication();

            // Sign-in launches the pending item straight away. Desktop is picked by name even
            // though Notepad is offered first.
            Assert.Equal(new[] { "Authenticating", "LoggedIn", "Launching(HorizonEntitlement)", "SessionCreated(HorizonSession)", "SessionConnected", "LaunchDone" }, events);
            Assert.Equal("Desktop", entitlement.Name);
            Assert.False(server.HasPendingLaunch);
            Assert.False(server.IsLaunchingFailed);
            events.Clear();
            session.Disconnect();
            // The second Disconnect adds nothing, so SessionEnded is raised once.
            session.Disconnect();
            Assert.Equal(new[] { "SessionEnded(HorizonSession)" }, events);
            session.Dispose();
        }

        [Fact]
        public void AFailedLaunchStaysPendingAndSucceedsOnRetry()
        {
            Broker.Offer("Notepad", "", "");
            using IHorizonServer server = HorizonClient.CreateServer("user1@broker.test/Desktop");
            List<string> events = Servers.Record(server);
            server.Connect();
            server.ContinueAuthentication();
            // Desktop is not offered, so the launch fails but stays pending. RetryLaunch after a
            // new offer completes it and clears both flags.
            Assert.Contains("LaunchFailed:'Desktop' is not offered to 'user1'", events);
            Assert.True(server.IsLaunchingFailed);
            Assert.True(server.HasPendingLaunch);
            events.Clear();

            Broker.Offer("Notepad,Desktop", "", "");
            server.RetryLaunch();

            Assert.Equal("LaunchDone", events[^1]);
            Assert.False(server.IsLaunchingFailed);
            Assert.False(server.HasPendingLaunch);
        }

        [Fact]
        public void ACancelledLaunchIsNoLongerPending()
        {
            Broker.Offer("", "", "");
            using IHorizonServer server = Servers.SignIn("user1@broker.test/Desktop");
            List<string> events = Servers.Record(server);

            // Cancelling drops the pending launch, so the later RetryLaunch raises no event even
            // though Desktop is now offered.
            server.CancelLaunchItemConnect();
            Broker.Offer("Desktop", "", "");
            server.RetryLaunch();

            Assert.False(server.HasPendingLaunch);
            Assert.False(server.IsLaunchingFailed);
            Assert.Empty(events);
        }

        [Fact]
        public void LocksAndUnlocksSSOUnlessTheUnlockIsCancelled()
        {
            using IHorizonServer server = Servers.SignIn("user1@broker.test");
            List<string> events = Servers.Record(server);
            // UnlockSSO returns false while nothing is locked.
            Assert.False(server.UnlockSSO());

            server.LockSSO();
            // A handler that cancels during Unlocking makes UnlockSSO return false with no
            // Unlocked event. The second server has no such handler, so its unlock completes.
            server.Unlocking.Add(value => server.CancelUnlockSSO());
            Assert.False(server.UnlockSSO());
            Assert.Equal(new[] { "Locked", "Unlocking" }, events);

            using IHorizonServer other = Servers.SignIn("user2@broker.test");
            List<string> otherEvents = Servers.Record(other);
            other.LockSSO();
            Assert.True(other.UnlockSSO());
            Assert.Equal(new[] { "Locked", "Unlocking", "Unlocked" }, otherEvents);
        }

        [Fact]
        public void ReportsAuthStatusWithTheServerAndHoldsTheCertificateState()
        {
            using IHorizonServer server = HorizonClient.CreateServer("user1@broker.test");
            // The state reads Unknown before Connect and Valid after it.
            Assert.Equal(HorizonCertificateState.Unknown, server.GetCertificateState());
            server.Connect();
            Assert.Equal(HorizonCertificateState.Valid, server.GetCertificateState());
            IHorizonServer reported = null;
            server.GetAuthStatusDone.Add(value => reported = value);

            server.RequestGetAuthStatus();

            // The event hands back the same server object the test holds.
            Assert.Same(server, reported);
        }

        [Fact]
        public void OnlyGetAuthStatusDoneAndIdleTimeoutWarningCarryTheServer()
        {
            using IHorizonServer server = HorizonClient.CreateServer("user1@broker.test");
            List<string> events = Servers.Record(server);
            server.Connect();
            server.ContinueAuthentication();
            server.RequestGetAuthStatus();
            Broker.Send("user1@broker.test", HzEvent.IdleTimeoutWarning, null, null, 0);
            Broker.Send("user1@broker.test", HzEvent.IdleTimeout, null, null, 0);

            // Only GetAuthStatusDone and IdleTimeoutWarning are recorded with "(server)";
            // IdleTimeout carries no payload.
            Assert.Equal(new[] { "Connecting", "Connected", "AuthenticationRequired(HorizonAuthentication)", "Authenticating", "LoggedIn", "GetAuthStatusDone(server)", "IdleTimeoutWarning(server)", "IdleTimeout" }, events);
        }

        [Fact]
        public void LogsOutOnlyOnAFullDisconnect()
        {
            using IHorizonServer server = Servers.SignIn("user1@broker.test");
            List<string> events = Servers.Record(server);
            // A plain Disconnect drops the sign-in without any event and keeps reauthentication
            // available. Asking for a logout after that returns false.
            Assert.True(server.Disconnect());
            Assert.Empty(events);
            Assert.False(server.IsLoggedIn);
            Assert.True(server.IsReauthAvailable);
            Assert.False(server.Disconnect(true));

            using IHorizonServer other = Servers.SignIn("user2@broker.test");
            List<string> otherEvents = Servers.Record(other);
            // Disconnect(true) raises LoggingOut and then LoggedOut, and leaves no
            // reauthentication available.
            Assert.True(other.Disconnect(true));
            Assert.Equal(new[] { "LoggingOut", "LoggedOut" }, otherEvents);
            Assert.False(other.IsLoggedIn);
            Assert.False(other.IsReauthAvailable);
        }

        [Fact]
        public void NoHandlerRunsAfterDispose()
        {
            IHorizonServer server = Servers.SignIn("disposed@broker.test");
            List<string> events = Servers.Record(server);

            server.Dispose();
            // After Dispose, a broker event for this address reaches no handler.
            Broker.Send("disposed@broker.test", HzEvent.ErrorGeneral, "late", null, 0);

            Assert.Empty(events);
        }
    }
}
