/*
 * Notebook device model whose constructor turns global lighting and LED support off.
 */
using torveNex.App.ViewModels.HardwareControl1.Base;

namespace torveNex.App.ViewModels.HardwareControl1
{
    public class NotebookBaseDevice: BaseDevice
    {
        public NotebookBaseDevice()
        {
            this.IsGlobalLighting = false;
            this.IsSupportLED = false;
        }


    }
}
