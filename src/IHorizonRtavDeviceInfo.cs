/*
 * A device's id and name, both settable by any caller.
 */
namespace EvteTo.Horizon.Client.SDK
{
    public interface IHorizonRtavDeviceInfo
    {
        string Id { get; set; }
        string Name { get; set; }
    }
}
