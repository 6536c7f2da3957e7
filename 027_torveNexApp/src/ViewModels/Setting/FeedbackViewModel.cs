/*
 * Collects a problem description, contact details and a category for a feedback screen, then sends
 * them to the server client. Submit checks the two text fields and starts AddFeedback on a
 * thread-pool task. AddFeedback builds the request, awaits the server, and shows a success or
 * failure message box. On success it empties both text fields, and the category is kept.
 */
using System;
using System.Threading.Tasks;
using Castle.Core.Logging;
using torveNex.Web.nordeTiaServer;
using Stylet;

namespace torveNex.App.ViewModels.Setting
{
    /// <summary>
    ///  意见反馈
    /// </summary>
    public class FeedbackViewModel : Screen
    {
        private IiGameServerClient iiGameServerClient;

        private IEventAggregator eventAggregator;

        private ILogger logger;

        private IWindowManager windowManager;

        /// <summary>
        /// 构造
        /// </summary>
        public FeedbackViewModel(IiGameServerClient iiGameServerClient, IEventAggregator eventAggregator, IWindowManager windowManager)
        {
            this.iiGameServerClient = iiGameServerClient;
            this.eventAggregator = eventAggregator;
            this.windowManager = windowManager;
        }

        #region Property

        private string pronlemContent;
        /// <summary>
        /// 问题描述
        /// </summary>
        public string ProblemContent
        {
            get { return pronlemContent; }
            set
            {
                // Comparing ordinally and returning early means bindings are only notified when
                // the text actually changes.
                if (string.Equals(pronlemContent, value, StringComparison.Ordinal)) return;
                pronlemContent = value;
                NotifyOfPropertyChange(nameof(ProblemContent));
            }
        }


        private string contact;
        /// <summary>
        /// 联系方式
        /// </summary>
        public string Contact
        {
            get { return contact; }
            set
            {
                if (string.Equals(contact, value, StringComparison.Ordinal)) return;
                contact = value;
                NotifyOfPropertyChange(nameof(Contact));
            }
        }

        /// <summary>
        /// This is a zero-based category index, which AddFeedback shifts by one before sending.
        /// </summary>
        private int _Class;
        /// <summary>
        /// 分类
        /// </summary>
        public int Class
        {
            get => _Class;
            set
            {
                if (_Class == value) return;
                _Class = value;
                NotifyOfPropertyChange(() => Class);
            }
        }

        #endregion

        /// <summary>
        /// 提交
        /// </summary>
        public void Submit()
        {
            // The description is checked before the contact, so when both are empty only the
            // description message is shown.
            if (string.IsNullOrEmpty(ProblemContent))
            {
                WindowManagerEx.ShowMessageBoxEx(windowManager, Language.FeedbackView_BS0010, "");
                return;
            }
            if (string.IsNullOrEmpty(Contact))
            {
                WindowManagerEx.ShowMessageBoxEx(windowManager, Language.FeedbackView_BS0011, "");
                return;
            }
            // The task is discarded, so Submit returns at once without waiting for the server.
            _ = Task.Run(() =>
              {
                  AddFeedback();
              });
        }

        /// <summary>
        /// 添加反馈
        /// </summary>
        public async void AddFeedback()
        {
            if (iiGameServerClient != null)
            {
                // Class is sent one higher than the selected index, so index 0 goes out as 1.
                FeedbackDto feedbackDto = new FeedbackDto()
                {
                    Class = Class + 1,
                    Contact = Contact,
                    Content = ProblemContent,
                };

                var response = await iiGameServerClient.AddFeedback(feedbackDto);
                // Success needs a non-null response with Success true and Code 0. Every other
                // outcome falls through to the failure message.
                if (response != null && response.Success && response.Code == 0 && windowManager != null)
                {
                    WindowManagerEx.ShowMessageBoxEx(windowManager, Language.FeedbackView_BS0012, "");
                    // The chained assignment sets Contact and then ProblemContent to "", and each
                    // setter raises its own change notification.
                    ProblemContent = Contact = "";
                    return;
                }
            }
            // This runs when the client is null or the response is not a success.
            WindowManagerEx.ShowMessageBoxEx(windowManager, Language.FeedbackView_BS0013, "");
        }
    }
}
