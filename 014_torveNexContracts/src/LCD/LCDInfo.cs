/*
 * Base display info with its chip version, plus the upload status struct.
 */
using evreNia.Contracts.LCD;

namespace torveNex.Contracts.LCD
{
    public class LCDInfo
    {
        public LCD_IC_VERSION LCD_IC_VERSION
        {
            get; set;
        }
    }


    /// <summary>
    /// A default value has UploadResult 0, which the codes below read as success, and UploadPercent
    /// 0.
    /// </summary>
    public struct UploadResultInfo
    {
        //0 Success
        //1 Failed
        //2 Uploading
        //3 Not Upload
        public int UploadResult
        {
            get;set;
        }

        public int UploadPercent
        {
            get;set;
        }
    }
}
