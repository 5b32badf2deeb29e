/*
 * Copies a native retry notice: the launch item's id as a managed string, and the seconds to wait
 * before retrying as a plain number.
 */
namespace EvteTo.Horizon.Client.SDK
{
    public class HorizonLaunchRetryInfo
    {
        private readonly string mLaunchItemId;
        private readonly int mRetryAfterSeconds;

        internal unsafe HorizonLaunchRetryInfo(HzLaunchRetryInfo* info)
        {
            mLaunchItemId = new ManagedString(info->LaunchItemId).UTF8();
            mRetryAfterSeconds = info->RetryAfterSeconds;
        }

        public virtual string LaunchItemId
        {
            get { return mLaunchItemId; }
        }

        public virtual int RetryAfterSeconds
        {
            get { return mRetryAfterSeconds; }
        }
    }
}
