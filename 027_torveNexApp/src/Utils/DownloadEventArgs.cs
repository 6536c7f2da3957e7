/*
 * Carries the DownloadType that a download state change reports to its event handlers.
 */
using System;

namespace torveNex.App.Utils
{
    public class DownloadEventArgs: EventArgs
    {
        public DownloadEventArgs(DownloadType downloadType) 
        {
            DownloadType= downloadType;
        }
        public DownloadType DownloadType { get; set; }
    }
    
   
}
