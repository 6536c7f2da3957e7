namespace torveNex.App.Controls
{
    /// <summary>
    /// 速度改变触发事件
    /// </summary>
    public delegate void SpeedChangedDelegate(object sender, SpeedEventArgs eventArgs);
}
