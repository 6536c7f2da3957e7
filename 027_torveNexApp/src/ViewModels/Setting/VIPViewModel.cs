/*
 * Handles VIP purchase through a payment QR code. It builds a recharge order from the chosen
 * payment method and duration, asks the server for a QR code, then polls the payment status once a
 * second. The DispatcherTimer made on the first view load drives the polling. Later loads check
 * the login, refresh user data and create an order if there is no QR code yet. Changing the method
 * or duration hides the current QR code through IsEnabledUpdateToQrCode until CreateRecharge makes
 * a new order. A confirmed payment stops polling, reloads the user from the server and publishes
 * the update to other view models.
 */
using torveNex.App.ViewModels.Login;
using torveNex.Web.nordeTiaServer;
using torveNex.Web.nordeTiaServer.VIP;
using Stylet;
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using System.Windows.Threading;

namespace torveNex.App.ViewModels.Setting
{
    public class VIPViewModel : Screen
    {
        #region Constructors

        public VIPViewModel(IiGameServerClient iiGameServerClient, IViewModelFactory viewModelFactory, IEventAggregator eventAggregator, IWindowManager windowManager)
        {
            this.iiGameServerClient = iiGameServerClient;
            this.eventAggregator = eventAggregator;
            this.windowManager = windowManager;
            this.viewModelFactory = viewModelFactory;
        }

        #endregion

        #region Fields

        private IiGameServerClient iiGameServerClient;
        private IEventAggregator eventAggregator;
        /// <summary>
        /// 协议对象
        /// </summary>
        private ProtocolViewModel ProtocolViewModel;
        /// <summary>
        /// 窗口管理
        /// </summary>
        private IWindowManager windowManager;
        private bool _Inited;
        /// <summary>
        /// 视图模型工厂
        /// </summary>
        private IViewModelFactory viewModelFactory;

        /// <summary>
        /// 支付方式
        /// </summary>
        private int _PayMethodType = 1;

        /// <summary>
        /// 充值年限，默认半年
        /// </summary>
        private double _RechargeYears = 0.5;
        /// <summary>
        /// The default 6 equals the RechargeYears formula applied to the default 0.5 years.
        /// </summary>
        private int _Price = 6;


        /// <summary>
        /// 订单号
        /// </summary>
        private string _OrderNo;


        /// <summary>
        /// 二维码图片源
        /// </summary>
        private ImageSource _QrCode;


        /// <summary>
        /// 获取或设置 是否禁用点击二维码对象
        /// </summary>
        private bool isEnabledUpdateToQrCode = false;
        /// <summary>
        /// 获取或设置 显示图片
        /// </summary>
        private bool _IsShowImage = true;
        /// <summary>
        /// 获取或设置 激活
        /// </summary>
        private bool _IsActivate = false;
        /// <summary>
        /// vip到期日期
        /// </summary>
        private string _VipEnDateTime = "";
        /// <summary>
        /// 获取或设置 支付超时倒计时
        /// </summary>
        private int _PayTimeout = 0;

        #endregion

        #region Properties

        /// <summary>
        /// 退出回调函数
        /// </summary>
        public Action UnLogin;
        /// <summary>
        /// 获取或设置 页面是否初始化
        /// </summary>
        private bool Inited
        {
            get { return _Inited; }
            set
            {
                if (_Inited == value)
                    return;
                _Inited = value;
                // PropertyChanged is raised even though the property is private.
                OnPropertyChanged(nameof(Inited));
            }
        }

        /// <summary>
        /// 支付状态
        /// </summary>
        DispatcherTimer PayStatus_Timer;

        /// <summary>
        ///     支付方式
        /// </summary>
        public int PayMethodType
        {
            get { return _PayMethodType; }
            set
            {
                if (_PayMethodType == value)
                    return;
                _PayMethodType = value;
                OnPropertyChanged(nameof(PayMethodType));
            }
        }

        /// <summary>
        ///     充值年限，默认半年
        /// </summary>
        public double RechargeYears
        {
            get { return _RechargeYears; }
            set
            {
                if (_RechargeYears == value)
                    return;
                _RechargeYears = value;
                OnPropertyChanged(nameof(RechargeYears));
                // Price is 6 per half-year and truncated to int. For example, 1.5 years gives 1.5
                // / 0.5 * 6 = 18, and the allowed 0.5 to 3 years gives 6 to 36.
                Price = (int)((_RechargeYears / 0.5) * 6);
            }
        }

