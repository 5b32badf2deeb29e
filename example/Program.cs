/*
 * Drives one client run from the application's side. It sends native log output to the console and
 * tells the native broker which launch items, USB devices and drives to offer. It then creates a
 * server, hooks a console printer to many of its events, and walks it through connect,
 * authentication, item list, icons, device and drive round trips, SSO lock and unlock, session
 * teardown and logout. The session reaches this code only through the SessionCreated handler,
 * which stores it in a local that later steps test for null. A second argument adds an updater
 * pass. A failed connect returns 1; otherwise the run returns 0.
 */
using System;
using System.Runtime.InteropServices;
using EvteTo.Horizon.Client.SDK;

// Plays an application's part against the native stand-in in stubs/native. Arguments: a broker
// address "user@host/ItemToLaunch", and optionally the path of an update manifest.
string address = args.Length > 0 ? args[0] : "user1@broker.test/Desktop";

HorizonLogger.Current().SetLogger((source, level, message) => Console.WriteLine($"    native {level} {source}: {message}"));
// The broker's part: what it offers to this run.
HzStubBrokerOffer("Desktop,Notepad", "YubiKey", "C:");

using IHorizonServer server = HorizonClient.CreateServer(address);
IHorizonSession session = null;
// Prints the name alone when the value is null, and name plus value otherwise. A bool value is
// never null, so Print<bool>("DownloadResult") given false prints "DownloadResult: False".
Action<T> Print<T>(string name) => value => Console.WriteLine(value == null ? name : $"{name}: {value}");
server.Connecting.Add(Print<IHorizonServer>("Connecting"));
server.Connected.Add(Print<IHorizonServer>("Connected"));
server.ConnectionFailed.Add(Print<string>("ConnectionFailed"));
server.AuthenticationRequired.Add(value => Console.WriteLine($"AuthenticationRequired: {value.UserName} at {value.Domain}"));
server.Authenticating.Add(Print<IHorizonServer>("Authenticating"));
server.LoggedIn.Add(value => Console.WriteLine($"LoggedIn: {server.SignedInUser}"));
server.Loaded.Add(Print<string>("Loaded"));
server.IconReady.Add(Print<string>("IconReady"));
server.AllIconsReady.Add(Print<IHorizonServer>("AllIconsReady"));
server.Launching.Add(value => Console.WriteLine($"Launching: {value.Name}"));
server.LaunchFailed.Add(Print<string>("LaunchFailed"));
// Keeps the session for the device, drive and teardown steps below. If this event never fires,
// session stays null and those steps are skipped.
server.SessionCreated.Add(value => { session = value; Console.WriteLine("SessionCreated"); });
server.SessionConnected.Add(Print<IHorizonServer>("SessionConnected"));
server.LaunchDone.Add(Print<IHorizonServer>("LaunchDone"));
server.Locked.Add(Print<IHorizonServer>("Locked"));
server.Unlocking.Add(Print<IHorizonServer>("Unlocking"));
server.Unlocked.Add(Print<IHorizonServer>("Unlocked"));
server.SessionEnded.Add(value => Console.WriteLine("SessionEnded"));
server.LoggingOut.Add(Print<IHorizonServer>("LoggingOut"));
server.LoggedOut.Add(Print<IHorizonServer>("LoggedOut"));

// A failed connect ends the run with exit code 1, before the updater and the logger shutdown are
// reached.
if (!server.Connect())
{
    return 1;
}
server.ContinueAuthentication();
server.RefreshLaunchItemList();
server.DownloadAllIcons();
if (session != null)
{
    // Handlers are added before Connect and Disconnect, so any event those calls raise is printed
    // with the state it reports.
    foreach (IHorizonUsbDevice device in session.UsbDevices)
    {
        device.Connected.Add(value => Console.WriteLine($"USB device Connected, state {value.State}"));
        device.Disconnected.Add(value => Console.WriteLine($"USB device Disconnected, state {value.State}"));
        device.Connect();
        device.Disconnect();
    }
    foreach (IHorizonStorageDrive drive in session.StorageDrives)
    {
        drive.Connected.Add(value => Console.WriteLine($"Drive Connected, state {value.State}"));
        drive.Disconnected.Add(value => Console.WriteLine($"Drive Disconnected, state {value.State}"));
        drive.Connect();
        drive.Disconnect();
    }
}
server.LockSSO();
server.UnlockSSO();
if (session != null)
{
    // Disconnect comes before Dispose because Dispose releases the block that Disconnect reads the
    // native session through.
    session.Disconnect();
    session.Dispose();
}
// True asks for a full logout, not only a disconnect.
server.Disconnect(true);

if (args.Length > 1)
{
    HorizonClientUpdater updater = HorizonClientUpdater.Current();
    updater.NewVersionDetected.Add(value => Console.WriteLine($"NewVersionDetected: {value.ProductName} {value.MarketVersion} ({value.BuildNumber})"));
    updater.NewVersionNotFound.Add(Print<bool>("NewVersionNotFound"));
    updater.UpdateProgress.Add(value => Console.WriteLine($"UpdateProgress: {value.Action} {value.Progress}%"));
    updater.DownloadResult.Add(Print<bool>("DownloadResult"));
    // The second argument becomes the update URL before the check and the download run.
    updater.UpdateUrl = args[1];
    updater.CheckForUpdate();
    updater.Download();
    updater.Exit();
}
HorizonLogger.Current().Exit();
return 0;

// Binds to the same native library name as the SDK's own imports, so the offer is made to the
// module the server uses.
[DllImport("hzclient")]
static extern void HzStubBrokerOffer([MarshalAs(UnmanagedType.LPUTF8Str)] string launchItems, [MarshalAs(UnmanagedType.LPUTF8Str)] string usbDevices, [MarshalAs(UnmanagedType.LPUTF8Str)] string drives);
