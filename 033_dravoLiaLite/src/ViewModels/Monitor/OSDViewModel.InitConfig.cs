/*
 * First load of the overlay: the saved settings, position and mouse capture included, go through
 * LoadConifg, the same path as a settings message.
 */
using dravoLia.Lite.BindingModels;
using dravoLia.Lite.EventMessages;

namespace dravoLia.Lite.ViewModels.Monitor
{
	public partial class OSDViewModel
	{
		private void InitConfig()
		{
			var config = this.configManager.Config;
			this.LoadConifg(new OsdSettingEventMessage
			{
				OsdSetting = new OsdSettingBindingModels
				{
					BackgroundOpacity = config.BackgroundOpacity,
					FontColor = config.FontColor.ToColor(),
					FontFamily = config.FontFamily,
					FontSize = config.FontSize,
					IsShowCpuInfo = config.IsShowCpuInfo,
					IsShowGameInfo = config.IsShowGameInfo,
					IsShowGpuInfo = config.IsShowGpuInfo,
					IsShowOSD = config.IsShowOSD,
					OsdBackground = config.OsdBackground.ToColor(),
					WindowScale = config.WindowScale,
					OSDModelIndex = config.OSDModelIndex,
					IsOpenEffects = config.IsOpenEffects,
					OsdModelBackgroundOpacity = config.OsdModelBackgroundOpacity,
					SkinSelectedIndex = config.SkinSelectedIndex,
					PureModeSelectedIndex = config.PureModeSelectedIndex,
					IsOpenGameTitle = config.IsOpenGameTitle,
					IsCaptureMouse = config.IsCaptureMouse,
					ScreenLeft = config.ScreenLeft,
					ScreenTop = config.ScreenTop
				}
			});
		}
	}
}
