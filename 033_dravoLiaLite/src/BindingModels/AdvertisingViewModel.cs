/*
 * Bindable model for one advertisement banner, where each setter raises a change notification only
 * when the value differs. Setting Picture to a non-empty URL at once downloads that image into
 * Resource\Advertising under the current working directory. On success, ImageSource is pointed at
 * the saved local file, so views can show ImageSource instead of fetching Picture themselves. The
 * setter waits for HttpHelper.HttpDownload to return before it finishes.
 */
using System;
using Stylet;
using System.IO;
using torveNex.Web.nordeTiaServer;

namespace dravoLia.Lite.BindingModels
{
    public class AdvertisingViewModel : PropertyChangedBase
    {
        private string id;
        /// <summary>
        /// ID
        /// </summary>
        public string Id
        {
            get { return id; }
            set
            {
                // The static string.Equals treats two nulls as equal, so assigning null again
                // raises no notification.
                if (string.Equals(id, value)) return;
                id = value;
                NotifyOfPropertyChange("Id");
            }
        }

        private string title;
        /// <summary>
        /// 标题
        /// </summary>
        public string Title
        {
            get { return title; }
            set
            {
                if (string.Equals(title, value)) return;
                title = value;
                NotifyOfPropertyChange("Title");
            }
        }

        private string adjustLink;
        /// <summary>
        /// 外部链接
        /// </summary>
        public string AdjustLink
        {
            get { return adjustLink; }
            set
            {
                if (string.Equals(adjustLink, value)) return;
                adjustLink = value;
                NotifyOfPropertyChange("AdjustLink");
            }
        }

        private string internalLink;
        /// <summary>
        /// 内部链接
        /// </summary>
        public string InternalLink
        {
            get { return internalLink; }
            set
            {
                if (string.Equals(internalLink, value)) return;
                internalLink = value;
                NotifyOfPropertyChange("InternalLink");
            }
        }


        private string picture;
        /// <summary>
        /// 图片连接
        /// </summary>
        public string Picture
        {
            get { return picture; }
            set
            {
                if (string.Equals(picture, value)) return;
                picture = value;
                NotifyOfPropertyChange("Picture");
                // Runs after the notification, so listeners see the new URL before ImageSource
                // changes. If the download fails, ImageSource keeps its previous path.
                DownloadImage(picture);
            }
        }

        private string imageSource;
        /// <summary>
        /// 图片Source
        /// </summary>
        public string ImageSource
        {
            get { return imageSource; }
            set
            {
                if (string.Equals(imageSource, value)) return;
                imageSource = value;
                NotifyOfPropertyChange("ImageSource");
            }
        }

        private int sort;
        /// <summary>
        /// 顺序
        /// </summary>
        public int Sort
        {
            get { return sort; }
            set
            {
                if (sort == value) return;
                sort = value;
                NotifyOfPropertyChange("Sort");
            }
        }


        private int stayTime;
        /// <summary>
        /// 停留时长
        /// </summary>
        public int StayTime
        {
            get { return stayTime; }
            set
            {
                if (stayTime == value) return;
                stayTime = value;
                NotifyOfPropertyChange("StayTime");
            }
        }


        private int clicks;
        /// <summary>
        /// 点击量
        /// </summary>
        public int Clicks
        {
            get { return clicks; }
            set
            {
                if (clicks == value) return;
                clicks = value;
                NotifyOfPropertyChange("Clicks");
            }
        }

        public void DownloadImage(string url)
        {
            // A null or empty URL leaves ImageSource as it was and creates no folder.
            if (String.IsNullOrEmpty(url))
                return;
            // The path is built from the current working directory, not the executable folder, so
            // it moves if the working directory changes.
            var dir = Directory.GetCurrentDirectory() + "\\Resource\\Advertising";
            if (!Directory.Exists(dir))
                Directory.CreateDirectory(dir);
            // The millisecond timestamp and a unique suffix give a new name for each download, so
            // nothing here overwrites or removes earlier files. The name always ends in .png,
            // whatever the image format is.
            var fileName = dir + "\\" + DateTime.Now.ToString("yyyyMMddHHmmssfff") + "_" + Guid.NewGuid().ToString("N") + ".png";
            // ImageSource is set only when the download reports true.
            if (HttpHelper.HttpDownload(url, fileName))
                ImageSource = fileName;
        }
    }
}
