/*
 * The update check: asks the update server about this version (ConstConfig.UpdateSetting). A new
 * version that can be updated starts the updater next to the program, or, with no updater there,
 * the update page downloads and starts the new version's installer; one that cannot be updated
 * points to the website (the update message page); a manual check with nothing new, or whose
 * answer is missing or an error, says so. The check date is kept in NormalConfig.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using torveNex.ConfigManager;
using torveNex.Web.Update;
using Stylet;
using torveNex.App.ViewModels;
using torveNex.App.ViewModels.Update;
using torveNex.Web.nordeTiaServer;

namespace torveNex.App
{
    public class Update : IUpdate
    {
        private readonly IWindowManager windowManager;
        private readonly IUpdateApi updateApi;
        private readonly IConfigManager<NormalConfig> configManager;
        private readonly IiGameServerClient serverClient;
        private bool isChecking;

        public Update(IWindowManager windowManager, IUpdateApi updateApi, IConfigManager<NormalConfig> configManager, IiGameServerClient serverClient)
        {
            this.windowManager = windowManager;
            this.updateApi = updateApi;
            this.configManager = configManager;
            this.serverClient = serverClient;
        }

        public void CheckUpdate(bool isManual = false)
        {
            CheckUpdateAsync(isManual).GetAwaiter().GetResult();
        }

        /// <summary>What the check decided: Updater (the updater was started), Installer (the update page took over), WebSite, Latest or Failed.</summary>
        public async Task<string> CheckUpdateAsync(bool isManual)
        {
            if (isChecking)
                return null;
            isChecking = true;
            try
            {
                configManager.Config.LastCheckUpdateDate = DateTime.Today.ToString("yyyy/MM/dd");
                configManager.SaveConfig();
                var info = await updateApi.GetUpdateInfo(ConstConfig.UpdateSetting._APPID_, ConstConfig.AppVersion).ConfigureAwait(false);
                if (info == null || info.Code != UpdateCode.OK)
                {
                    if (isManual)
                        Show(info == null ? Language.Update_MS0011 : Language.Update_MS0006 + (int)info.Code + " " + info.Message);
                    return "Failed";
                }
                if (!info.HaseNewVersion)
                {
                    if (isManual)
                        Show(Language.Update_MS0005);
                    return "Latest";
                }
                if (!info.CanUpdate)
                {
                    Execute.OnUIThreadSync(() => windowManager.ShowDialog(new UpdateMessageBoxViewModel
                    {
                        Text = Language.Update_MS0008 + info.NewVersion,
                        IsUpdate = true,
                        WebSite = info.AppWebSite
                    }));
                    return "WebSite";
                }
                if (!File.Exists(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, ConstConfig.UpdateSetting._UpdateExeName_)))
                {
                    Execute.OnUIThreadSync(() => windowManager.ShowDialog(new UpdateViewModel(serverClient)));
                    return "Installer";
                }
                try
                {
                    Process.Start(new ProcessStartInfo
                    {
                        FileName = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, ConstConfig.UpdateSetting._UpdateExeName_),
                        Arguments = ConstConfig.UpdateSetting._UpdateID_ + " " + ConstConfig.AppVersion,
                        UseShellExecute = true
                    });
                    return "Updater";
                }
                catch (Exception ex)
                {
                    Show(Language.Update_MS0001 + Language.Update_MS0002 + ex.Message);
                    return "Failed";
                }
            }
            finally
            {
                isChecking = false;
            }
        }

        private void Show(string text)
        {
            Execute.OnUIThreadSync(() => windowManager.ShowMessageBoxEx(text, ""));
        }
    }
}
