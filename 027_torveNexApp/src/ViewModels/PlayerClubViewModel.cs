/*
 * Hosts four child screens built once by the view-model factory, tracks which one is selected, and
 * keeps IsLogin in step with the shared ConstConfig.UserDto. Login state is read at construction
 * and then updated from two aggregator messages: UserInfoEventMessage sets it when a user is
 * stored, and LoginOutEventMessage clears it and moves the selection off indices 2 and 3.
 * Selecting index 2 or 3 while a user is stored sends a statistics record through the game-server
 * client.
 */
using torveNex.App.EventMessages;
using torveNex.App.Utils;
using torveNex.App.ViewModels.PlayerClub;
using torveNex.ConfigManager;
using torveNex.Contracts;
using torveNex.Web.nordeTiaServer;
using torveNex.Web.nordeTiaServer.Dtos;
using Castle.Core.Logging;
using Stylet;
using System;

namespace torveNex.App.ViewModels
{
    public class PlayerClubViewModel : Screen, IHandle<UserInfoEventMessage>, IHandle<LoginOutEventMessage>
    {
        private IWindowManager windowManager;
        private IViewModelFactory viewModelFactory;
        private IEventAggregator eventAggregator;
        private ILogger logger;
        private IiGameServerClient iiGameServerClient;

        private MyCollectionViewModel _myCollectionViewModel;

        public MyCollectionViewModel MyCollectionViewModel
        {
            get { return _myCollectionViewModel; }
            set
            {
                // The Equals guard means assigning the same instance again raises no
                // PropertyChanged; every child-screen property below follows the same pattern.
                if (Equals(_myCollectionViewModel, value))
                {
                    return;
                }

                _myCollectionViewModel = value;
                NotifyOfPropertyChange(() => MyCollectionViewModel);
            }
        }

        private SNCodeRecordViewModel _sNCodeRecordViewModel;

        public SNCodeRecordViewModel SNCodeRecordViewModel
        {
            get { return _sNCodeRecordViewModel; }
            set
            {
                if (Equals(_sNCodeRecordViewModel, value))
                {
                    return;
                }

                _sNCodeRecordViewModel = value;
                NotifyOfPropertyChange(() => SNCodeRecordViewModel);
            }
        }

        private ForumViewModel _forumViewModel;
        public ForumViewModel ForumViewModel
        {
            get { return _forumViewModel; }
            set
            {
                if (Equals(_forumViewModel, value))
                {
                    return;
                }

                _forumViewModel = value;
                NotifyOfPropertyChange(() => ForumViewModel);
            }
        }


        private JigsawViewModel _jigsawViewModel;
        public JigsawViewModel JigsawViewModel
        {
            get { return _jigsawViewModel; }
            set
            {
                if (Equals(_jigsawViewModel, value))
                {
                    return;
                }

                _jigsawViewModel = value;
                NotifyOfPropertyChange(() => JigsawViewModel);
            }
        }



        public PlayerClubViewModel(
            IWindowManager windowManager,
            IViewModelFactory viewModelFactory,
            IEventAggregator eventAggregator,
            ILoggerFactory logFactory,
            IConfigManager<ProtocoConfig> configManager,
             IiGameServerClient iiGameServerClient)
        {
            // Subscribing first makes the instance a receiver of both message types. Messages
            // published before this point are not replayed to it.
            eventAggregator.Subscribe(this);
            MyCollectionViewModel = viewModelFactory.CreateMyCollectionViewModel();
            SNCodeRecordViewModel = viewModelFactory.CreateSNCodeRecordViewModel();
            ForumViewModel = viewModelFactory.CreateForumViewModel();
            JigsawViewModel = viewModelFactory.CreateJigsawViewModel();
            // Seeds IsLogin from any user already stored, because a login completed before this
            // screen subscribed produced no message it received.
            if (ConstConfig.UserDto != null)
            {
                IsLogin = true;
            }
            this.windowManager = windowManager;
            this.viewModelFactory = viewModelFactory;
            this.eventAggregator = eventAggregator;
            this.iiGameServerClient = iiGameServerClient;
            // The logger is created for the runtime type, so a subclass logs under its own type.
            logger = logFactory.Create(GetType());
        }

        private int selectedModelIndex;

        public int SelectedModelIndex
        {
            get { return selectedModelIndex; }
            set
            {
                if (selectedModelIndex == value)
                {
                    return;
                }

                selectedModelIndex = value;
                NotifyOfPropertyChange(() => SelectedModelIndex);

                #region 商城埋点
                // Only indices 2 and 3 are recorded, with the action code computed as index plus
                // 6: index 2 sends (StatisticsActionEnum)8 and index 3 sends
                // (StatisticsActionEnum)9. Nothing is sent while no user is stored. Re-selecting
                // the current index returns early above, so it sends no second record.
                if (selectedModelIndex == 2 || selectedModelIndex == 3)
                {
                    if (ConstConfig.UserDto != null)
                    { 
                        iiGameServerClient.AddStatistics(new StatisticsDto
                        {
                            UserId = ConstConfig.UserDto.UserId,
                            Action = (StatisticsActionEnum)(selectedModelIndex + 6)
                        });
                    }
                }
                #endregion
            }
        }

        private bool _isLogin;
        public bool IsLogin
        {
            get { return _isLogin; }
            set
            {
                if (_isLogin == value)
                {
                    return;
                }

                _isLogin = value;
                NotifyOfPropertyChange(() => IsLogin);
            }
        }

        /// <summary>
        /// Acts only when the stored user is really gone. Resetting to 0 sends no statistic,
        /// because 0 is neither 2 nor 3.
        /// </summary>
        public void Handle(LoginOutEventMessage message)
        {
            if (ConstConfig.UserDto == null)
            {
                if (SelectedModelIndex == 3 || SelectedModelIndex == 2)
                {
                    SelectedModelIndex = 0;
                }
                IsLogin = false;
            }
        }

        /// <summary>
        /// Only ever sets the flag. A message that arrives with no stored user leaves IsLogin as it
        /// was.
        /// </summary>
        public void Handle(UserInfoEventMessage message)
        {
            if (ConstConfig.UserDto != null)
            {
                IsLogin = true;
            }
        }
    }
}
