using Castle.Core.Logging;
using evreNia.Contracts.LCD;
using evreNia.LCD.CSharp;
using torveNex.Contracts.LCD;

namespace torveNex.Service.LCD
{
    public class LCD1APIService : ILCD1APIService
    {
        private ILogger logger;
        private ILCD1 LCD1;

        public LCD1APIService(ILCD1 lcd1, ILoggerFactory loggerFactory)
        {
            this.logger = loggerFactory.Create(this.GetType());
            this.LCD1 = lcd1;
        }
        public void Enable(bool enable)
        {
            this.logger.Info("设置LCD开启状态：" + enable.ToString());
            this.LCD1.Enabled = enable;
        }

        public void SetSwitchSetting(bool isAuto, int switchTime)
        {
            this.logger.Info("设置LCD切换配置：自动切换" + isAuto.ToString() + " 切换时间" + switchTime.ToString() + "s");
            if (switchTime < 1)
            {
                switchTime = 1;
            }
            this.LCD1.SwitchTime = switchTime * 1000;
            this.LCD1.AutoSwitching = isAuto;
        }

        public void SetCurrentDisplayMode(LCD1DisplayMode displayMode)
        {
           
            this.logger.Info("设置LCD显示模式：" + displayMode.ToString());
            this.LCD1.CurrentDisplayMode = displayMode;
        }
      

    }
}
