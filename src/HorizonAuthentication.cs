namespace EvteTo.Horizon.Client.SDK
{
    /// <summary>
    /// Copies the native data in the constructor: it is valid only during the event callback.
    /// </summary>
    internal class HorizonAuthentication : IHorizonAuthentication
    {
        private readonly string mUserName;
        private readonly string mDomain;

        public unsafe HorizonAuthentication(AuthenticationInfo* info)
        {
            mUserName = new ManagedString(info->UserName).UTF8();
            mDomain = new ManagedString(info->Domain).UTF8();
        }

        public virtual string UserName
        {
            get { return mUserName; }
        }

        public virtual string Domain
        {
            get { return mDomain; }
        }
    }
}