        public int Price
        {
            get { return _Price; }
            set
            {
                if (_Price == value)
                    return;
                _Price = value;
                OnPropertyChanged(nameof(Price));
            }
        }

        /// <summary>
        ///     获取或设置 订单号
        /// </summary>
        public string OrderNo
        {
            get => _OrderNo;
            set
            {
                if (string.Equals(_OrderNo, value, StringComparison.Ordinal))
                    return;
                _OrderNo = value;
                OnPropertyChanged(nameof(OrderNo));
            }
        }
        /// <summary>
        ///     二维码
        /// </summary>
        public ImageSource QrCode
        {
            get => _QrCode;
            set
            {
                if (Equals(_QrCode, value))
                    return;
                _QrCode = value;
                OnPropertyChanged(nameof(QrCode));
            }
        }

        public bool IsEnabledUpdateToQrCode
        {
            get => isEnabledUpdateToQrCode;
            set
            {
                if (isEnabledUpdateToQrCode == value)
                    return;
                isEnabledUpdateToQrCode = value;
                OnPropertyChanged(nameof(IsEnabledUpdateToQrCode));
                // IsShowImage always holds the opposite value, so enabling the regenerate state
                // hides the QR image and disabling it shows the image again.
                if (isEnabledUpdateToQrCode)
                {
                    IsShowImage = false;
                }
                else
                {
                    IsShowImage = true;
                }

            }
        }
        /// <summary>
        /// 是否显示图片
        /// </summary>
        public bool IsShowImage
        {
            get { return _IsShowImage; }
            set
            {
                if (_IsShowImage == value)
                    return;
                _IsShowImage = value;
                OnPropertyChanged(nameof(IsShowImage));
            }
        }

        /// <summary>
        /// 获取或设置 激活
        /// </summary>
        public bool IsActivate
        {
            get { return _IsActivate; }
            set
            {
                if (_IsActivate == value)
                    return;
                _IsActivate = value;
                OnPropertyChanged(nameof(IsActivate));
            }
        }


        /// <summary>
        /// 获取或设置 vip到期日期
        /// </summary>
        public string VipEnDateTime
        {
            get => _VipEnDateTime;
            set
            {
                if (string.Equals(_VipEnDateTime, value, StringComparison.Ordinal))
                    return;
                _VipEnDateTime = value;
                OnPropertyChanged(nameof(VipEnDateTime));
            }
        }

        /// <summary>
        /// 获取或设置 支付超时倒计时
        /// </summary>
        public int PayTimeout
        {
            get => _PayTimeout;
            set
            {
                if (_PayTimeout == value)
                    return;
                _PayTimeout = value;
                OnPropertyChanged(nameof(PayTimeout));
            }
        }

        #endregion

        #region Methods

        protected override async void OnViewLoaded()
        {
            if (!Inited)
            {
                // Only the first load builds the timer. The login check and order creation below
                // run only on loads after the first, and DoPay and PayStatus use this timer
                // without a null check.
                PayStatus_Timer = new DispatcherTimer();
                PayStatus_Timer.Interval = TimeSpan.FromSeconds(1);
                PayStatus_Timer.Tick += _timer_Tick;
                Inited = true;
            }
            else
            {
                // With no logged-in user the page shows a message, runs UnLogin if the user
                // confirms with OK, and stops there.
                if(ConstConfig.UserDto==null)
                {
                    this.IsActivate = false;
                    var result = WindowManagerEx.ShowMessageBoxEx(windowManager, Language.Login_BS0049, "", MessageBoxButton.OK);
                    if (result == MessageBoxResult.OK)
                    {
                        //退出
                        UnLogin?.Invoke();
                    }
                    return;
                }
                // Not awaited, so the next lines read the cached ConstConfig.UserDto first. They
                // can be overwritten when the server response arrives.
                GetUserInfo1();
                IsActivate = ConstConfig.UserDto.Vip;
                if (IsActivate)
                {
                    VipEnDateTime = ConstConfig.UserDto.VipEnDateTime?.ToString("yyyy.MM.dd");
                }
                // An order is created only while no QR code exists, so returning to the page keeps
                // the current order and its polling.
                if (QrCode == null)
                    await CreateRechargeOrder();
            }

        }




