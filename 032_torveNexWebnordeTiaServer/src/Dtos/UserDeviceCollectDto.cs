using System;

namespace torveNex.Web.nordeTiaServer.Dtos
{
    /// <summary>
    /// 产品采集
    /// </summary>
    public class UserDeviceCollectDto
    {
        /// <summary>
        /// 设备类型(0:笔记本电脑，1:显示器，2:主板，3:CPU，4:内存条,5:显卡,6:液晶屏)
        /// </summary>
        public int DeviceType { get; set; }
        /// <summary>
        /// 产品名称
        /// </summary>
        public string ProductName { get; set; }
        /// <summary>
        /// 产品规格
        /// </summary>
        public string ProductStandard { get; set; }
        /// <summary>
        /// 产品型号
        /// </summary>
        public string ProductModel { get; set; }
        /// <summary>
        /// 出厂日期
        /// </summary>
        public string ProductTime { get; set; }
        /// <summary>
        /// 唯一编码(标识、SN、MAC地址、附属PID、附属SN)
        /// </summary>
        public string Sn { get; set; }
        /// <summary>
        /// 是否收藏
        /// </summary>
        public bool IsKeep { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        public string Remarks { get; set; }
        /// <summary>
        /// 创建日期
        /// </summary>
        public DateTime CreatedTime { get; set; }
        /// <summary>
        /// 客户等级
        /// </summary>
        public string CustomerLevel { get; set; }
        /// <summary>
        /// 基础服务费截止日期
        /// </summary>
        public DateTime? BaseServiceFeeEndTime { get; set; }
    }
}
