/*
 * Names three progress states: Download, Downloading and Open, numbered 0 to 2.
 */
namespace dravoLia.Lite.BindingModels
{
    public enum ProgressType
    {
        Download,
        Downloading,
        Open
    }
}
