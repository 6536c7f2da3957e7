/*
 * Agreement dialog whose choice is left in IsSign: OK sets it true, Close sets it false, and both
 * close the dialog so the opener can read it.
 */
namespace dravoLia.Lite.ViewModels.Setting.Login
{
    using dravoLia.Lite.BindingModels;
    using dravoLia.Lite.Utils;
    using Stylet;

    /// <summary>
    /// 使用者协议.
    /// </summary>
    public class ProtocolViewModel : Screen
    {
        public bool IsSign;
        public void Close()
        {
            IsSign = false;
            this.RequestClose();
        }

        public void OK()
        {
            IsSign = true;
            this.RequestClose();
        }
    }
}
