/*
 * Holds a device's id and name as two settable strings. The constructor sets them first, and the
 * properties can change them afterwards.
 */
namespace EvteTo.Horizon.Client.SDK
{
    internal class HorizonRtavDeviceInfo : IHorizonRtavDeviceInfo
    {
        private string mId;
        private string mName;
        public virtual string Id
        {
            get { return mId; }
            set { mId = value; }
        }
        public virtual string Name
        {
            get { return mName; }
            set { mName = value; }
        }

        public HorizonRtavDeviceInfo(string id, string name)
         : base()
        {

            mId = id;
            mName = name;
        }
    }
}
