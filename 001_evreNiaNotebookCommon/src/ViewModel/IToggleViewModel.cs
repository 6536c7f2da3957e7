namespace evreNia.Notebook.Common.ViewModel
{
    /// <summary>
    /// 所有开关控件 ViewModel 必须实现的统一接口
    /// </summary>
    public interface IToggleViewModel
    {
        /// <summary>特性是否支持</summary>
        bool IsSupported { get; }

        /// <summary>开关状态</summary>
        bool IsOn { get; set; }

        /// <summary>标题文本</summary>
        string TitleText { get; }

    }
}
