/*
 * Describes one device placed in a lighting layout: string Id and index, stroke and brush colours,
 * device type, LED kind and count, coordinate data and model name, plus whether it joins the
 * background device list. Unlike the config classes it does not implement IConfig.
 */
using evreNia.Contracts;
using evreNia.Contracts.LCD;
using evreNia.Contracts.LED;
using System.Collections.Generic;

namespace torveNex.ConfigManager.Configs
{
    /// <summary>
    /// Both colours default to R 0, G 250, B 154, each built fresh per instance, and
    /// CoordinateDatas starts null though marked required.
    /// </summary>
    public class SpaceLightModel
    {
        /// <summary>
        /// PC90随意字符串（必）
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// 索引（必）
        /// </summary>
        public int Index { get; set; }

        /// <summary>
        /// 描边（非必）
        /// </summary>
        public Color StrokeColor { get; set; } = new Color()
        {
            R = 0,
            G = 250,
            B = 154,
        };

        /// <summary>
        /// 画刷颜色（非必）
        /// </summary>
        public Color StrokeBrush { get; set; } = new Color()
        {
            R = 0,
            G = 250,
            B = 154,
        };

        /// <summary>
        /// 设备类型
        /// </summary>
        public evreNia_DeviceType DeviceType { get; set; }

        /// <summary>
        /// 灯的类型（必选）
        /// </summary>
        public int LEDSort { get; set; }

        /// <summary>
        /// 当前设备灯效数量（必选）
        /// </summary>
        public int LEDCount { get; set; }

        /// <summary>
        /// 灯效（必选）
        /// </summary>
        public List<CoordinateData> CoordinateDatas { get; set; }

        /// <summary>
        /// 设备型号（非必选）
        /// </summary>
        public string EquipmentName { get; set; }

        /// <summary>
        /// 是否加入背景设备列表
        /// </summary>
        public bool IsJoin { get; set; }
    }
}
