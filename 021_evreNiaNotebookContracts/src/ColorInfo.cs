/*
 * Holds the display text for one selectable color, plus two colors: the value meant for the
 * hardware register and the value meant for the SDK. The three constructors fill both colors, only
 * the hardware color, or nothing.
 */
using System.Drawing;

namespace evreNia.Notebook.Contracts
{
    /// <summary>
    /// 颜色对应配置（给UI做支持判断）
    /// </summary>
    public class ColorInfo
    {
        public ColorInfo(string text, Color color, Color sdkColor)
        {
            Text = text;
            Color = color;
            SDKColor = sdkColor;
        }

        /// <summary>
        /// With this overload, SDKColor keeps default(Color), which equals Color.Empty.
        /// </summary>
        public ColorInfo(string text, Color color)
        {
            Text = text;
            Color = color;
        }

        public ColorInfo()
        {
        }

        public string Text { get; set; }

        /// <summary>
        /// 硬件寄存器对应的颜色值
        /// </summary>
        public Color Color { get; set; }

        /// <summary>
        /// SDK对应的颜色值
        /// </summary>
        public Color SDKColor { get; set; }
    }
}
