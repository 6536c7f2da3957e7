namespace torveNex.App.Controls
{
    /// <summary>
    /// 触发色相值变更事件
    /// </summary>
    public delegate void HueChangedDelegate(double value);
}
