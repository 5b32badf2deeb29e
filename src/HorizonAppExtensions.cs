/*
 * Copies one application's id and its list of extensions out of a native record into managed
 * strings at construction.
 */
namespace EvteTo.Horizon.Client.SDK
{
    /// <summary>
    /// The file extensions associated with, or no longer associated with, one application.
    /// </summary>
    public class HorizonAppExtensions
    {
        private readonly string mAppId;
        private readonly string[] mExtensions;

        internal unsafe HorizonAppExtensions(NativeAppExtensions* extensions)
        {
            mAppId = new ManagedString(extensions->AppId).UTF8();
            // Count sets the array length, and the loop reads exactly that many entries from
            // Extensions; a count of zero gives an empty array.
            mExtensions = new string[extensions->Count];
            for (int i = 0; i < mExtensions.Length; i++)
            {
                mExtensions[i] = new ManagedString(extensions->Extensions[i]).UTF8();
            }
        }

        public virtual string AppId
        {
            get { return mAppId; }
        }

        public virtual string[] Extensions
        {
            get { return mExtensions; }
        }
    }
}
