/*
 * Holds one advertisement for data binding. Each setter ignores a value equal to the current one,
 * comparing strings ordinally, and otherwise raises a change notification by property name.
 * Setting Picture downloads that address into a local cache folder; when the download succeeds,
 * ImageSource is pointed at the saved file, so a view bound to ImageSource shows the cached copy.
 * The download runs inside the Picture setter on the caller's thread.
 */
using torveNex.Web.nordeTiaServer;
using Stylet;
using System;
using SP = System.Drawing;

namespace torveNex.App.BindingModels
{
    public class AdvertisingViewModel : PropertyChangedBase
    {
        private string _id;
        private string _title;
        private string _adjustLink;
        private string _internalLink;
        private string _picture;
        private string _imageSource;
        private int _sort;
        private int _stayTime;
        private int _clicks;



        public string Id
        {
            get => _id;
            set
            {
                if (string.Equals(_id, value, StringComparison.Ordinal))
                    return;

                _id = value;
                NotifyOfPropertyChange("Id");

            }
        }

        public string Title
        {
            get => _title;
            set
            {
                if (string.Equals(_title, value, StringComparison.Ordinal))
                    return;

                _title = value;
                NotifyOfPropertyChange("Title");

            }
        }
        public string AdjustLink
        {
            get => _adjustLink;
            set
            {
                if (string.Equals(_adjustLink, value, StringComparison.Ordinal))
                    return;

                _adjustLink = value;
                NotifyOfPropertyChange("AdjustLink");

            }
        }

        public string InternalLink
        {
            get => _internalLink;
            set
            {
                if (string.Equals(_internalLink, value, StringComparison.Ordinal))
                    return;

                _internalLink = value;
                NotifyOfPropertyChange("InternalLink");

            }
        }
        public string Picture
        {
            get => _picture;
            set
            {
                if (string.Equals(_picture, value, StringComparison.Ordinal))
                    return;

                _picture = value;
                NotifyOfPropertyChange("Picture");
                // Runs after the Picture notification, and the setter returns only when
                // HttpDownload does. A failed download leaves ImageSource at its previous value.
                DownloadImage(_picture);

            }
        }

        /// <summary>
        /// A local file path written by DownloadImage, not the remote address held in Picture.
        /// </summary>
        public string ImageSource
        {
            get => _imageSource;
            set
            {
                if (string.Equals(_imageSource, value, StringComparison.Ordinal))
                    return;

                _imageSource = value;


                NotifyOfPropertyChange("ImageSource");

            }
        }
        public int Sort
        {
            get => _sort;
            set
            {
                if (_sort == value)
                    return;

                _sort = value;


                NotifyOfPropertyChange("Sort");

            }
        }

        public int StayTime
        {
            get => _stayTime;
            set
            {
                if (_stayTime == value)
                    return;

                _stayTime = value;


                NotifyOfPropertyChange("StayTime");

            }
        }

        public int Clicks
        {
            get => _clicks;
            set
            {
                if (_clicks == value)
                    return;

                _clicks = value;

                NotifyOfPropertyChange("Clicks");

            }
        }


        /// <summary>
        /// Each call writes a new file named from the timestamp down to milliseconds plus a unique suffix, so repeated
        /// downloads pile up in the cache. The path is taken from the current directory, not the
        /// executable's folder.
        /// </summary>
        public void DownloadImage(string url)
        {
            // For an empty address, no folder is created and ImageSource is left as it was.
            if (string.IsNullOrEmpty(url))
            {
                return;
            }
            //图片缓存文件夹
            string filePath = System.IO.Directory.GetCurrentDirectory() + "\\Resource\\Advertising";
            // CreateDirectory also creates any missing parent folders, so a fresh working
            // directory gets both Resource and Advertising.
            if (!System.IO.Directory.Exists(filePath))
            {
                System.IO.Directory.CreateDirectory(filePath);
            }
            // The "N" format gives 32 hex digits without hyphens, and ".png" is appended whatever
            // format the server returns.
            string fileFullPath = filePath + "\\" + DateTime.Now.ToString("yyyyMMddHHmmssfff") + "_" + Guid.NewGuid().ToString("N") + ".png";
            if (HttpHelper.HttpDownload(url, fileFullPath))
            {
                // Each path is new, so the equality check in the setter lets the notification
                // through.
                ImageSource = fileFullPath;

            }
        }


    }
}
