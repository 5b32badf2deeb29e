/*
 * Exposes a network quality state's parameters object, whose class is empty.
 */
namespace EvteTo.Horizon.Client.SDK
{
    public interface IHorizonNetworkQualityState
    {
        HorizonParameters Parameters { get; }
    }
}
