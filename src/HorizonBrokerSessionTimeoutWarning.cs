/*
 * Holds a broker session timeout warning copied from its native record at construction. The
 * message is converted from UTF-8, and the seconds left are kept as given.
 */
namespace EvteTo.Horizon.Client.SDK
{
    public class HorizonBrokerSessionTimeoutWarning
    {
        private readonly string mMessage;
        private readonly int mSecondsLeft;

        internal unsafe HorizonBrokerSessionTimeoutWarning(HzBrokerSessionTimeoutWarning* warning)
        {
            mMessage = new ManagedString(warning->Message).UTF8();
            mSecondsLeft = warning->SecondsLeft;
        }

        public virtual string Message
        {
            get { return mMessage; }
        }

        public virtual int SecondsLeft
        {
            get { return mSecondsLeft; }
        }
    }
}
