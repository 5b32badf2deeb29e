/*
 * Tests that native log lines reach the delegate set on the current HorizonLogger as source, level
 * and message. It also checks that lines stop after Exit and are dropped once the delegate is set
 * back to null.
 */
using System.Collections.Generic;
using EvteTo.Horizon.Client.SDK;
using Xunit;

namespace EvteTo.Horizon.Client.SDK.Tests
{
    public class LoggerTests
    {
        [Fact]
        public void NativeLinesReachTheDelegateUntilExit()
        {
            HorizonLogger logger = HorizonLogger.Current();
            List<string> lines = new List<string>();
            logger.SetLogger((source, level, message) => lines.Add(source + "|" + level + "|" + message));

            using (IHorizonServer server = HorizonClient.CreateServer("jörg@/Desktop"))
            {
                server.Connect();
                // Creating the server and connecting each log an Info line, and the empty host
                // after '@' logs an Error. The ö checks UTF-8 text.
                Assert.Equal(new[]
                {
                    "server|Info|CreateServer jörg@/Desktop",
                    "server|Info|Connect jörg@/Desktop",
                    "server|Error|no broker host in address 'jörg@/Desktop'",
                }, lines);

                logger.Exit();
                lines.Clear();
                // This Connect would log again, but after Exit nothing reaches the list.
                server.Connect();
            }

            Assert.Empty(lines);
            logger.Dispose();
        }

        [Fact]
        public void WithNoDelegateLinesAreDropped()
        {
            HorizonLogger logger = HorizonLogger.Current();
            List<string> lines = new List<string>();
            logger.SetLogger((source, level, message) => lines.Add(message));
            logger.SetLogger(null);

            HorizonClient.CreateServer("user1@broker.test").Dispose();

            Assert.Empty(lines);
            logger.Exit();
            logger.Dispose();
        }
    }
}
