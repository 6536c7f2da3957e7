/*
 * The update check: asks the update server about this version (ConstConfig.UpdateSetting). A new
 * version that can be updated starts the updater next to the program; one that cannot points to
 * the website; a manual check with nothing new says so. The check date is kept in NormalConfig.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using torveNex.ConfigManager;
using torveNex.Web.Update;
using Stylet;
using torveNex.App.ViewModels;

namespace torveNex.App
{
    public class Update : IUpdate
    {
        private readonly IWindowManager windowManager;
        private readonly IUpdateApi updateApi;
        private readonly IConfigManager<NormalConfig> configManager;
        private bool isChecking;

        public Update(IWindowManager windowManager, IUpdateApi updateApi, IConfigManager<NormalConfig> configManager)
        {
            this.windowManager = windowManager;
            this.updateApi = updateApi;
            this.configManager = configManager;
        }

        public void CheckUpdate(bool isManual = false)
        {
            CheckUpdateAsync(isManual).GetAwaiter().GetResult();
        }

        /// <summary>What the check decided: Updater (the updater was started), WebSite, Latest or Failed.</summary>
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
                    return "Failed";
                if (!info.HaseNewVersion)
                {
                    if (isManual)
                        Show(Language.Update_MS0005);
                    return "Latest";
                }
                if (!info.CanUpdate)
                {
                    Show(Language.Update_MS0003 + info.AppWebSite + Language.Update_MS0004);
                    return "WebSite";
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
