/*
 * Read-only status of one installation file: id, name, versions offered and installed, and install
 * flag.
 */
namespace EvteTo.Horizon.Client.SDK
{
    public interface IHorizonInstallationFileInfo
    {
        bool UpToDate { get; }
        HorizonInstallFileFlag CodeInstallFlag { get; }
        string Id { get; }
        string Version { get; }
        string InstalledVersion { get; }
        string Name { get; }
    }
}
