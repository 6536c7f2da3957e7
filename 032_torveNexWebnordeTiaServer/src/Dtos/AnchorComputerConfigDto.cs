/*
 * Describes one streamer PC build: a series name, promotional images, and for each hardware
 * category a list of LiveProductModel options with name, price and source. FileModel is a plain
 * name and URL pair. LiveProductModel splits its Source text whenever Source is set, into Source1
 * with any reference-only note removed and Source2 holding that note.
 */
using System.Collections.Generic;

namespace torveNex.Web.nordeTiaServer.Dtos
{
    /// <summary>
    /// 主播机器配置
    /// </summary>
    public class AnchorComputerConfigDto
    {
        /// <summary>
        /// 产品系列名称
        /// </summary>
        public string AnchorSerialNo { get; set; }

        /// <summary>
        /// 宣传图
        /// </summary>
        public List<FileModel> Advertise { get; set; }

        /// <summary>
        /// CPU
        /// </summary>
        public List<LiveProductModel> Cpu { get; set; }

        /// <summary>
        /// 主板
        /// </summary>
        public List<LiveProductModel> MainBoard { get; set; }

        /// <summary>
        /// 散热器
        /// </summary>
        public List<LiveProductModel> HeatDissipation { get; set; }

        /// <summary>
        /// 显卡
        /// </summary>
        public List<LiveProductModel> GraphicsCard { get; set; }

        /// <summary>
        /// 内存条
        /// </summary>
        public List<LiveProductModel> Dram { get; set; }

        /// <summary>
        /// 硬盘
        /// </summary>
        public List<LiveProductModel> Disk { get; set; }

        /// <summary>
        /// 电源
        /// </summary>
        public List<LiveProductModel> PowerSupply { get; set; }

        /// <summary>
        /// 机箱
        /// </summary>
        public List<LiveProductModel> Crate { get; set; }

        /// <summary>
        /// 风扇
        /// </summary>
        public List<LiveProductModel> Fan { get; set; }

        /// <summary>
        /// 显示器
        /// </summary>
        public List<LiveProductModel> Monitor { get; set; }

        /// <summary>
        /// 配件
        /// </summary>
        public List<LiveProductModel> Fittings { get; set; }

    }

    /// <summary>
    /// One selectable part in a build; assigning Source keeps Source1 and Source2 in step with it.
    /// </summary>
    public class LiveProductModel
    {
        /// <summary>
        /// Backing field for Source; Source1 and Source2 are derived from it on every non-null
        /// assignment.
        /// </summary>
        private string source;
        /// <summary>
        /// 自增Id
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// 产品类别
        /// </summary>
        public string ProductClass { get; set; }

        /// <summary>
        /// 选配信息--名称
        /// </summary>
        public string ProductName { get; set; }

        /// <summary>
        /// 选配信息--价格
        /// </summary>
        public decimal SalesPrice { get; set; }

        /// <summary>
        /// 来源
        /// </summary>
        public string Source
        {
            get => source; set
            {
                source = value;
                // Assigning null clears source but leaves Source1 and Source2 holding whatever the
                // previous assignment produced.
                if (value != null)
                {
                    // Two spellings of the note are recognised and the first match wins, so text
                    // containing both loses only the first, and Source2 is set to it.
                    if (value.Contains("（仅限参考）"))
                    {
                        // Replace removes every occurrence, so "Store A（仅限参考）" gives Source1
                        // "Store A" and Source2 the note.
                        Source1 = value.Replace("（仅限参考）", "");
                        Source2 = "（仅限参考）";
                    }
                    else if (value.Contains("（仅供参考）"))
                    {
                        Source1 = value.Replace("（仅供参考）", "");
                        Source2 = "（仅供参考）";
                    }
                    else
                    {
                        // The getter already returns the new value because the field was assigned
                        // first; without a note, Source2 is reset to null.
                        Source1 = Source;
                        Source2 = null;
                    }
                }
            }
        }

        /// <summary>
        /// 来源
        /// </summary>
        public string Source1 { get; set; }

        /// <summary>
        /// 来源
        /// </summary>
        public string Source2 { get; set; }

    }


    /// <summary>
    /// 获取FileModel
    /// </summary>
    public class FileModel
    {
        /// <summary>
        /// 名称
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// 链接
        /// </summary>
        public string Url { get; set; }
    }
}
