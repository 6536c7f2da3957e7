/*
 * Holds the visibility flags, progress and version text that the plugin download view binds to,
 * and raises PropertyChanged only when a value actually changes. A change to ShowDownload,
 * ShowUpdate, ShowRate or ShowList recomputes IsNew through the OnPropertyChanged override, so
 * IsNew reflects the current combination of those four flags.
 */
using Stylet;
using System;

namespace torveNex.App.Utils
{
    public class DownloadInfo : PropertyChangedBase
    {
        bool showDownload;
        public bool ShowDownload
        {
            get { return showDownload; }
            set
            {
                if (showDownload != value)
                {
                    showDownload = value;
                   OnPropertyChanged("ShowDownload");
                }

            }
        }
        bool showUpdate;
        public bool ShowUpdate
        {
            get { return showUpdate; }
            set
            {
                if (showUpdate != value)
                {
                    showUpdate = value;
                    OnPropertyChanged("ShowUpdate");
                }

            }
        }
        bool showRate;
        public bool ShowRate
        {
            get { return showRate; }
            set
            {
                if (showRate != value)
                {
                    showRate = value;
                    OnPropertyChanged("ShowRate");
                }

            }
        }
        bool showList;
        public bool ShowList
        {
            get { return showList; }
            set
            {
                if (showList != value)
                {
                    showList = value;
                    OnPropertyChanged("ShowList");
                }

            }
        }
        bool showOpen;
        public bool ShowOpen
        {
            get { return showOpen; }
            set
            {
                if (showOpen != value)
                {
                    showOpen = value;
                    OnPropertyChanged("ShowOpen");
                }
            }
        }
        bool isNew;
        public bool IsNew
        {
            get { return isNew; }
            set
            {
                if (isNew != value)
                {
                    isNew = value;
                    OnPropertyChanged("IsNew");
                }

            }
        }
        /// <summary>
        /// A percentage from 0 to 100, as set by DownloadExtendInfo.
        /// </summary>
        int progressBar;

        public int ProgressBar
        {
            get { return progressBar; }
            set 
            {
                if (progressBar != value)
                {
                    progressBar = value;
                    OnPropertyChanged("ProgressBar");
                }
            }
        }
        string versions;

        public string Versions
        {
            get { return versions; }
            set {
                // Ordinal comparison, so "1.0" and "1.00" count as different values and each
                // raises a notification.
                if (!string.Equals(versions, value, StringComparison.Ordinal))
                {
                    versions = value;
                    OnPropertyChanged("Versions");
                }
            }
        }
        /// <summary>
        /// Starts as true, so the view is visible before the first server answer arrives.
        /// </summary>
        bool isShowView=true;
        public bool IsShowView
        { 
            get { return isShowView; }
            set 
            {
                if (isShowView != value)
                {
                    isShowView = value;
                    OnPropertyChanged("IsShowView");


                }
            }
        }
        /// <summary>
        /// IsNew is true only when ShowList is on and download, update and progress are all off.
        /// Example: the Open state has ShowList true and the other three false, so IsNew is true.
        /// </summary>
        public void ModeIsNew()
        {
            IsNew = false;
            if (!ShowDownload && !ShowUpdate && !ShowRate && ShowList)
            {
                IsNew = true;
            }
        }
        protected override void OnPropertyChanged(string propertyName)
        {
            // ShowOpen is not in the list. Recomputing before the base call makes any IsNew
            // notification fire before the notification for the property that triggered it.
            if (propertyName == "ShowUpdate"|| propertyName== "ShowList" || propertyName == "ShowDownload" || propertyName == "ShowRate")
            {
                ModeIsNew();
            }
            base.OnPropertyChanged(propertyName);
        }
    }
}
