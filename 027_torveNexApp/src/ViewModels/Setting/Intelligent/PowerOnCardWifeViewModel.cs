/*
 * Shows the Wi-Fi networks seen by the selected power-on card, lets the user join or leave one,
 * and remembers the passwords of joined networks in a persisted WifiConfig. The first time the
 * view loads, InitConfig copies the saved entries into LinkWifis. Every load then runs LoadWiFi,
 * which scans in the background and rebuilds Wifis on the UI thread, filling in saved passwords by
 * SSID. LinkWifi and UnLinkWifi drive the card, check its state afterwards, and update WifiName,
 * LinkWifis and the config. The three background operations share one CancellationTokenSource, so
 * starting any of them cancels the one in flight, and Close and OnClose cancel and dispose it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Management.Automation;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using evreNia.Contracts.PowerOnCard;
using torveNex.App.BindingModels;
using torveNex.ConfigManager;
using torveNex.ConfigManager.Configs;
using torveNex.Contracts;
using torveNex.Utils;
using MvvmDialogs;
using Stylet;
using ENCRYPTION = evreNia.Contracts.PowerOnCard.WIFI_ecn;


namespace torveNex.App.ViewModels.Setting.Intelligent
{
    /// <summary>
    /// Screen bound to the card's Wi-Fi page; the view calls LinkWifi, UnLinkWifi,
    /// WIFISelectionChanged and Close, and binds to Wifis, SelectedWIFI, WifiName and Loading.
    /// </summary>
    public class PowerOnCardWifeViewModel : Screen
    {
        /// <summary>
        /// List shown in the view. Once it exists it is cleared and refilled rather than replaced,
        /// so the view's binding keeps the same collection instance.
        /// </summary>
        private BindableCollection<WIFIViewModel> wifis;
        public BindableCollection<WIFIViewModel> Wifis
        {
            get => wifis;
            set
            {
                if (Equals(wifis, value))
                {
                    return;
                }

                wifis = value;
                OnPropertyChanged(nameof(Wifis));
            }
        }


        /// <summary>
        /// Remembered networks with their passwords, used as a lookup by SSID when building scan
        /// results. An entry is added after a confirmed link and removed after a failed one, and
        /// the list is written back by SaveConfig.
        /// </summary>
        public List<WIFIViewModel> LinkWifis
        {
            get => linkWifis;
            set
            {
                if (Equals(linkWifis, value))
                {
                    return;
                }

                linkWifis = value;
                OnPropertyChanged(nameof(LinkWifis));
            }
        }

        private List<WIFIViewModel> linkWifis = new List<WIFIViewModel>();
        /// <summary>
        /// Created in the constructor for the path returned by
        /// SpecialPath.GetConfigPath&lt;WifiConfig&gt;; its Config.WIFIInfos is the persisted form
        /// of LinkWifis.
        /// </summary>
        private IConfigManager<WifiConfig> ConfigManager;

        public PowerOnCardWifeViewModel(IWindowManager windowManager, PowerOnCardManage PowerOnCardManage, IConfigManagerFactory configManagerFactory)
        {
            this.PowerOnCardManage = PowerOnCardManage;
            this.windowManager = windowManager;
            ConfigManager = configManagerFactory.CreateConfigManager<WifiConfig>(SpecialPath.GetConfigPath<WifiConfig>());
        }

        private PowerOnCardManage PowerOnCardManage;
        /// <summary>
        /// Shared by LoadWiFi, LinkWifi and UnLinkWifi. Each replaces it after cancelling the
        /// previous source, so only the newest operation's token is live.
        /// </summary>
        private CancellationTokenSource _cancellationTokenSource;

        private Stylet.IWindowManager windowManager;
        private string wifiName;
        /// <summary>
        /// SSID of the network the card reports as linked, with double quotes stripped; for example
        /// a card value of "\"Home\"" becomes Home. It is also set from background tasks.
        /// </summary>
        public string WifiName
        {
            get => wifiName;
            set
            {
                if (string.Equals(wifiName, value, StringComparison.Ordinal))
                {
                    return;
                }

                wifiName = value;
                OnPropertyChanged(nameof(WifiName));
            }
        }

        /// <summary>
        /// Makes InitConfig run once per instance, so later view loads keep the in-memory LinkWifis
        /// instead of rereading the file.
        /// </summary>
        private bool Inited = false;

        private bool loading;
        public bool Loading
        {
            get => loading;
            set
            {
                if (loading == value)
                {
                    return;
                }

                loading = value;
                OnPropertyChanged(nameof(Loading));
            }
        }

        private WIFIViewModel selectedWIFI;
        public WIFIViewModel SelectedWIFI
        {
            get => selectedWIFI;
            set
            {
                if (Equals(selectedWIFI, value))
                {
                    return;
                }

                selectedWIFI = value;
                OnPropertyChanged(nameof(SelectedWIFI));
            }
        }

        /// <summary>
        /// Runs on every view load: saved networks are read only the first time, but a fresh scan
        /// is started each time.
        /// </summary>
        protected override void OnViewLoaded()
        {
            if (!Inited)
            {
                InitConfig();
                Inited = true;
            }
            LoadWiFi();
        }

        private void LoadWiFi()
        {
            // Cancels any scan, link or unlink still running before starting this scan under a new
            // token.
            _cancellationTokenSource?.Cancel();
            _cancellationTokenSource = new CancellationTokenSource();
            CancellationToken cancellationToken = _cancellationTokenSource.Token;
            Loading = true;
            Task.Run(new Func<Task>(async () =>
            {
                try
                {
                    cancellationToken.ThrowIfCancellationRequested();
                    // With no card selected or the manager not initialised, the task ends quietly;
                    // the finally block still clears Loading.
                    if (PowerOnCardManage is null || PowerOnCardManage.SelectedPowerOnCard is null) return;
                    if (!PowerOnCardManage.Inited) return;
                    // Runs synchronously on the UI thread so the old list is gone before the scan
                    // starts, and creates the collection on first use.
                    Execute.OnUIThreadSync(() =>
                    {
                        if (Wifis is not null)
                        {
                            Wifis.Clear();
                        }
                        else
                        {
                            Wifis = new BindableCollection<WIFIViewModel>();
                        }
                    });
                    // WifiName is updated only when the card reports a non-blank linked name;
                    // otherwise it keeps its previous value.
                    if (!string.IsNullOrWhiteSpace(PowerOnCardManage.SelectedPowerOnCard.WIFILinked))
                    {

                        WifiName = PowerOnCardManage.SelectedPowerOnCard.WIFILinked.Replace("\"", "");
                    }
                    List<WIFIViewModel> CopyWifi = new List<WIFIViewModel>();
                    // Short cancellable pause; if cancelled it throws OperationCanceledException,
                    // which the catch below swallows.
                    await Task.Delay(100, cancellationToken);
                    // The scan result decides whether WIFIList is read; when the scan fails, the
                    // list stays empty and no message is shown.
                    bool scanned = PowerOnCardManage.SelectedPowerOnCard.ScanWiFi();
                    cancellationToken.ThrowIfCancellationRequested();
                    if (scanned && PowerOnCardManage.SelectedPowerOnCard.WIFIList != null)
                    {
                        foreach (WIFI_Info item in PowerOnCardManage.SelectedPowerOnCard.WIFIList)
                        {
                            if (cancellationToken.IsCancellationRequested) break;
                            // Finds the saved entry for this SSID, if any, so its password can be
                            // reused.
                            WIFIViewModel wIFIViewModel = LinkWifis
                            .Where((WIFIViewModel w) => w.Ssid == item.ssid)
                            .ToList()
                            .FirstOrDefault();
                            if (wIFIViewModel is not null)
                            {
                                // When a saved network is also the one named in WifiName, it is
                                // linked again on the card with the saved password and is not
                                // added to CopyWifi, so it does not appear in the list.
                                if (!string.IsNullOrEmpty(WifiName) && string.Equals(WifiName, item.ssid, StringComparison.Ordinal))
                                {
                                    PowerOnCardManage.SelectedPowerOnCard.LinkWifi(item, wIFIViewModel.Password);
                                }
                                else
                                {
                                    // IsLook is true for any encryption other than OPEN; the saved
                                    // password is carried over so the user need not retype it.
                                    CopyWifi.Add(new WIFIViewModel()
                                    {
                                        Rssi = item.rssi,
                                        Mac = item.mac,
                                        Ssid = item.ssid,
                                        IsLook = item.ecn != ENCRYPTION.OPEN,
                                        Password = wIFIViewModel.Password
                                    });
                                }
                            }
                            else
                            {
                                CopyWifi.Add(new WIFIViewModel()
                                {
                                    Rssi = item.rssi,
                                    Mac = item.mac,
                                    Ssid = item.ssid,
                                    IsLook = item.ecn != ENCRYPTION.OPEN,
                                });
                            }
                        }
                    }
                    // Removes duplicate SSIDs, keeping one with a password where possible.
                    // OrderByDescending puts true before false and is stable, and GroupBy keeps
                    // that order, so g.First() is a passworded entry if one exists. For example,
                    // scanned Lab without a password followed by Lab with password x leaves only
                    // the Lab entry with x. Networks with passwords also move to the front of the
                    // list.
                    CopyWifi = CopyWifi
                     .OrderByDescending(s => !string.IsNullOrEmpty(s.Password))
                     .GroupBy(w => w.Ssid)
                     .Select(g => g.First())
                     .ToList();
                    cancellationToken.ThrowIfCancellationRequested();
                    // Cancellation is checked again on the UI thread because another operation may
                    // have started between the check above and this dispatch.
                    Execute.OnUIThreadSync(() =>
                    {
                        if (!cancellationToken.IsCancellationRequested)
                        {
                            Wifis.AddRange(CopyWifi);
                        }
                    });

                }
                catch (OperationCanceledException)
                {
                }
                catch (Exception ex)
                {
                    // Any other failure is shown to the user as its message text; cancellation
                    // alone shows nothing.
                    Execute.OnUIThreadSync(() =>
                    {
                        WindowManagerEx.ShowMessageBoxEx(windowManager, ex.Message, "",
                        MessageBoxButton.OK,
                        MessageBoxImage.None,
                        MessageBoxResult.None,
                        MessageBoxResult.None,
                        null,
                        null,
                        430.0);
                    });
                }
                finally
                {
                    // Runs on every exit path, including the early returns and cancellation, so
                    // the busy indicator is always cleared.
                    Execute.OnUIThreadSync(() =>
                    {
                        Loading = false;
                    });
                }

            }), cancellationToken);
        }

        /// <summary>
        /// Rebuilds LinkWifis from the saved entries. IsLook is not stored, so it keeps its default
        /// here.
        /// </summary>
        private void InitConfig()
        {
            LinkWifis.Clear();
            foreach (WIFIInfo item in ConfigManager.Config.WIFIInfos)
            {
                LinkWifis.Add(new WIFIViewModel()
                {
                    Ssid = item.Ssid,
                    Mac = item.Mac,
                    Password = item.Password,
                    Rssi = item.Rssi,
                });
            }
        }

        /// <summary>
        /// Replaces the whole saved list with a snapshot of LinkWifis and writes it out; removals
        /// therefore persist as well as additions.
        /// </summary>
        private void SaveConfig()
        {
            List<WIFIInfo> config = new List<WIFIInfo>();
            foreach (WIFIViewModel item in LinkWifis)
            {
                config.Add(new WIFIInfo()
                {
                    Ssid = item.Ssid,
                    Mac = item.Mac,
                    Password = item.Password,
                    Rssi = item.Rssi,
                });
            }
            ConfigManager.Config.WIFIInfos = config;
            ConfigManager.SaveConfig();
        }
        /// <summary>
        /// First call on a secured network with no password only selects it, hides the other
        /// password boxes and shows its own, then returns. The user types the password and calls
        /// again. A password shorter than 8 characters, for example 7, shows Intelligent_BS0045 and
        /// stops.
        /// </summary>
        public void LinkWifi(WIFIViewModel WIFIViewModel)
        {
            if (WIFIViewModel is null) return;
            if (WIFIViewModel.IsLook && string.IsNullOrWhiteSpace(WIFIViewModel.Password))
            {

                SelectedWIFI = WIFIViewModel;
                WIFISelectionChanged();
                WIFIViewModel.IsPasswordBoxVisible = true;
                return;
            }

            if (WIFIViewModel.IsLook)
            {
                if (string.IsNullOrWhiteSpace(WIFIViewModel.Password) || WIFIViewModel.Password.Length < 8)
                {
                    WindowManagerEx.ShowMessageBoxEx(windowManager, Language.Intelligent_BS0045, "",
                   MessageBoxButton.OK,
                   MessageBoxImage.None,
                   MessageBoxResult.None,
                   MessageBoxResult.None,
                   null,
                   null,
                   430.0);
                    return;
                }

            }

            // No card selected: nothing happens. A card that is not initialised:
            // Intelligent_BS0042 is shown instead.
            if (PowerOnCardManage is null || PowerOnCardManage.SelectedPowerOnCard is null) return;
            if (!PowerOnCardManage.Inited)
            {
                WindowManagerEx.ShowMessageBoxEx(windowManager, Language.Intelligent_BS0042, "",
                MessageBoxButton.OK,
                MessageBoxImage.None,
                MessageBoxResult.None,
                MessageBoxResult.None,
                null,
                null,
                430.0);
                return;
            }
            // Any current link on the card is dropped before the new one is attempted.
            if (!string.IsNullOrWhiteSpace(PowerOnCardManage.SelectedPowerOnCard.WIFILinked))
            {
                PowerOnCardManage.SelectedPowerOnCard.UnlinkWifi();
            }
            // Cancels a scan or earlier link still running, so its results cannot overwrite what
            // this link produces.
            _cancellationTokenSource?.Cancel();
            _cancellationTokenSource = new CancellationTokenSource();
            CancellationToken cancellationToken = _cancellationTokenSource.Token;
            Loading = true;
            WIFIViewModel.IsPasswordBoxVisible = false;
            // Uses the card's last scan result for this SSID. If the list is null or the SSID is
            // not in it, Intelligent_BS0043 is shown, and Loading is cleared here because no task
            // runs.
            WIFI_Info wifi_info = PowerOnCardManage.SelectedPowerOnCard.WIFIList?
            .Where(w => w.ssid == WIFIViewModel.Ssid)?.FirstOrDefault();
            if (wifi_info is null)
            {
                Loading = false;
                WindowManagerEx.ShowMessageBoxEx(windowManager, Language.Intelligent_BS0043, "",
                MessageBoxButton.OK,
                MessageBoxImage.None,
                MessageBoxResult.None,
                MessageBoxResult.None,
                null,
                null,
                430.0);
                return;
            }
            Task.Run((Func<Task>)(async () =>
            {
                try
                {
                    // Looked up before linking, so the outcome branches know whether a saved entry
                    // already exists.
                    var WIFIViewModelRemove = LinkWifis.Where(w => w.Ssid == WIFIViewModel.Ssid).FirstOrDefault();
                    // Links, then waits one second before checking the state. If cancelled during
                    // the wait the task returns, and the finally block still saves the config and
                    // clears Loading.
                    bool linkWifi = PowerOnCardManage.SelectedPowerOnCard.LinkWifi(wifi_info, WIFIViewModel.Password);
                    try
                    {
                        await Task.Delay(1000, cancellationToken);
                    }
                    catch (OperationCanceledException)
                    {
                        return;
                    }
                    if (cancellationToken.IsCancellationRequested) return;
                    if (linkWifi)
                    {
                        // GetWifiState confirms the link. If it reports false, neither the success
                        // branch nor the failure branch below runs, so no message is shown and
                        // LinkWifis is not changed.
                        linkWifi = PowerOnCardManage.GetWifiState();
                        if (linkWifi)
                        {
                            // Success also requires the card to report a linked name. A new entry
                            // is added only when none was saved for this SSID; an existing entry
                            // is left as it is.
                            if (!string.IsNullOrWhiteSpace(PowerOnCardManage.SelectedPowerOnCard.WIFILinked))
                            {
                                if (WIFIViewModelRemove is null)
                                {
                                    LinkWifis.Add(new WIFIViewModel() { Rssi = WIFIViewModel.Rssi, Password = WIFIViewModel.Password, Ssid = WIFIViewModel.Ssid });
                                }
                                WifiName = PowerOnCardManage.SelectedPowerOnCard.WIFILinked.Replace("\"", "");
                            }
                            else
                            {
                               
                                // Linked but with no name reported: the link is dropped, the saved
                                // entry is forgotten, and Intelligent_BS0033 is shown.
                                UnLinkWifi();
                                if (WIFIViewModelRemove is not null)
                                {
                                    LinkWifis.Remove(WIFIViewModelRemove);
                                }
                                Execute.OnUIThreadSync(new Action(() =>
                                {
                                    WindowManagerEx.ShowMessageBoxEx(windowManager, Language.Intelligent_BS0033, "",
                                    MessageBoxButton.OK,
                                    MessageBoxImage.None,
                                    MessageBoxResult.None,
                                    MessageBoxResult.None,
                                    null,
                                    null,
                                    430.0);
                                }));
                            }
                        }
                    }
                    else
                    {
                        // LinkWifi on the card returned false: same cleanup as above, but with
                        // Intelligent_BS0034.
                        UnLinkWifi();
                        if (WIFIViewModelRemove is not null)
                        {
                            LinkWifis.Remove(WIFIViewModelRemove);
                        }
                        Execute.OnUIThreadSync(new Action(() =>
                        {
                            WindowManagerEx.ShowMessageBoxEx(windowManager, Language.Intelligent_BS0034, "",
                            MessageBoxButton.OK,
                            MessageBoxImage.None,
                            MessageBoxResult.None,
                            MessageBoxResult.None,
                            null,
                            null,
                            430.0);
                        }));
                    }
                }
                catch (Exception ex)
                {
                    Execute.OnUIThreadSync(new Action(() =>
                    {
                        WindowManagerEx.ShowMessageBoxEx(windowManager, "连接WiFi失败: " + ex.Message, "",
                        MessageBoxButton.OK,
                        MessageBoxImage.None,
                        MessageBoxResult.None,
                        MessageBoxResult.None,
                        null,
                        null,
                        430.0);
                    }));
                }
                finally
                {
                    // Saves on every exit path, so additions and removals made above persist even
                    // after an exception.
                    SaveConfig();
                    Execute.OnUIThreadSync(new Action(() => { Loading = false; }));
                }
            }), cancellationToken);
        }
        /// <summary>
        /// Called by the view and also from inside LinkWifi's task. Either way it cancels whatever
        /// operation holds the shared token and starts its own.
        /// </summary>
        public void UnLinkWifi()
        {
            if (PowerOnCardManage is null || PowerOnCardManage.SelectedPowerOnCard is null) return;

            if (!PowerOnCardManage.Inited)
            {
                WindowManagerEx.ShowMessageBoxEx(windowManager, Language.Intelligent_BS0042, "",
                MessageBoxButton.OK,
                MessageBoxImage.None,
                MessageBoxResult.None,
                MessageBoxResult.None,
                null,
                null,
                430.0);
                return;
            }
            _cancellationTokenSource?.Cancel();
            _cancellationTokenSource = new CancellationTokenSource();
            CancellationToken cancellationToken = _cancellationTokenSource.Token;
            Loading = true;
            // Cleared at once so the view shows no linked network. It is set again below if the
            // card still reports one after the pause.
            WifiName = null;
            Task.Run(async () =>
            {
                try
                {
                    cancellationToken.ThrowIfCancellationRequested();
                    PowerOnCardManage.SelectedPowerOnCard.UnlinkWifi();
                    await Task.Delay(500, cancellationToken);
                    if (cancellationToken.IsCancellationRequested) return;
                    var is_Link = PowerOnCardManage.GetWifiState();
                    if (!string.IsNullOrWhiteSpace(PowerOnCardManage.SelectedPowerOnCard.WIFILinked))
                    {
                        WifiName = PowerOnCardManage.SelectedPowerOnCard.WIFILinked.Replace("\"", "");
                    }
                    // Rescans after unlinking. Unlike LoadWiFi, the old list is cleared only once
                    // a scan succeeds, so on failure the previous list stays visible. No network
                    // is re-linked here.
                    bool scanned = PowerOnCardManage.SelectedPowerOnCard.ScanWiFi();
                    if (cancellationToken.IsCancellationRequested) return;
                    if (scanned && PowerOnCardManage.SelectedPowerOnCard.WIFIList != null)
                    {

                        List<WIFIViewModel> CopyWifi = new List<WIFIViewModel>();
                        foreach (WIFI_Info item in PowerOnCardManage.SelectedPowerOnCard.WIFIList)
                        {

                            if (cancellationToken.IsCancellationRequested) break;

                            var WIFIViewModel = LinkWifis
                            .Where((WIFIViewModel w) => w.Ssid == item.ssid).FirstOrDefault();
                            if (WIFIViewModel is not null)
                            {
                                CopyWifi.Add(new WIFIViewModel()
                                {
                                    Rssi = item.rssi,
                                    Ssid = item.ssid,
                                    Mac = item.mac,
                                    IsLook = item.ecn != ENCRYPTION.OPEN,
                                    Password = WIFIViewModel.Password
                                });
                            }
                            else
                            {
                                CopyWifi.Add(new WIFIViewModel()
                                {
                                    Rssi = item.rssi,
                                    Ssid = item.ssid,
                                    Mac = item.mac,
                                    IsLook = item.ecn != ENCRYPTION.OPEN,
                                });
                            }
                        }
                        // Same deduplication as in LoadWiFi: one entry per SSID, preferring one
                        // with a saved password.
                        CopyWifi = CopyWifi
                     .OrderByDescending(s => !string.IsNullOrEmpty(s.Password))
                     .GroupBy(w => w.Ssid)
                     .Select(g => g.First())
                     .ToList();
                        cancellationToken.ThrowIfCancellationRequested();
                        // The clear and the refill happen in one UI dispatch, so the view never
                        // shows a half-built list.
                        Execute.OnUIThreadSync(new Action(() =>
                        {
                            if (!cancellationToken.IsCancellationRequested)
                            {
                                if (Wifis is not null)
                                {
                                    Wifis.Clear();
                                }
                                else
                                {
                                    Wifis = new BindableCollection<WIFIViewModel>();
                                }

                                Wifis.AddRange(CopyWifi);
                            }
                        }));

                    }
                }
                catch (OperationCanceledException)
                {
                }
                catch (Exception ex)
                {
                    Execute.OnUIThreadSync(new Action(() =>
                    {
                        WindowManagerEx.ShowMessageBoxEx(windowManager, ex.Message, "",
                        MessageBoxButton.OK,
                        MessageBoxImage.None,
                        MessageBoxResult.None,
                        MessageBoxResult.None,
                        null,
                        null,
                        430.0);
                    }));
                }
                finally
                {
                    Execute.OnUIThreadSync(new Action(() => { Loading = false; }));
                }
            }, cancellationToken);
        }

        /// <summary>
        /// Hides the password box of every listed network except SelectedWIFI. The selected item's
        /// visibility is left as it is; LinkWifi sets it afterwards.
        /// </summary>
        public void WIFISelectionChanged()
        {
            foreach (var item in Wifis)
            {
                if (item != SelectedWIFI)
                {
                    item.IsPasswordBoxVisible = false;
                }
            }
        }

        /// <summary>
        /// Cancels any running operation, disposes the source and nulls the field so the
        /// null-conditional calls elsewhere skip it, then asks the conductor to close.
        /// </summary>
        public void Close()
        {
            _cancellationTokenSource?.Cancel();
            _cancellationTokenSource?.Dispose();
            _cancellationTokenSource = null;
            this.RequestClose();
        }

        /// <summary>
        /// Covers closes that do not go through Close. After Close has run the field is already
        /// null, so these lines do nothing.
        /// </summary>
        protected override void OnClose()
        {
            _cancellationTokenSource?.Cancel();
            _cancellationTokenSource?.Dispose();
            _cancellationTokenSource = null;
            base.OnClose();
        }
    }
}