        #region 调用轮询查询订单状态
        /// <summary>
        /// 订单状态查询
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void _timer_Tick(object sender, EventArgs e)
        {
            // Ticks do nothing until an order number exists and a user is logged in.
            if (string.IsNullOrEmpty(OrderNo) || ConstConfig.UserDto == null)
                return;
            var paymentInput = new PayInput
            {
                OrderNo = OrderNo,
                UserId = ConstConfig.UserDto.UserId,
            };
            // PayStatus is async void and not awaited, so each tick sends a new query without
            // waiting for the one before it.
            PayStatus(paymentInput);
            PayTimeout++;
            // With a one-second interval, 540 ticks is about nine minutes. Polling then stops and
            // the QR image is hidden so the user has to regenerate it.
            if (PayTimeout >= 540)
            {
                //禁用点击二维码
                IsEnabledUpdateToQrCode = true;
                PayStatus_Timer.Stop();
            }
        }
        #endregion

        #region 创建订单
        /// <summary>
        /// 创建充值订单
        /// </summary>
        /// <returns></returns>
        private async Task<bool> CreateRechargeOrder()
        {
            if (ConstConfig.UserDto == null)
                return false;
            // PayMethodType 1 gives the WeChat label and any other value gives the Alipay label.
            // Months are years × 12 truncated, so 0.5 becomes 6 and 3 becomes 36.
            var RechargeOrderInput = new RechargeOrderInput
            {
                UserId = ConstConfig.UserDto.UserId,
                PayMethod = PayMethodType == 1 ? "微信" : "支付宝",
                RechargeMonths = (int)(RechargeYears * 12),
                Remarks = "torveNex充值",
            };

            return await CreateRechargeOrder(RechargeOrderInput);
        }

        #endregion




        /// <summary>
        /// 微信支付
        /// </summary>
        public void WeChatPay()
        {
            // The displayed QR code belongs to the previous order's method, so it is hidden until
            // CreateRecharge builds a new order.
            PayMethodType = 1;
            //禁用点击二维码
            IsEnabledUpdateToQrCode = true;
        }

        /// <summary>
        /// 支付宝
        /// </summary>
        public void PayByAlipay()
        {
            PayMethodType = 2;
            //禁用点击二维码
            IsEnabledUpdateToQrCode = true;
        }

        #region 加减时间
        /// <summary>增加 充值年限</summary>
        public void AddTime()
        {
            // Steps of 0.5 while below 3, so 3 years is the upper limit.
            if (RechargeYears < 3)
            {
                RechargeYears += 0.5;
                //禁用点击二维码
                IsEnabledUpdateToQrCode = true;
            }

        }
        /// <summary> 减少 充值年限 </summary>
        public void ReduceTime()
        {
            // Steps down only from 1 or more, so 0.5 years is the lower limit.
            if (RechargeYears >= 1)
            {
                RechargeYears -= 0.5;
                //禁用点击二维码
                IsEnabledUpdateToQrCode = true;
            }

        }
        #endregion

        /// <summary>
        /// 获取或设置 是否加载创建充值订单
        /// </summary>
        public bool lsLoadCreateRechargeOrder
        {
            get { return _lsLoadCreateRechargeOrder; }
            set
            {
                if (_lsLoadCreateRechargeOrder == value)
                    return;
                _lsLoadCreateRechargeOrder = value;
                OnPropertyChanged(nameof(lsLoadCreateRechargeOrder));
            }
        }

