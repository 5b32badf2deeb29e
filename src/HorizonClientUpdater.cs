/*
 * Drives a native update manager: one shared HorizonClientUpdater creates the manager for
 * UpdateUrl, registers a managed callback with it, and turns the native events into managed events
 * that carry version details, progress or success flags. UpdateManagerHandle owns the native block
 * and releases it when it is replaced or disposed. UpdaterCallbackHandle keeps the callback
 * delegate and its registration token. CheckForUpdate creates the manager, so it must run before
 * Download, Install or Abort can do anything; they skip the native call while the handle reports
 * null, and Exit releases the manager again.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
namespace EvteTo.Horizon.Client.SDK
{
    /// <summary>
    /// Data holder for one available update, filled by OnUpdateChecked from the native version
    /// record; every property is a settable string.
    /// </summary>
    public class HorizonClientNewVersion
    {
        private string mProductName;

        private string mMarketVersion;

        private string mBuildVersion;

        private string mBuildNumber;

        private string mWhatIsNew;

        private string mLearnMoreLink;


        public virtual string ProductName
        {
            get { return mProductName; }
            set { mProductName = value; }
        }

        public virtual string MarketVersion
        {
            get { return mMarketVersion; }
            set { mMarketVersion = value; }
        }


        public virtual string BuildVersion
        {
            get { return mBuildVersion; }
            set { mBuildVersion = value; }
        }

        public virtual string BuildNumber
        {
            get { return mBuildNumber; }
            set { mBuildNumber = value; }
        }

        public virtual string WhatIsNew
        {
            get { return mWhatIsNew; }
            set { mWhatIsNew = value; }
        }

        public virtual string LearnMoreLink
        {
            get { return mLearnMoreLink; }
            set { mLearnMoreLink = value; }
        }


        public HorizonClientNewVersion(string productName, string marketVersion, string buildVersion, string buildNumber, string whatIsNew, string learnMoreLink)
         : base()
        {

            mProductName = productName;
            mMarketVersion = marketVersion;
            mBuildVersion = buildVersion;
            mBuildNumber = buildNumber;
            mWhatIsNew = whatIsNew;
            mLearnMoreLink = learnMoreLink;

        }
    }
}
namespace EvteTo.Horizon.Client.SDK
{
    /// <summary>
    /// Progress report raised through UpdateProgress: Action names the stage and Progress is the
    /// integer read from the native event's arguments.
    /// </summary>
    public class HorizonClientUpdateTask
    {
        private HorizonAutoUpdateAction mAction;
        private int mProgress;
        public virtual HorizonAutoUpdateAction Action
        {
            get { return mAction; }
            set { mAction = value; }
        }
        public virtual int Progress
        {
            get { return mProgress; }
            set { mProgress = value; }
        }
        public HorizonClientUpdateTask()
         : base()
        {
        }
    }
}
namespace EvteTo.Horizon.Client.SDK
{
    public sealed partial class UpdateManagerHandle : IDisposable
    {
        /// <summary>
        /// Native block owned by this handle; it begins with the manager pointer, which
        /// op_MemberSelection reads and IsNull tests.
        /// </summary>
        private unsafe NativeTypes.UpdateManagerBlock* mPtr;
        public unsafe UpdateManagerHandle()
         : base()
        {
            mPtr = default(NativeTypes.UpdateManagerBlock*);
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public unsafe bool IsNull()
        {
            NativeTypes.UpdateManagerBlock* block = mPtr;
            // Reports null both when no block is held and when the block's leading 64-bit value,
            // the manager pointer, is zero.
            bool isNull = block == null || *(long*)block == 0L;
            GC.KeepAlive(this);
            return isNull;
        }
        public unsafe CdsUpdateMgr* op_MemberSelection()
        {
            // Dereferences the block without a null check, so callers need a non-null block;
            // Download, Install and Abort check IsNull first, and CheckForUpdate assigns a new
            // block just before calling this.
            CdsUpdateMgr* manager = *(CdsUpdateMgr**)mPtr;
            GC.KeepAlive(this);
            return manager;
        }
        /// <summary>
        /// Returns the raw block while the handle keeps ownership; a later Reset or Dispose still
        /// releases it.
        /// </summary>
        public unsafe NativeTypes.UpdateManagerBlock* Get()
        {
            return mPtr;
        }
        /// <summary>
        /// Releases the block held, if any, then takes ownership of ptr.
        /// </summary>
        public unsafe void Reset(NativeTypes.UpdateManagerBlock* ptr)
        {
            if (mPtr != null)
            {
                Module1.ReleaseBlock16(mPtr);
            }
            mPtr = ptr;
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Assignment form of Reset: the old block is released, the new one is owned, and this
        /// handle is returned.
        /// </summary>
        public unsafe UpdateManagerHandle op_Assign(NativeTypes.UpdateManagerBlock* ptr)
        {
            Reset(ptr);
            return this;
        }

        /// <summary>
        /// Both branches reset to null, so the block is released whether disposing is true or
        /// false.
        /// </summary>
        protected unsafe void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                Reset(default(NativeTypes.UpdateManagerBlock*));
            }
            else
            {
                Reset(default(NativeTypes.UpdateManagerBlock*));
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
namespace EvteTo.Horizon.Client.SDK
{
    public partial class HorizonClientUpdater : IDisposable
    {
        /// <summary>
        /// Backing fields for the six events; each property passes its field by reference to
        /// GetEvent.
        /// </summary>
        private HorizonEventT<HorizonClientNewVersion> mNewVersionDetected;
        private HorizonEventT<bool> mNewVersionNotFound;
        private HorizonEventT<HorizonClientUpdateTask> mUpdateProgress;
        private HorizonEventT<bool> mDownloadResult;
        private HorizonEventT<bool> mInstallResult;
        private HorizonEventT<bool> mActionAborted;
        /// <summary>
        /// Holds the callback handle while the native manager may call it; keeping the delegate
        /// referenced keeps its function pointer valid.
        /// </summary>
        private UpdaterCallbackHandle mEventCallback;
        /// <summary>
        /// Single shared instance, created by the static constructor; the instance constructor is
        /// private.
        /// </summary>
        private static HorizonClientUpdater mCurrent;
        private readonly UpdateManagerHandle mCdsUpdateMgr;
        private string mUpdateUrl;
        /// <summary>
        /// Cdecl signature the native manager uses to report events; for progress events args
        /// points to an int, and the int returned goes back to native code.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public unsafe delegate int EventCallbackDelegate(NativeTypes.UpdateManagerBlock* updateMgr, HzCdsEvent @event, void* args, ulong argSize, void* clientData);

        public static HorizonClientUpdater Current()
        {
            return mCurrent;
        }

        static HorizonClientUpdater()
        {
            mCurrent = new HorizonClientUpdater();
        }

        private HorizonClientUpdater()
        {
            mCdsUpdateMgr = new UpdateManagerHandle();
        }

        /// <summary>
        /// Asks the update service about UpdateUrl with a new native manager; the answer arrives
        /// as NewVersionDetected or NewVersionNotFound.
        /// </summary>
        public unsafe void CheckForUpdate()
        {
            // Drops the handle from any earlier check before a new manager and callback are set
            // up; op_Assign then releases the previous native block through Reset.
            ClearEventCallback();
            mCdsUpdateMgr.op_Assign(Module1.EdsCreateUpdateManager(mUpdateUrl));
            mEventCallback = new UpdaterCallbackHandle(OnEventCallback);
            // Registration comes before EdsCheckForUpdate so that the events from the check reach
            // OnEventCallback; the temporary token is disposed by the Token setter once it has
            // been stored.
            mEventCallback.Token = new CallbackToken(Module1.AddEventCallback(mCdsUpdateMgr.op_MemberSelection(), mEventCallback.GetFunction(), null));
            Module1.EdsCheckForUpdate(mCdsUpdateMgr.op_MemberSelection());
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Reads the result of the update check from the native manager.
        /// </summary>
        private unsafe void OnUpdateChecked()
        {
            // A null version record means no update is available and raises NewVersionNotFound
            // with true; otherwise each of the six string fields is converted from UTF-8 into the
            // managed version object.
            CdsNewVersion* version = Module1.EdsGetNewVersion(mCdsUpdateMgr.op_MemberSelection());
            GC.KeepAlive(this);
            if (version == null)
            {
                NewVersionNotFound.Raise(true);
                return;
            }
            NewVersionDetected.Raise(new HorizonClientNewVersion(
                new ManagedString(version->ProductName).UTF8(),
                new ManagedString(version->MarketVersion).UTF8(),
                new ManagedString(version->BuildVersion).UTF8(),
                new ManagedString(version->BuildNumber).UTF8(),
                new ManagedString(version->WhatIsNew).UTF8(),
                new ManagedString(version->LearnMoreLink).UTF8()));
        }

        public unsafe void Exit()
        {
            // Releases the native manager; afterwards IsNull is true, and Download, Install and
            // Abort do nothing until CheckForUpdate creates a new one.
            mCdsUpdateMgr.Reset(default(NativeTypes.UpdateManagerBlock*));
        }
        public unsafe void Download()
        {
            if (!mCdsUpdateMgr.IsNull())
            {
                Module1.EdsDownloadUpdatePackage(mCdsUpdateMgr.op_MemberSelection());
            }
        }
        public unsafe void Install()
        {
            if (!mCdsUpdateMgr.IsNull())
            {
                Module1.EdsInstallUpdatePackage(mCdsUpdateMgr.op_MemberSelection());
            }
        }
        public unsafe void Abort()
        {
            if (!mCdsUpdateMgr.IsNull())
            {
                Module1.EdsAbortUpdateProgress(mCdsUpdateMgr.op_MemberSelection());
            }
        }
        public string UpdateUrl
        {
            get { return mUpdateUrl; }
            set { mUpdateUrl = value; }
        }
        /// <summary>
        /// The field is passed by reference to GetEvent, whose result is the object on which
        /// OnEventCallback and OnProgress call Raise.
        /// </summary>
        public virtual HorizonEventT<HorizonClientNewVersion> NewVersionDetected
        {
            get { return HorizonEventT<HorizonClientNewVersion>.GetEvent(ref mNewVersionDetected); }
        }
        public virtual HorizonEventT<bool> NewVersionNotFound
        {
            get { return HorizonEventT<bool>.GetEvent(ref mNewVersionNotFound); }
        }
        public virtual HorizonEventT<HorizonClientUpdateTask> UpdateProgress
        {
            get { return HorizonEventT<HorizonClientUpdateTask>.GetEvent(ref mUpdateProgress); }
        }
        public virtual HorizonEventT<bool> DownloadResult
        {
            get { return HorizonEventT<bool>.GetEvent(ref mDownloadResult); }
        }
        public virtual HorizonEventT<bool> InstallResult
        {
            get { return HorizonEventT<bool>.GetEvent(ref mInstallResult); }
        }
        public virtual HorizonEventT<bool> ActionAborted
        {
            get { return HorizonEventT<bool>.GetEvent(ref mActionAborted); }
        }
        private unsafe void ClearEventCallback()
        {
            // The null check comes first, so an updater with no callback handle is left as it is.
            if (mEventCallback != null && mEventCallback.GetFunction() != null)
            {
                // Disposing the handle clears its delegate and disposes its registration token;
                // the field is then set to null so the next CheckForUpdate starts with a new
                // handle.
                mEventCallback.Dispose();
                mEventCallback = null;
            }
        }
        private unsafe int OnEventCallback(NativeTypes.UpdateManagerBlock* updateMgr, HzCdsEvent @event, void* args, ulong argSize, void* clientData)
        {
            // Every event returns 0 to the native caller; the begin events and any event not
            // listed here raise nothing.
            switch (@event)
            {
                case HzCdsEvent.UPDATE_CHECK:
                    // An update check result is passed to OnUpdateChecked instead of being raised
                    // directly as an event.
                    OnUpdateChecked();
                    break;
                case HzCdsEvent.DOWNLOAD_BEGIN:
                    break;
                case HzCdsEvent.DOWNLOAD_PROGRESS:
                case HzCdsEvent.VERIFY_PROGRESS:
                case HzCdsEvent.UNINSTALL_PROGRESS:
                case HzCdsEvent.INSTALL_PROGRESS:
                    // The four progress kinds share one path: the int at args becomes the task's
                    // Progress, and the event picks the stage.
                    OnProgress(@event, *(int*)args);
                    break;
                case HzCdsEvent.DOWNLOAD_END:
                    // End and cancel both report through DownloadResult: true for a completed
                    // download and false for a cancelled one.
                    DownloadResult.Raise(true);
                    break;
                case HzCdsEvent.DOWNLOAD_CANCEL:
                    DownloadResult.Raise(false);
                    break;
                case HzCdsEvent.INSTALL_BEGIN:
                    break;
                case HzCdsEvent.UNINSTALL_BEGIN:
                    break;
                case HzCdsEvent.ABORT:
                    ActionAborted.Raise(true);
                    break;
            }
            return 0;
        }

        private void OnProgress(HzCdsEvent @event, int progress)
        {
            HorizonAutoUpdateAction action;
            var task = new HorizonClientUpdateTask();
            // Example: INSTALL_PROGRESS with 75 falls to the default branch and gives a task with
            // Action Installing and Progress 75; any other event reaching the default gives Idle.
            switch (@event)
            {
                case HzCdsEvent.DOWNLOAD_PROGRESS:
                    action = HorizonAutoUpdateAction.Downloading;
                    break;
                case HzCdsEvent.VERIFY_PROGRESS:
                    action = HorizonAutoUpdateAction.Verifying;
                    break;
                case HzCdsEvent.UNINSTALL_PROGRESS:
                    action = HorizonAutoUpdateAction.Extracting;
                    break;
                default:
                    action = @event != HzCdsEvent.INSTALL_PROGRESS ? HorizonAutoUpdateAction.Idle : HorizonAutoUpdateAction.Installing;
                    break;
            }
            task.Action = action;
            task.Progress = progress;
            UpdateProgress.Raise(task);
        }

        /// <summary>
        /// Uses the same event-to-stage mapping as OnProgress and returns Idle for every event
        /// other than the four progress kinds.
        /// </summary>
        private HorizonAutoUpdateAction EventToAction(HzCdsEvent @event)
        {
            switch (@event)
            {
                case HzCdsEvent.DOWNLOAD_PROGRESS:
                    return HorizonAutoUpdateAction.Downloading;
                case HzCdsEvent.VERIFY_PROGRESS:
                    return HorizonAutoUpdateAction.Verifying;
                case HzCdsEvent.UNINSTALL_PROGRESS:
                    return HorizonAutoUpdateAction.Extracting;
                case HzCdsEvent.INSTALL_PROGRESS:
                    return HorizonAutoUpdateAction.Installing;
                default:
                    return HorizonAutoUpdateAction.Idle;
            }
        }

        /// <summary>
        /// With disposing true the callback is cleared and the native manager is released; with
        /// false only the callback is cleared.
        /// </summary>
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                try
                {
                    ClearEventCallback();
                }
                finally
                {
                    // Runs in finally so the native manager is released even if clearing the
                    // callback throws.
                    mCdsUpdateMgr.Dispose();
                }
            }
            else
            {
                ClearEventCallback();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
namespace EvteTo.Horizon.Client.SDK
{
    internal partial class UpdaterCallbackHandle : IDisposable
    {
        /// <summary>
        /// Holds the updater's callback delegate, the target of the native function pointer, until
        /// Dispose clears it.
        /// </summary>
        private HorizonClientUpdater.EventCallbackDelegate delegation;
        private readonly CallbackToken token;

        public CallbackToken Token
        {
            get { return new CallbackToken(token); }
            set
            {
                try
                {
                    // The given token is assigned into the held one, then disposed in the finally
                    // block even if the assignment throws, so the caller must not reuse it.
                    token.op_Assign(value);
                }
                finally
                {
                    if (value != null)
                    {
                        value.Dispose();
                    }
                }
            }
        }

        public UpdaterCallbackHandle(HorizonClientUpdater.EventCallbackDelegate callback)
        {
            delegation = callback;
            token = new CallbackToken();
        }

        private void ClearEventCallback()
        {
            delegation = null;
        }

        public unsafe void* GetFunction()
        {
            IntPtr function = Marshal.GetFunctionPointerForDelegate<HorizonClientUpdater.EventCallbackDelegate>(delegation);
            void* pointer = function.ToPointer();
            // Keeps this handle alive until the pointer has been produced.
            GC.KeepAlive(this);
            return pointer;
        }
        public unsafe void* op_Implicit()
        {
            return GetFunction();
        }
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            // Only a disposing call disposes the token; both paths drop the delegate.
            if (disposing)
            {
                try
                {
                    ClearEventCallback();
                }
                finally
                {
                    token.Dispose();
                }
            }
            else
            {
                ClearEventCallback();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
