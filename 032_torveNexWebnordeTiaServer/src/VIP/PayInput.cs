using System;

namespace torveNex.Web.nordeTiaServer.VIP
{
    public class RechargeOrderInput
    {
        public string UserId { get; set; }
        public string PayMethod { get; set; }
        public int RechargeMonths { get; set; }
        public string Remarks { get; set; }
    }

    public class RechargeOrderOut
    {
        public string OrderNo { get; set; }
    }

    public class PayInput
    {
        public string OrderNo { get; set; }
        public string UserId { get; set; }
    }

    public class PayOut
    {
        public string QrCode { get; set; }
    }

    /// <summary>
    /// 会员服务说明
    /// </summary>
    public class ServiceNotDto
    {
        public string Id { get; set; }
        public string Title { get; set; }
        public int ServiceType { get; set; }
        public string ServiceTypeText { get; set; }
        public string Remarks { get; set; }
        public string Description { get; set; }
        public int Sort { get; set; }
        public DateTime CreatedTime { get; set; }
    }
}
