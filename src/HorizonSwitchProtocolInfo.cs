/*
 * Copies a native protocol switch notice into managed strings, the launch item's id and the
 * protocol name, once at construction.
 */
namespace EvteTo.Horizon.Client.SDK
{
    public class HorizonSwitchProtocolInfo
    {
        private readonly string mLaunchItemId;
        private readonly string mProtocol;

        internal unsafe HorizonSwitchProtocolInfo(HzSwitchProtocolInfo* info)
        {
            mLaunchItemId = new ManagedString(info->LaunchItemId).UTF8();
            mProtocol = new ManagedString(info->Protocol).UTF8();
        }

        public virtual string LaunchItemId
        {
            get { return mLaunchItemId; }
        }

        public virtual string Protocol
        {
            get { return mProtocol; }
        }
    }
}
