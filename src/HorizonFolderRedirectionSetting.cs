/*
 * Holds folder redirection options: a flag for access to removable storage, false by default, and
 * a list of items that each name a shared source folder.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
namespace EvteTo.Horizon.Client.SDK
{
    public class HorizonFolderRedirectionItem
    {
        private string sharingFrom;
        private bool allowAutoUnshare;
        public string SharingFrom
        {
            get { return sharingFrom; }
        }
        public bool AllowAutoUnshare
        {
            get { return allowAutoUnshare; }
        }
        /// <summary>
        /// Only the constructor sets fields, and it sets only sharingFrom, so AllowAutoUnshare
        /// reads false.
        /// </summary>
        public HorizonFolderRedirectionItem(string from)
         : base()
        {
            sharingFrom = from;
        }
    }
    public class HorizonFolderRedirectionSetting
    {
        private bool allowAccessRemovable;
        private List<HorizonFolderRedirectionItem> folderRedirectionList;
        public bool AllowAccessRemovable
        {
            get { return allowAccessRemovable; }
            set { allowAccessRemovable = value; }
        }
        /// <summary>
        /// The list is created in the constructor and the property cannot replace it, but callers
        /// add or remove items through the returned reference.
        /// </summary>
        public List<HorizonFolderRedirectionItem> FolderRedirectionList
        {
            get { return folderRedirectionList; }
        }
        public HorizonFolderRedirectionSetting()
         : base()
        {
            allowAccessRemovable = false;
            folderRedirectionList = new List<HorizonFolderRedirectionItem>();
        }
    }
}
