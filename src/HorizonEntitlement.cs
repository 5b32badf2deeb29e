using evteto.horizon.client.@internal;
using NativeTypes;

namespace EvteTo.Horizon.Client.SDK
{
    /// <summary>
    /// The launch item being launched, copied while the event's block is valid.
    /// </summary>
    internal class HorizonEntitlement : IHorizonEntitlement
    {
        private readonly string mName;

        public unsafe HorizonEntitlement(EntitlementBlock* entitlement)
        {
            mName = new ManagedString((*(Entitlement**)entitlement)->Name).UTF8();
        }

        public virtual string Name
        {
            get { return mName; }
        }
    }
}
