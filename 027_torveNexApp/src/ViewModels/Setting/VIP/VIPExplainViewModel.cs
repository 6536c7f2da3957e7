/*
 * Shows the list of service notices and announcements from the server in a Stylet screen, and
 * keeps a visibility flag that Close turns off. The list is fetched once, on the first view load.
 */
using torveNex.App.BindingModels;
using torveNex.Web.nordeTiaServer;
using Stylet;
using System.Collections.ObjectModel;
using System.Threading.Tasks;

namespace torveNex.App.ViewModels.Setting.VIP
{
    /// <summary>
    ///     VIP使用说明与免责声明
    /// </summary>
    public class VIPExplainViewModel : Screen
    {
        #region Constructors

        #endregion
        public VIPExplainViewModel(IiGameServerClient iiGameServerClient)
        {
            this.iiGameServerClient = iiGameServerClient;
        }
        #region Fields

        private IiGameServerClient iiGameServerClient;
        private ObservableCollection<ServiceNotModel> _ServiceNotModels;
        private bool _IsShow;

        #endregion

        #region Properties

        /// <summary>
        ///     获取或设置 服务和通告列表
        /// </summary>
        public ObservableCollection<ServiceNotModel> ServiceNotModels
        {
            get => _ServiceNotModels;
            set
            {
                // Equals compares collection references here, so assigning a new collection always
                // raises the change and assigning the same instance does nothing.
                if (Equals(_ServiceNotModels, value))
                    return;
                _ServiceNotModels = value;
                OnPropertyChanged(nameof(ServiceNotModels));
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// 获取或设置 页面是否初始化
        /// </summary>
        private bool Inited;

        protected override async void OnViewLoaded()
        {
            base.OnViewLoaded();
            if (!Inited)
            {
                // Inited is set only after the fetch finishes, so a load that happens while the
                // fetch is still running starts another fetch.
                await GetServiceNot();
                Inited = true;
            }
        }

        /// <summary>
        /// 获取通告
        /// </summary>
        private async Task<bool> GetServiceNot()
        {
            var res = await iiGameServerClient.GetServiceNot();
            if (res != null && res.Code == 0 && res.Success)
            {
                // A new collection replaces the old one only when the response has Code 0 and
                // Success. On a failed response the previous list stays.
                ServiceNotModels = new ObservableCollection<ServiceNotModel>();
                foreach (var item in res.Data)
                {
                    ServiceNotModels.Add(new ServiceNotModel
                    {
                        CreatedTime = item.CreatedTime,

                        Description = item.Description,
                        Id = item.Id,
                        Title = item.Title,
                        Remarks = item.Remarks,
                        Sort = item.Sort,
                        ServiceType = item.ServiceType,
                        ServiceTypeText = item.ServiceTypeText,
                    });
                }
            }
            // The result is false on every path, and OnViewLoaded does not read it.
            return false;
        }



        /// <summary>
        /// 获取或设置 是否显示
        /// </summary>
        public bool IsShow
        {
            get { return _IsShow; }
            set
            {
                if (_IsShow == value)
                    return;
                _IsShow = value;
                OnPropertyChanged(nameof(IsShow));
            }
        }

        public void Close()
        {
            IsShow = false;
        }
        #endregion

    }
}
