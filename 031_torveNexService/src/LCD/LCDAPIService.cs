using Castle.Core.Logging;
using evreNia.Contracts.LCD;
using evreNia.LCD.CSharp;
using evreNia.NVAPI.CSharp;
using torveNex.ConfigManager;
using System;
using System.Collections.Generic;

namespace torveNex.Service.LCD
{
	/// <summary>
	/// 034's LCD API; the service also loads the LCD5A panels on the cards and the panels on serial
	/// ports.
	/// </summary>
	public class LCDAPIService : dravoLia.Lite.Service.LCD.LCDAPIService
	{
		/// <summary>Raised at the end of each Load (the service's start, or the app re-initialising it over the pipe), with the new panels in place.</summary>
		public event Action DevicesLoaded;

		public LCDAPIService(ILoggerFactory loggerFactory, IConfigManagerFactory configManagerFactory, IConfigManager<RegConfig> regConfigManager)
			: base(loggerFactory, configManagerFactory, regConfigManager)
		{
		}

		protected override void LoadOtherDevices(List<NvCard> cards)
		{
			//加载LCD5A
			if (cards != null)
			{
				foreach (var card in cards)
				{
					if (LCD5ACore.ExistLCD5A(card))
					{
						logger.Info(card.ID + "设备检测到LCD5A");
						LCDDevices.Add(card.ID, new LCD5A(card.GPUHandle, LogCallbackFun));
					}
				}
			}
			foreach (var com in LCDCoreBase.ExistLCD_GeneralCOM(LogCallbackFun))
			{
				logger.Info(com.ComPortName + "检测到" + com.LCDVersion.ToString());
				if (com.LCDVersion == LCD_IC_VERSION.LCDMboard1)
				{
					LCDDevices.Add(com.ComPortName, new LCDMboard1(com.ComPortName, LogCallbackFun));
				}
				else
				{
					LCDDevices.Add(com.ComPortName, new LCD5A(com.ComPortName, LogCallbackFun));
				}
			}
			DevicesLoaded?.Invoke();
		}
	}
}
