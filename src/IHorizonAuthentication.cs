/*
 * Read-only user name and domain carried by AuthenticationRequired.
 */
namespace EvteTo.Horizon.Client.SDK
{
    public interface IHorizonAuthentication
    {
        string UserName { get; }
        string Domain { get; }
    }
}
