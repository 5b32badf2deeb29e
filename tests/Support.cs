/*
 * Gives the tests two ways to drive the client library. Broker pushes offered items and events
 * into the native library, and Servers signs a server in and records every event it raises. SignIn
 * asserts each sign-in step on the way, and Record subscribes to each generic event property it
 * finds by reflection. Every firing becomes one string in a single list, so a test compares the
 * whole list in firing order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using EvteTo.Horizon.Client.SDK;
using Xunit;

// The stand-in's broker and logger are process-wide.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace EvteTo.Horizon.Client.SDK.Tests
{
    /// <summary>
    /// The stand-in's own calls: the tests play the broker's part through them.
    /// </summary>
    internal static class Broker
    {
        /// <summary>
        /// The three strings are marshalled as UTF-8 pointers and passed to the native library
        /// unchanged.
        /// </summary>
        [DllImport("hzclient", EntryPoint = "HzStubBrokerOffer")]
        public static extern void Offer([MarshalAs(UnmanagedType.LPUTF8Str)] string launchItems, [MarshalAs(UnmanagedType.LPUTF8Str)] string usbDevices, [MarshalAs(UnmanagedType.LPUTF8Str)] string drives);

        /// <summary>
        /// Only the three strings are marshalled as UTF-8; the event and the number pass as plain
        /// values.
        /// </summary>
        [DllImport("hzclient", EntryPoint = "HzStubBrokerSend")]
        public static extern void Send([MarshalAs(UnmanagedType.LPUTF8Str)] string address, HzEvent @event, [MarshalAs(UnmanagedType.LPUTF8Str)] string text, [MarshalAs(UnmanagedType.LPUTF8Str)] string text2, int number);
    }

    internal static class Servers
    {
        /// <summary>
        /// Connect runs before ContinueAuthentication, and a false from either fails the test at
        /// that step, so any server returned has passed both.
        /// </summary>
        public static IHorizonServer SignIn(string address)
        {
            IHorizonServer server = HorizonClient.CreateServer(address);
            Assert.True(server.Connect());
            Assert.True(server.ContinueAuthentication());
            return server;
        }

        /// <summary>
        /// Records every event of the server as "Name", "Name:text", "Name(server)" when it carries
        /// the server, or "Name(PayloadType)".
        /// </summary>
        public static List<string> Record(IHorizonServer server)
        {
            List<string> events = new List<string>();
            // Add is private and static, so the lookup needs NonPublic and Static; nameof keeps
            // the lookup tied to the method's name.
            MethodInfo add = typeof(Servers).GetMethod(nameof(Add), BindingFlags.NonPublic | BindingFlags.Static);
            foreach (PropertyInfo property in typeof(IHorizonServer).GetProperties().Where(p => p.PropertyType.IsGenericType))
            {
                // MakeGenericMethod closes Add over the property's type argument, so a
                // HorizonEventT<string> property calls Add<string>; the target is null because Add
                // is static.
                add.MakeGenericMethod(property.PropertyType.GetGenericArguments()[0]).Invoke(null, new[] { property.GetValue(server), property.Name, events, server });
            }
            return events;
        }

        private static void Add<T>(HorizonEventT<T> horizonEvent, string name, List<string> events, IHorizonServer server)
        {
            // A string payload is tested first, so it always gives "Name:text"; the server is
            // matched by reference, and a null payload gives the bare name.
            horizonEvent.Add(value => events.Add(
                value is string text ? name + ":" + text :
                ReferenceEquals(value, server) ? name + "(server)" :
                value != null ? name + "(" + value.GetType().Name + ")" : name));
        }
    }
}
