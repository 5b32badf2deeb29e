using System.Runtime.InteropServices;

namespace EvteTo.Horizon.Client.SDK
{
    /// <summary>
    /// The library's entry point.
    /// </summary>
    public static class HorizonClient
    {
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public unsafe delegate int EventCallbackDelegate(void* client, HzEvent @event, void* arg, ulong argSize, void* clientData);

        /// <summary>
        /// Creates a server for a broker address; the caller disposes it.
        /// </summary>
        public static IHorizonServer CreateServer(string address)
        {
            return new HorizonServer(address);
        }
    }
}
