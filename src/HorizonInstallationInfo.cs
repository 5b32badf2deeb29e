/*
 * Read-only installation records exposed through interfaces. HorizonInstallationInfo copies its
 * state from a native structure once, at construction, and HorizonInstallationFileInfo returns its
 * stored fields.
 */
using System;
using System.Runtime.CompilerServices;
namespace EvteTo.Horizon.Client.SDK
{
    /// <summary>
    /// Read-only view of one installation, copied from the native data in the constructor.
    /// </summary>
    internal class HorizonInstallationInfo : IHorizonInstallationInfo
    {
        private bool mUpToDate;
        private string mId;
        private string mInstalledVersion;
        public unsafe HorizonInstallationInfo(_CdkInstallationInfo* info)
        {
            // Any nonzero native flag counts as up to date. Both strings are decoded from UTF-8
            // into managed strings here, so later changes to the native structure do not affect
            // this object.
            mUpToDate = info->UpToDate != 0;
            mId = new ManagedString(info->Id).UTF8();
            mInstalledVersion = new ManagedString(info->InstalledVersion).UTF8();
        }
        public virtual bool UpToDate
        {
            get { return mUpToDate; }
        }
        public virtual string Id
        {
            get { return mId; }
        }
        public virtual string InstalledVersion
        {
            get { return mInstalledVersion; }
        }
    }
    internal class HorizonInstallationFileInfo : IHorizonInstallationFileInfo
    {
        /// <summary>
        /// Stored as an int; UpToDate reports true for any nonzero value.
        /// </summary>
        private int mUpToDate;
        private HorizonInstallFileFlag mCodeInstallFlag;
        private string mId;
        private string mVersion;
        private string mInstalledVersion;
        private string mName;
        public virtual bool UpToDate
        {
            get { return mUpToDate != 0; }
        }
        public virtual HorizonInstallFileFlag CodeInstallFlag
        {
            get { return mCodeInstallFlag; }
        }
        public virtual string Id
        {
            get { return mId; }
        }
        public virtual string Version
        {
            get { return mVersion; }
        }
        public virtual string InstalledVersion
        {
            get { return mInstalledVersion; }
        }
        public virtual string Name
        {
            get { return mName; }
        }
    }
}
