/*
 * Copies a native certificate error into managed fields: host and reason as UTF-8 strings, and the
 * state cast to the managed enum.
 */
namespace EvteTo.Horizon.Client.SDK
{
    internal class HorizonCertificateError : IHorizonCertificateError
    {
        private readonly string mHost;
        private readonly HorizonCertificateState mState;
        private readonly string mReason;

        public unsafe HorizonCertificateError(CdkCertificateError* error)
        {
            mHost = new ManagedString(error->Host).UTF8();
            // A plain cast keeps the native number. A value outside the enum's members is stored
            // as it is, not rejected.
            mState = (HorizonCertificateState)error->State;
            mReason = new ManagedString(error->Reason).UTF8();
        }

        public virtual string Host
        {
            get { return mHost; }
        }

        public virtual HorizonCertificateState State
        {
            get { return mState; }
        }

        public virtual string Reason
        {
            get { return mReason; }
        }
    }
}
