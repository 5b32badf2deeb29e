/*
 * Read-only installation status: id, installed version, whether up to date.
 */
namespace EvteTo.Horizon.Client.SDK
{
    public interface IHorizonInstallationInfo
    {
        bool UpToDate { get; }
        string Id { get; }
        string InstalledVersion { get; }
    }
}