        bool _lsLoadCreateRechargeOrder = true;
        /// <summary>
        /// 重新创建充值订单
        /// </summary>
        public async void CreateRecharge()
        {
            // Polling for the old order stops before a new order replaces OrderNo.
            if (PayStatus_Timer != null)
                PayStatus_Timer.Stop();
            // The flag prevents a second order request while one is still pending, and the finally
            // block clears it even if the request throws.
            if (!lsLoadCreateRechargeOrder)
                return;
            lsLoadCreateRechargeOrder = false;
            try
            {
                await CreateRechargeOrder();
            }
            finally
            {

                lsLoadCreateRechargeOrder = true;
            }
        }
        #region 请求接口
        /// <summary>
        /// 创建充值订单
        /// </summary>
        private async Task<bool> CreateRechargeOrder(RechargeOrderInput RechargeOrderInput)
        {
            if (ConstConfig.UserDto == null)
                return false;
            var Res = await iiGameServerClient.CreateRechargeOrder(RechargeOrderInput);
            if (Res != null && Res.Code == 0 && Res.Success)
            {
                // An order counts as created only when the server returns a non-blank order
                // number. Otherwise false is returned and no payment is started.
                if (!string.IsNullOrWhiteSpace(Res.Data.OrderNo))
                {
                    OrderNo = Res.Data.OrderNo;

                    var PayInput = new PayInput
                    {
                        OrderNo = OrderNo,
                        UserId = ConstConfig.UserDto.UserId
                    };
                    // Not awaited, so true is returned before the QR code arrives or polling
                    // starts.
                    DoPay(PayInput);


                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 支付
        /// </summary>
        private async void DoPay(PayInput PayInput)
        {
            var Res = await iiGameServerClient.DoPay(PayInput);
            if (Res != null && Res.Code == 0 && Res.Success)
            {
                if (!string.IsNullOrWhiteSpace(Res.Data.QrCode))
                {
                    // The image is built on the UI thread because the ImageSource bound to the
                    // view has to be created there. It is 124 by 124 pixels.
                    Execute.OnUIThreadSync(() =>
                    {
                        QrCode = Utils.Utils.GenerateQRCodeAsImageSource(Res.Data.QrCode, 124, 124);
                    });
                }

                //启用订单查询
                IsEnabledUpdateToQrCode = false;
                // Polling starts and the countdown resets only after a successful pay response.
                // This happens even when no QR text came back.
                PayStatus_Timer.Start();
                PayTimeout = 0;
            }
        }



        /// <summary>
        /// 支付状态
        /// </summary>
        private async void PayStatus(PayInput PayInput)
        {
            var Res = await iiGameServerClient.PayStatus(PayInput);
            if (Res != null && Res.Code == 0 && Res.Success)
            {
                // Any successful status response counts as paid. Polling stops, user data is
                // reloaded and the QR image is hidden before the message appears.
                PayStatus_Timer.Stop();
                GetUserInfo();
                IsEnabledUpdateToQrCode = true;
                WindowManagerEx.ShowMessageBoxEx(windowManager, Language.VIP_BS0029, "", MessageBoxButton.OK);
            }
        }
        #endregion

        public void ShowProtocol()
        {
            // The protocol view model is created once and reused for later dialogs.
            if (ProtocolViewModel == null)
            {
                ProtocolViewModel = viewModelFactory.CreateProtocolViewModel();
            }

            windowManager.ShowDialog(ProtocolViewModel);
        }

        /// <summary>
        /// 显示VIP说明
        /// </summary>
        public void ShowVIPExplain()
        {
            //发布事件显示VIP说明
            eventAggregator.Publish(new EventMessages.ShowVIPExplainEventMessage() { IsShow = true });
        }


        /// <summary>
        /// 获取用户信息
        /// </summary>
        /// <returns></returns>
        private async void GetUserInfo()
        {
            if(ConstConfig.UserDto==null)
                return;
            var res = await iiGameServerClient.GetUserInfo();
            if (res != null && res.Success && res.Code == 0)
            {
                var UserDto= res.Data;
                // Replaces the shared cached user, so other code reading ConstConfig.UserDto sees
                // the new VIP state. Publishing the event then notifies subscribers.
                ConstConfig.UserDto =UserDto;
                this.IsActivate = UserDto.Vip;
                if (IsActivate)
                {
                    VipEnDateTime = ConstConfig.UserDto.VipEnDateTime?.ToString("yyyy.MM.dd");
                }               
                //发布修改用户信息事件
                eventAggregator.Publish(new EventMessages.UpdateUserInfoEventMessage { UserDto = UserDto});
            }
        }
        /// <summary>
        /// 获取用户信息
        /// </summary>
        /// <returns></returns>
        private async void GetUserInfo1()
        {
            // Same refresh as GetUserInfo, but it publishes no UpdateUserInfoEventMessage.
            // OnViewLoaded uses it for the plain page refresh.
            if (ConstConfig.UserDto == null)
                return;
            var res = await iiGameServerClient.GetUserInfo();
            if (res != null && res.Success && res.Code == 0)
            {
                var UserDto = res.Data;
                ConstConfig.UserDto = UserDto;
                this.IsActivate = UserDto.Vip;
                if (IsActivate)
                {
                    VipEnDateTime = ConstConfig.UserDto.VipEnDateTime?.ToString("yyyy.MM.dd");
                }
            }
        }
        #endregion
    }
}
