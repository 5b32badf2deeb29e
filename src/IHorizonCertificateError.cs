/*
 * Read-only certificate problem: host, state, and reason text.
 */
namespace EvteTo.Horizon.Client.SDK
{
    public interface IHorizonCertificateError
    {
        string Host { get; }
        HorizonCertificateState State { get; }
        string Reason { get; }
    }
}
