/*
 * Carries a forecast-FPS query and signs it. CreateSign joins five of the fields and a fixed key
 * into one string, removes all spaces and stores the lowercase SHA-256 hex of the result in sign.
 * Call it after those five fields are set, because later changes leave sign stale. page, pageSize
 * and gameName are not part of the signature.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace torveNex.Web.nordeTiaServer.GanePP
{
    public class FPSInfo
    {
         
        /// <summary>
        /// 渠道key
        /// </summary>
        public string appKey { get; set; }
        /// <summary>
        /// 时间戳（13位值）
        /// </summary>
        public long timestamp { get; set; }
        /// <summary>
        /// CPU类型
        /// </summary>
        public string cpuName { get; set; }
        /// <summary>
        /// 显卡型号
        /// </summary>
        public string gpuName { get; set; }
        /// <summary>
        /// 分辨率
        /// </summary>
        public int resolution { get; set; }
        /// <summary>
        /// 签名
        /// </summary>
        public string sign { get; set; }
        /// <summary>
        /// page has no initializer, so it stays 0 until it is set.
        /// </summary>
        public int page { get; set; }
        /// <summary>
        /// 30tops标准参数，默认为10
        /// </summary>
        public int pageSize { get; set; }=10;
        /// <summary>
        /// 游戏名称
        /// </summary>
        public string gameName { get; set; }
        /// <summary>
        /// 时间戳方法生成签名规则
        /// </summary>
        public void CreateSign()
        {
            string appKey1 = "appKey";
            string timestamp1 = "timestamp";
            string cpuName1 = "cpuName";
            string gpuName1 = "gpuName";
            string resolution1 = "resolution";
            string appkey = "YOUR_APP_SECRET";
            // The order is fixed: appKey, cpuName, gpuName, resolution, timestamp, then the
            // constant. For example, appKey "a", cpuName "i5 12400", gpuName "RTX 3060",
            // resolution 1080 and timestamp 5 become
            // "appKey=acpuName=i512400gpuName=RTX3060resolution=1080timestamp=5" followed by the
            // constant once spaces are removed.
            string v = appKey1 + "=" + this.appKey + cpuName1 + "=" + this.cpuName + gpuName1 + "=" + this.gpuName + resolution1 + "=" + this.resolution + timestamp1 + "=" + this.timestamp + appkey;
            //去空格
            v = v.Replace(" ", "");
            this.sign = sha256(v);
        }

        public string sha256(string data)
        {
            byte[] v    = Encoding.UTF8.GetBytes(data);
            byte[] hash;
            using (SHA256 hasher = SHA256.Create()) hash = hasher.ComputeHash(v);
            StringBuilder hashBuilder = new StringBuilder();
            for (int i = 0; i < hash.Length; i++)
            {
                // X2 gives two uppercase hex digits per byte, which are then lowered, so byte 10
                // becomes "0a" and the 32-byte digest becomes a 64-character string.
                hashBuilder.Append(hash[i].ToString("X2").ToLower());
            }
            return hashBuilder.ToString();
        }
    }
}
