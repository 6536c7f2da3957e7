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
    }
}
