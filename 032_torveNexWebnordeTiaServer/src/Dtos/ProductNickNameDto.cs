using System;

namespace torveNex.Web.nordeTiaServer.Dtos
{
    /// <summary>
    /// 昵称
    /// </summary>
    public class ProductNickNameDto
    {
        /// <summary>
        /// Id
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// 产品名称
        /// </summary>
        public string ProductName { get; set; }

        /// <summary>
        /// 产品识别Id
        /// </summary>
        public string ProductIdentifyId { get; set; }

        /// <summary>
        /// 产品类型
        /// </summary>
        public string ProductType { get; set; }

        /// <summary>
        /// 发光红度
        /// </summary>
        public float RgbRed { get; set; }
        /// <summary>
        /// 发光绿度
        /// </summary>
        public float RgbGreen { get; set; }  
        /// <summary>
        /// 发光蓝度
        /// </summary>
        public float RgbBlue { get; set; }

        /// <summary>
        /// 昵称
        /// </summary>
        public string ProductNickName { get; set; }

        /// <summary>
        /// 昵称/英文
        /// </summary>
        public string ProductNickNameEn { get; set; }

        /// <summary>
        /// 昵称/韩文
        /// </summary>
        public string ProductNickNameKr { get; set; }

        /// <summary>
        /// 所属昵称
        /// </summary>
        public string ProductSubjection { get; set; }

        /// <summary>
        /// 所属昵称/英文
        /// </summary>
        public string ProductSubjectionEn { get; set; }
        /// <summary>
        /// 所属昵称/韩文
        /// </summary>
        public string ProductSubjectionKr { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string Remarks { get; set; }
        /// <summary>
        /// 描述
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// 创建日期
        /// </summary>
        public DateTime CreatedTime { get; set; }
    }
}
