/*
 * Read-only holder that exposes its HorizonParameters field through the Parameters property.
 */
using System.Runtime.CompilerServices;
namespace EvteTo.Horizon.Client.SDK
{
    internal class HorizonNetworkQualityState : IHorizonNetworkQualityState
    {
        private HorizonParameters parameters;
        public virtual HorizonParameters Parameters
        {
            get { return parameters; }
        }
    }
}
