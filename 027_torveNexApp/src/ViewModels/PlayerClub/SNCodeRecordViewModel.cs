/*
 * Manages the user's registered device SN codes. It loads them by device type from the server and
 * merges them, de-duplicated by Sn, into a collection that is published to other screens with a
 * type-0 load. It also lets the user bind a new SN through a search request. The search validates
 * the SN and check number, sends the request on a background task, and maps server codes to
 * localized messages. A successful bind publishes the new device, resets the filter to type 0 and
 * reloads. User info events trigger a reload, and logout events clear both lists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using torveNex.App.BindingModels;
using torveNex.App.EventMessages;
using torveNex.Contracts;
using torveNex.Web.nordeTiaServer;
using torveNex.Web.nordeTiaServer.Dtos;
using NLog;
using Stylet;
using EventMessages = torveNex.App.EventMessages;
using Language = torveNex.App.Language;

namespace torveNex.App.ViewModels.PlayerClub
{
    public class SNCodeRecordViewModel : Screen, IHandle<UserInfoEventMessage>, IHandle<LoginOutEventMessage>
    {
        private IiGameServerClient iiGameServerClient;

        private IWindowManager windowManager;

        private IEventAggregator eventAggregator;

        /// <summary>
        /// allDeviceCollectDtos grows across queries and holds one entry per Sn.
        /// userDeviceCollectDtos is only the result of the latest query, shown in the view.
        /// </summary>
        private List<UserDeviceCollectDto> allDeviceCollectDtos;
        private List<UserDeviceCollectDto> userDeviceCollectDtos;
        private bool isLoad;
        private int _deviceTypeIndex;
        private string sNCode;
        private string checkNumber;
        private bool isLoading;
        /// <summary>
        /// Subscribes before storing the dependencies, so the two Handle methods receive messages
        /// for the lifetime of the instance.
        /// </summary>
        public SNCodeRecordViewModel(IiGameServerClient iiGameServerClient, IWindowManager windowManager, IEventAggregator eventAggregator)
        {
            eventAggregator.Subscribe(this);
            this.iiGameServerClient = iiGameServerClient;
            this.windowManager = windowManager;
            this.eventAggregator = eventAggregator;
        }


        /// <summary>
        /// 全部SN码
        /// </summary>
        private List<UserDeviceCollectDto> AllDeviceCollectDtos
        {
            get => allDeviceCollectDtos;
            set
            {
                if (Equals(allDeviceCollectDtos, value))
                {
                    return;
                }

                allDeviceCollectDtos = value;
                OnPropertyChanged(nameof(AllDeviceCollectDtos));
            }
        }

        /// <summary>
        /// sn码展示
        /// </summary>
        public List<UserDeviceCollectDto> UserDeviceCollectDtos
        {
            get => userDeviceCollectDtos;
            set
            {
                if (Equals(userDeviceCollectDtos, value))
                {
                    return;
                }

                userDeviceCollectDtos = value;
                OnPropertyChanged(nameof(UserDeviceCollectDtos));
            }
        }

        public bool IsLoad
        {
            get => isLoad;
            set
            {
                if (isLoad == value)
                {
                    return;
                }

                isLoad = value;
                OnPropertyChanged(nameof(IsLoad));
            }
        }

        /// <summary>
        /// The first view load only sets IsLoad and sends no request; every later load refetches
        /// with device type 0.
        /// </summary>
        protected override void OnViewLoaded()
        {
            base.OnViewLoaded();
            if (!IsLoad)
            {
                IsLoad = true;
                return;
            }

           GetUserDeviceCollect();
        }

        /// <summary>
        /// 获取sn码信息
        /// </summary>
        public async void GetUserDeviceCollect(int deviceType = 0)
        {
            // Does nothing when no user is logged in.
            if (ConstConfig.UserDto == null) return;
            var res = await iiGameServerClient.GetUserDeviceCollect_V2(ConstConfig.UserDto.UserId, deviceType);
            // Any failed call or empty result falls to the else branch, which clears the shown
            // list, and the collection only for a successful type 0 query.
            if (res != null && res.Success && res.Code == 0 && res.Data != null && res.Data.Count > 0)
            {
                if (AllDeviceCollectDtos == null)
                {
                    AllDeviceCollectDtos = new List<UserDeviceCollectDto>();
                }
                // Merges by Sn. If the collection holds A and B and the response holds B and C,
                // only C is appended, giving A, B, C.
                foreach (var item in res.Data)
                {
                    var list = AllDeviceCollectDtos.Where(s => s.Sn == item.Sn).ToList();
                    if (list.Count == 0)
                    {
                        AllDeviceCollectDtos.Add(item);
                    }
                }

                Execute.OnUIThread(() =>
                {
                    if (deviceType == 0)
                    {
                        // Publishes the merged list instance itself, so later merges change what
                        // receivers of this message hold.
                        eventAggregator.Publish(new EventMessages.ProductToCollectionEventMessage()
                        {
                            UserDeviceCollectDtos = AllDeviceCollectDtos
                        });
                    }
                    // Setting null first makes the view rebind even when the new list is the same
                    // reference as the old one.
                    UserDeviceCollectDtos = null;
                    UserDeviceCollectDtos = res.Data;
                });
            }
            else
            {
                UserDeviceCollectDtos = null;
                if (deviceType == 0 && res != null && res.Success && res.Code == 0)
                {
                    eventAggregator.Publish(new EventMessages.ProductToCollectionEventMessage()
                    {
                        UserDeviceCollectDtos = new List<UserDeviceCollectDto>()
                    });
                }
            }
        }

        public int DeviceTypeIndex
        {
            get => _deviceTypeIndex;
            set
            {
                if (_deviceTypeIndex == value)
                {
                    return;
                }

                _deviceTypeIndex = value;
                OnPropertyChanged(nameof(DeviceTypeIndex));
            }
        }

        /// <summary>
        /// Uses the selected index directly as the device type, so index 0 queries type 0.
        /// </summary>
        public async void DeviceTypeChange()
        {
            GetUserDeviceCollect(DeviceTypeIndex);
        }

        /// <summary>
        /// SN码
        /// </summary>
        public string SNCode
        {
            get => sNCode;
            set
            {
                if (string.Equals(sNCode, value, StringComparison.Ordinal))
                {
                    return;
                }

                sNCode = value;
                OnPropertyChanged(nameof(SNCode));
            }
        }

        /// <summary>
        /// 校验码
        /// </summary>
        public string CheckNumber
        {
            get => checkNumber;
            set
            {
                if (string.Equals(checkNumber, value, StringComparison.Ordinal))
                {
                    return;
                }

                checkNumber = value;
                OnPropertyChanged(nameof(CheckNumber));
            }
        }

        /// <summary>
        /// 是否加载中
        /// </summary>
        public bool IsLoading
        {
            get => isLoading;
            set
            {
                if (isLoading == value)
                {
                    return;
                }

                isLoading = value;
                OnPropertyChanged(nameof(IsLoading));
            }
        }

        /// <summary>
        /// 扫码
        /// </summary>
        public void SnBarcodeSearch()
        {
            // Stops here whenever ShowLogin returns true.
            if (ShowLogintEventMessage.ShowLogin(windowManager, eventAggregator)) return;

            if (string.IsNullOrEmpty(SNCode))
            {
                WindowManagerEx.ShowMessageBoxEx(windowManager, Language.SNCodeRecord_BS0014);
                return;
            }
            // An SN longer than 14 characters needs a check number of 1 to 10 characters. With 15
            // characters and an empty check number, BS0015 is shown; with an 11-character check
            // number, BS0016 is shown. Shorter SNs clear the check number and send it empty.
            if (SNCode.Length>14)
            {
                if (string.IsNullOrEmpty(CheckNumber))
                {
                    WindowManagerEx.ShowMessageBoxEx(windowManager, Language.SNCodeRecord_BS0015);
                    return;
                }
                if (CheckNumber.Length > 10)
                {
                    WindowManagerEx.ShowMessageBoxEx(windowManager, Language.SNCodeRecord_BS0016);
                    return;
                }
            }
            else
            {
                CheckNumber = "";
            }
            // Both inputs are trimmed only in the request; the bound properties keep what the user
            // typed.
            SnBarcodeSearchDto snBarcodeSearchDto = new SnBarcodeSearchDto();
            snBarcodeSearchDto.UserId = ConstConfig.UserDto.UserId;
            snBarcodeSearchDto.CheckNumber = CheckNumber.Trim();
            snBarcodeSearchDto.Sn = SNCode.Trim();
            snBarcodeSearchDto.ProductName = "";

            // Set before the background task starts, and cleared by every branch of the private
            // overload.
            IsLoading = true;
            Task.Run(() => { SnBarcodeSearch(snBarcodeSearchDto); });
           
        }

        /// <summary>
        /// Runs off the UI thread. Only the success-with-data path marshals its updates through
        /// Execute.OnUIThread.
        /// </summary>
        private async void SnBarcodeSearch(SnBarcodeSearchDto snBarcodeSearchDto)
        {
            var res = await iiGameServerClient.SnBarcodeSearch(snBarcodeSearchDto);
            if (res != null)
            {
                if (res.Success && res.Code == 0)
                {
                    // On a bind with data, the inputs are cleared and the bound device is
                    // published with IsActivate. The filter is then reset to type 0 and the list
                    // reloaded. After that, a binding statistic is recorded.
                    if (res.Data != null)
                    {
                        Execute.OnUIThread(() =>
                        {
                            SNCode = CheckNumber = "";
                            eventAggregator.Publish(new EventMessages.ProductToCollectionEventMessage()
                            {
                                UserDeviceCollectDtos = new List<UserDeviceCollectDto>() { res.Data }
                                ,IsActivate=true
                            });
                            DeviceTypeIndex = 0;
                            GetUserDeviceCollect(DeviceTypeIndex);
                        });

                        await iiGameServerClient.AddStatistics(new StatisticsDto()
                        {
                            UserId = ConstConfig.UserDto.UserId,
                            Action = StatisticsActionEnum.SNCodeBinding,
                        });
                    }

                    // Loading ends on success even when Data is null, and in that case nothing
                    // else happens.
                    IsLoading = false;
                    return;
                }

                if (res.Code == 10017)//该sn码不存在
                {
                    WindowManagerEx.ShowMessageBoxEx(windowManager, Language.SNCodeRecord_BS0017);
                }
                else if (res.Code == 10018)//该sn码已被绑定
                {
                    WindowManagerEx.ShowMessageBoxEx(windowManager, Language.SNCodeRecord_BS0018);
                }
                else if (res.Code == 10021)//验证码错误
                {
                    WindowManagerEx.ShowMessageBoxEx(windowManager, Language.SNCodeRecord_BS0022);
                }
                else if (SNCode.Length <= 14)//sn码必须为15位
                {
                    WindowManagerEx.ShowMessageBoxEx(windowManager, Language.SNCodeRecord_BS0019);
                }
                else
                {
                    WindowManagerEx.ShowMessageBoxEx(windowManager, Language.SNCodeRecord_BS0017);
                }

                IsLoading = false;
            }
            else
            {
                // A null response means no reply was parsed, and it shows BS0024.
                IsLoading = false;
                WindowManagerEx.ShowMessageBoxEx(windowManager, Language.SNCodeRecord_BS0024);
            }
        }

        /// <summary>
        /// 设备绑定日期排序
        /// </summary>
        public void Antitone()
        {
            if (UserDeviceCollectDtos!=null)
            {
                if (!IsSort)
                {
                    UserDeviceCollectDtos = UserDeviceCollectDtos.OrderBy(d=>d.CreatedTime).ToList();
                }
                else
                {
                    UserDeviceCollectDtos = UserDeviceCollectDtos.OrderByDescending(d=>d.CreatedTime).ToList();
                }
                IsSort = !IsSort;
            }
        }
        /// <summary>
        /// False until the first sort, and flipped by each Antitone call.
        /// </summary>
        bool IsSort;

        /// <summary>
        /// 显示Vip等级解释
        /// </summary>
        public void ShowVIPExplain()
        {
            eventAggregator.Publish( new EventMessages.ShowVIPExplainEventMessage() { IsShow = true });
        }

        /// <summary>
        /// Always reloads device type 0, whatever DeviceTypeIndex currently shows.
        /// </summary>
        public void Handle(UserInfoEventMessage message)
        {
            GetUserDeviceCollect();
        }

        /// <summary>
        /// Dropping the merged collection means the next load rebuilds it from empty instead of
        /// mixing in the previous user's devices.
        /// </summary>
        public void Handle(LoginOutEventMessage message)
        {
            AllDeviceCollectDtos = null;
            UserDeviceCollectDtos = null;
        }
    }
}
