namespace evreNia.Notebook.Contracts
{
    /// <summary>
    /// 灯效选项
    /// </summary>
    public class AuraOption
    {
        /// <summary>
        /// 灯效类型
        /// </summary>
        public EnumAura Aura { get; set; }

        /// <summary>
        /// 显示文本
        /// </summary>
        public string Text { get; set; }
    }
}
