namespace torveNex.Contracts.LCD
{
    public class CusImage
    {
        public string Name
        {
            get;set;
        }
        public string ThumbnailPath
        {
            get;set;
        }
        public bool IsAnimation
        {
            get;set;
        }
        /// <summary>
        /// The app's loaded thumbnail (a WPF image source); left empty by the configs.
        /// </summary>
        public object ThumbnailPathImgSource
        {
            get;set;
        }
    }
}
