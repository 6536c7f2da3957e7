/*
 * Declares the data kinds a control can show and the icon kinds for a device enable box. It also
 * declares two sender-plus-arguments delegates for fan curve and picture editor changes.
 */
namespace torveNex.App.Controls
{
    public enum DataType
    {
        FPS,
        RAM,
        CPU,
        CPUTem,
        GPU,
        GPUTem,
        GPUMemory
    }

    public enum DeviceEnableCheckBoxIconKind
    {
        Speaker,
        Microphone,
        Custom
    }


    public delegate void NoteBookCurveChangedDelegate(object sender, NoteBookFanCurveEventArgs eventArgs);

    public delegate void PictureEditordelegate(object sender, PictureEditorEventArgs eventArgs);
}
