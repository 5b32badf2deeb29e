/*
 * Copies a native launch request's item id and arguments into managed strings at construction. A
 * null native string becomes null.
 */
namespace EvteTo.Horizon.Client.SDK
{
    public class HorizonLaunchRequest
    {
        private readonly string mLaunchItemId;
        private readonly string mArguments;

        internal unsafe HorizonLaunchRequest(HzLaunchRequest* request)
        {
            mLaunchItemId = new ManagedString(request->LaunchItemId).UTF8();
            mArguments = new ManagedString(request->Arguments).UTF8();
        }

        public virtual string LaunchItemId
        {
            get { return mLaunchItemId; }
        }

        public virtual string Arguments
        {
            get { return mArguments; }
        }
    }
}
