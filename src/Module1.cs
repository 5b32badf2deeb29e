using System.Runtime.InteropServices;
using EvteTo.Horizon.Client.SDK;
using evteto.horizon.client.@internal;
using NativeTypes;

/// <summary>
/// Entry points of the native client core (hzclient), and the user32 ones of the window code.
/// Bools cross as one byte.
/// </summary>
internal static unsafe class Module1
{
    private const string Core = "hzclient";

    [DllImport(Core)]
    internal static extern HzStorageDriveState bky(StorageDrive* storageDrive);

    [DllImport(Core)]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static extern bool bkz(StorageDrive* storageDrive);

    [DllImport(Core)]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static extern bool bla(StorageDrive* storageDrive);

    [DllImport(Core)]
    internal static extern HzUsbDeviceState blb(UsbDevice* usbDevice);

    [DllImport(Core)]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static extern bool blc(UsbDevice* usbDevice);

    [DllImport(Core)]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static extern bool bld(UsbDevice* usbDevice);

    [DllImport(Core)]
    internal static extern void azi(mb* block);

    [DllImport(Core)]
    internal static extern void axg(kt* buffer);

    /// <summary>
    /// Returns a new block of the same object, which the caller releases with ReleaseBlock16.
    /// </summary>
    [DllImport(Core)]
    internal static extern void* CopyBlock16(void* block);

    [DllImport(Core)]
    internal static extern void ReleaseBlock16(void* block);

    /// <summary>
    /// Registers a callback with a native object (server, update manager, device or logger);
    /// the returned registration lasts until RemoveEventCallback.
    /// </summary>
    [DllImport(Core)]
    internal static extern void* AddEventCallback(void* nativeObject, void* callback, void* clientData);

    [DllImport(Core)]
    internal static extern void RemoveEventCallback(void* registration);

    [DllImport(Core)]
    internal static extern UpdateManagerBlock* EdsCreateUpdateManager([MarshalAs(UnmanagedType.LPUTF8Str)] string updateUrl);

    [DllImport(Core)]
    internal static extern void EdsCheckForUpdate(CdsUpdateMgr* updateMgr);

    /// <summary>
    /// The result of the last check: null when no new version was found.
    /// </summary>
    [DllImport(Core)]
    internal static extern CdsNewVersion* EdsGetNewVersion(CdsUpdateMgr* updateMgr);

    [DllImport(Core)]
    internal static extern void EdsDownloadUpdatePackage(CdsUpdateMgr* updateMgr);

    [DllImport(Core)]
    internal static extern void EdsInstallUpdatePackage(CdsUpdateMgr* updateMgr);

    [DllImport(Core)]
    internal static extern void EdsAbortUpdateProgress(CdsUpdateMgr* updateMgr);

    [DllImport(Core)]
    internal static extern void* GetLoggerInstance();

    [DllImport(Core)]
    internal static extern void ReleaseLogger(void* logger);

    /// <summary>
    /// The session's device at index, or null past the last one; the block stays the session's.
    /// </summary>
    [DllImport(Core)]
    internal static extern UsbDeviceBlock* GetSessionUsbDevice(Session* session, int index);

    [DllImport(Core)]
    internal static extern StorageDriveBlock* GetSessionStorageDrive(Session* session, int index);

    [DllImport(Core)]
    internal static extern void DisconnectSession(Session* session);

    /// <summary>
    /// Puts the session's remote window into parent and returns the remote window's handle.
    /// </summary>
    [DllImport(Core)]
    internal static extern void* AttachSessionWindow(Session* session, void* parent);

    [DllImport("user32.dll")]
    internal static extern int IsWindow(HWND__* hwnd);

    [DllImport("user32.dll")]
    internal static extern nint SetWindowLongPtrW(HWND__* hwnd, int index, void* newLong);

    [DllImport("user32.dll")]
    internal static extern nint DefWindowProcW(HWND__* hwnd, uint message, void* wParam, void* lParam);
}
