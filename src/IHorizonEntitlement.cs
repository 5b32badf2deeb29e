/*
 * Read-only name of the launch item carried by Launching.
 */
namespace EvteTo.Horizon.Client.SDK
{
    public interface IHorizonEntitlement
    {
        string Name { get; }
    }
}
