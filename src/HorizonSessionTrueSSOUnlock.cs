/*
 * Copies a native SSO unlock notice into managed strings, the session id and the user name, each
 * null when its native pointer is null.
 */
namespace EvteTo.Horizon.Client.SDK
{
    public class HorizonSessionTrueSSOUnlock
    {
        private readonly string mSessionId;
        private readonly string mUserName;

        internal unsafe HorizonSessionTrueSSOUnlock(HzSessionTrueSSOUnlock* unlock)
        {
            mSessionId = new ManagedString(unlock->SessionId).UTF8();
            mUserName = new ManagedString(unlock->UserName).UTF8();
        }

        public virtual string SessionId
        {
            get { return mSessionId; }
        }

        public virtual string UserName
        {
            get { return mUserName; }
        }
    }
}
