/*
 * Lists client resource kinds with explicit values 0 to 13 and Other at 99, plus download states
 * and normal image kinds. A DownloadType enum also exists in the Shell namespace, so code
 * importing both must qualify the name.
 */
namespace torveNex.App.Utils
{
    public enum ClientResourceEnum
    {
        Unknown = 0,
        LCD = 1,
        MboardImage = 2,
        GPUImage = 3,
        MEMImage = 4,
        NoteBookImage = 5,
        ClientBackgournd = 6,
        NormalImage = 7,
        ControlBoxImage = 8,
        KeyboardImage = 9,
        EarphoneImage = 10,
        NotebookWaterCoolingImage = 11,
        PowerSupplyImage = 12,
        USBLED = 13,
        Other = 99
    }

    public enum DownloadType
    {
        None,
        Downloading,
        Downloaded
    }

    public enum NormalImageType
    {
        Computer,
        Earphone,
        Keyboard
    }
}
