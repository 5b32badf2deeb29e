/*
 * Wraps one launched session around a private copy of its native block. The constructor copies the
 * block, and every call reaches the native session through it. Dispose first disposes any device
 * and drive wrappers built so far, then releases the copy. Device and drive lists are built on
 * first read and cached after that. Each method ends with GC.KeepAlive(this), which keeps this
 * object reachable until its native call has returned.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using evteto.horizon.client.@internal;
using NativeTypes;

namespace EvteTo.Horizon.Client.SDK
{
    /// <summary>
    /// A session launched by the server. The block handed to the event callback is valid only
    /// during it, so the session keeps a copy of its own until Dispose.
    /// </summary>
    internal class HorizonSession : IHorizonSession
    {
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public unsafe delegate int EventCallbackDelegate(SessionBlock* session, HzEvent @event, void* arg, ulong argSize, void* clientData);

        private unsafe SessionBlock* mSession;
        private List<IHorizonUsbDevice> mUsbDevices;
        private List<IHorizonStorageDrive> mStorageDrives;

        public unsafe HorizonSession(SessionBlock* session)
        {
            // The copy is released only in Dispose through ReleaseBlock16, so each session owns
            // exactly one copy.
            mSession = (SessionBlock*)Module1.CopyBlock16(session);
            GC.KeepAlive(this);
        }

        private unsafe Session* NativeSession
        {
            // The block's first field is a pointer to the native session. Every native call below
            // goes through it, so after Dispose this read dereferences null.
            get { return *(Session**)mSession; }
        }

        /// <summary>
        /// Made on first read from the devices the native session offers.
        /// </summary>
        public virtual unsafe IReadOnlyList<IHorizonUsbDevice> UsbDevices
        {
            get
            {
                if (mUsbDevices == null)
                {
                    mUsbDevices = new List<IHorizonUsbDevice>();
                    UsbDeviceBlock* device;
                    // The index asked for equals the count collected so far. With two devices the
                    // calls use 0, 1 and 2, and the null returned for 2 ends the loop.
                    while ((device = Module1.GetSessionUsbDevice(NativeSession, mUsbDevices.Count)) != null)
                    {
                        mUsbDevices.Add(new HorizonUsbDevice(device));
                    }
                }
                GC.KeepAlive(this);
                return mUsbDevices;
            }
        }

        public virtual unsafe IReadOnlyList<IHorizonStorageDrive> StorageDrives
        {
            get
            {
                if (mStorageDrives == null)
                {
                    mStorageDrives = new List<IHorizonStorageDrive>();
                    StorageDriveBlock* drive;
                    // Same walk as for USB devices: indexes rise from 0 until the native side
                    // returns null.
                    while ((drive = Module1.GetSessionStorageDrive(NativeSession, mStorageDrives.Count)) != null)
                    {
                        mStorageDrives.Add(new HorizonStorageDrive(drive));
                    }
                }
                GC.KeepAlive(this);
                return mStorageDrives;
            }
        }

        public virtual unsafe void Disconnect()
        {
            Module1.DisconnectSession(NativeSession);
            GC.KeepAlive(this);
        }

        public virtual unsafe IntPtr AttachRemoteWindow(IntPtr parent)
        {
            IntPtr remoteWindow = (IntPtr)Module1.AttachSessionWindow(NativeSession, (void*)parent);
            GC.KeepAlive(this);
            return remoteWindow;
        }

        public unsafe void Dispose()
        {
            // Wrappers are disposed before the block is released. A list that was never read is
            // still null and is skipped.
            DisposeAll(mUsbDevices);
            DisposeAll(mStorageDrives);
            SessionBlock* session = mSession;
            // Nulling the field first makes a later Dispose skip the release.
            mSession = null;
            if (session != null)
            {
                Module1.ReleaseBlock16(session);
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Takes the concrete lists, so both wrapper kinds can be disposed through IDisposable.
        /// Null means the list was never built.
        /// </summary>
        private static void DisposeAll<T>(List<T> devices) where T : IDisposable
        {
            if (devices != null)
            {
                foreach (T device in devices)
                {
                    device.Dispose();
                }
            }
        }
    }
}
