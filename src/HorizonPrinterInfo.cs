/*
 * Holds one printer's name and two flags: whether it is the default printer and whether it is
 * selected. All three are plain settable properties seeded by the constructor.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
namespace EvteTo.Horizon.Client.SDK
{
    internal class HorizonPrinterInfo : IHorizonPrinterInfo
    {
        private string mName;
        private bool mIsDefault;
        private bool mIsSelected;
        public virtual string Name
        {
            get { return mName; }
            set { mName = value; }
        }
        public virtual bool IsDefault
        {
            get { return mIsDefault; }
            set { mIsDefault = value; }
        }
        public virtual bool IsSelected
        {
            get { return mIsSelected; }
            set { mIsSelected = value; }
        }
        /// <summary>
        /// The MarshalAs attributes give each bool a one-byte native form. Every property has a
        /// setter, so values seeded here can be changed later.
        /// </summary>
        public HorizonPrinterInfo(string name, [MarshalAs(UnmanagedType.U1)] bool isDefault, [MarshalAs(UnmanagedType.U1)] bool isSelected)
         : base()
        {
            mName = name;
            mIsDefault = isDefault;
            mIsSelected = isSelected;
        }
    }
}
