/*
 * Provides one creation method per screen: splash, lighting, device, settings, system info,
 * monitor, two firmware update pages, and the overlay with its settings. Callers obtain these view
 * models through the factory without constructing them.
 */
using torveNex.App.ViewModels;
using torveNex.App.ViewModels.UpdateFW;

namespace torveNex.App
{
    public interface IViewModelFactory
    {
        SplashViewModel CreateSplashViewModel();

        GlobalLightingViewModel CreateGlobalLightingViewModel();

        DeviceViewModel CreateDeviceViewModel();

        SettingViewModel CreateSettingViewModel();

        SystemInfoViewModel CreateSystemInfoViewModel();

        MonitorViewModel CreateMonitorViewModel();

        LCD3UpdateViewModel CreateLCD3UpdateViewModel();

        LEDUpdateViewModel CreateLEDUpdateViewModel();

        OSDViewModel CreateOSDViewModel();

        OSDSettingViewModel CreateOSDSettingViewModel();

        // Gallery, wallpapers, game field, game log and taskbar monitor
        ViewModels.Background.WallpaperViewModel CreateWallpaperViewModel();

        ViewModels.Background.BackgroundViewModel CreateBackgroundViewModel();

        ViewModels.Background.WallpaperAddViewModel CreateWallpaperAddViewModel();

        ViewModels.GameField.GameFPSViewModel CreateGameFPSViewModel();

        ViewModels.MonitorLog.ConfigurationListViewModel CreateConfigurationListViewModel();

        GameLogViewModel CreateGameLogViewModel();

        ViewModels.MonitorLog.TaskbarViewModel CreateTaskbarViewModel();
        // account, player club, AI and setting pages
        ViewModels.Login.LoginPageViewModel CreateLoginPageViewModel();

        ViewModels.Login.LoginViewModel CreateLoginViewModel();

        ViewModels.Login.WeChatLoginViewModel CreateWeChatLoginViewModel();

        ViewModels.Login.LoginEmailViewModel CreateLoginEmailViewModel();

        ViewModels.Login.RegisterEmailViewModel CreateRegisterEmailViewModel();

        ViewModels.Login.ProtocolViewModel CreateProtocolViewModel();

        ViewModels.Login.HeadPortraitsViewModel CreateHeadPortraitsViewModel();

        ViewModels.PlayerClub.MyCollectionViewModel CreateMyCollectionViewModel();

        ViewModels.PlayerClub.SNCodeRecordViewModel CreateSNCodeRecordViewModel();

        ViewModels.PlayerClub.ForumViewModel CreateForumViewModel();

        ViewModels.PlayerClub.JigsawViewModel CreateJigsawViewModel();

        ViewModels.PlayerClub.Jigsaw.LotteryViewModel CreateLotteryViewModel();

        ViewModels.PlayerClub.Forum.MyPostViewModel CreateMyPostViewModel();

        ViewModels.PlayerClub.Forum.ReplyViewModel CreateReplyViewModel();

        ViewModels.PlayerClub.Forum.LikeViewModel CreateLikeViewModel();

        ViewModels.PlayerClub.Forum.MyLikeViewModel CreateMyLikeViewModel();

        ViewModels.Setting.AIAssistantViewModel CreateAIAssistantViewModel();

        ViewModels.Setting.AIHeadPortraitViewModel CreateAIHeadPortraitViewModel();

        ViewModels.Setting.AI.AIFileViewModel CreateAIFileView();
        // notebook pages (HardwareControl1)
        ViewModels.HardwareControl1.Device.NoteBook.NotebookViewModel CreateNotebookViewModel();

        ViewModels.HardwareControl1.Device.NoteBook.NotebookWaterCoolingViewModel CreateNotebookWaterCoolingViewModel();

        ViewModels.HardwareControl1.AIComputingPower.AIMessageBoxViewModel CreateAIMessageBoxViewModel();

        // Hardware screens (other versions' device pages)
        ViewModels.HardwareControl1.Device.AccessEquipment.Sentry_26ViewModel CreateSentry_26ViewModel();

        ViewModels.HardwareControl1.Device.GlobalLighting.SpaceLight.SpaceLightViewModel CreateSpaceLightViewModel();

        ViewModels.HardwareControl1.Device.DeviceDetector CreateAllDeviceViewModel();
    }
}
