/*
 * Shares one native callback registration among token copies by counting them. The pointer
 * constructor starts the count at one, and copying or op_Assign adds one to the shared record.
 * Dispose drops this copy's hold and removes the native registration when the count reaches zero.
 * A default token, or one built from a null pointer, holds nothing, and disposing it does nothing.
 */
using System;

namespace EvteTo.Horizon.Client.SDK
{
    /// <summary>
    /// One native callback registration, shared by every copy of the token. The registration ends
    /// when the last copy is disposed.
    /// </summary>
    internal sealed class CallbackToken : IDisposable
    {
        private sealed class Registration
        {
            public unsafe void* mNative;
            public int mCopies;
        }

        private Registration mRegistration;

        public CallbackToken()
        {
        }

        public unsafe CallbackToken(void* registration)
        {
            if (registration != null)
            {
                mRegistration = new Registration();
                mRegistration.mNative = registration;
                mRegistration.mCopies = 1;
            }
        }

        public CallbackToken(CallbackToken that)
        {
            op_Assign(that);
        }

        public CallbackToken op_Assign(CallbackToken that)
        {
            Registration registration = that != null ? that.mRegistration : null;
            // Assigning the registration already held changes nothing. Without this check, Dispose
            // could drop the count to zero and remove a registration that is then kept.
            if (registration != mRegistration)
            {
                Dispose();
                mRegistration = registration;
                if (registration != null)
                {
                    registration.mCopies++;
                }
            }
            return this;
        }

        public unsafe void Dispose()
        {
            Registration registration = mRegistration;
            // Clearing the field first makes a second Dispose of the same copy do nothing. The
            // count therefore falls once per copy: two copies give 2, then 1, and removal happens
            // at 0.
            mRegistration = null;
            if (registration != null && --registration.mCopies == 0)
            {
                Module1.RemoveEventCallback(registration.mNative);
            }
        }
    }
}
