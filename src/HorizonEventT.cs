using System;

namespace EvteTo.Horizon.Client.SDK
{
    /// <summary>
    /// One event of the SDK. Handlers run synchronously, on the thread that raises the event.
    /// </summary>
    public class HorizonEventT<T>
    {
        private Action<T> mHandlers;

        internal static HorizonEventT<T> GetEvent(ref HorizonEventT<T> field)
        {
            if (field == null)
            {
                field = new HorizonEventT<T>();
            }
            return field;
        }

        public void Add(Action<T> handler)
        {
            mHandlers += handler;
        }

        public void Remove(Action<T> handler)
        {
            mHandlers -= handler;
        }

        internal void Raise(T value)
        {
            Action<T> handlers = mHandlers;
            if (handlers != null)
            {
                handlers(value);
            }
        }
    }
}
