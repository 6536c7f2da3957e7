namespace dravoLia.Lite.ViewModels.Setting.UpdateFW
{
    /// <summary>
    /// 升级库发给消息窗口的消息
    /// </summary>
    public enum MSG
    {
        MSG_ISPALLDONE = FWUpdateLCD3API.WM_USER_ENABLE_BUTTON,
        MSG_INFORMATION = FWUpdateLCD3API.WM_USER_SEND_MESSAGE,
        MSG_PROGRESSSTATUS = FWUpdateLCD3API.WM_USER_SEND_MESSAGE_PERCENT,
        MSG_VERIFYERROR = FWUpdateLCD3API.WM_USER_SEND_MESSAGE_PERCENT + 1
    }
}
