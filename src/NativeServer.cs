/*
 * Wraps one native server block created from an address. It hands out the server pointer stored in
 * the first pointer-sized slot of the block, and releases the block on Dispose.
 */
using System;
using evteto.horizon.client.@internal;
using NativeTypes;

namespace EvteTo.Horizon.Client.SDK
{
    /// <summary>
    /// Owns the block of one native server; disposing releases it.
    /// </summary>
    internal sealed class NativeServer : IDisposable
    {
        private unsafe ServerBlock* mPtr;

        public unsafe NativeServer(string address)
        {
            mPtr = NativeApi.CreateServer(address);
            GC.KeepAlive(this);
        }

        public unsafe Server* op_MemberSelection()
        {
            Server* server = *(Server**)mPtr;
            GC.KeepAlive(this);
            return server;
        }

        public unsafe void Dispose()
        {
            ServerBlock* block = mPtr;
            // The field is cleared before the release, so a second Dispose sees null and does
            // nothing.
            mPtr = null;
            if (block != null)
            {
                Module1.ReleaseBlock16(block);
            }
            GC.KeepAlive(this);
        }
    }
}
