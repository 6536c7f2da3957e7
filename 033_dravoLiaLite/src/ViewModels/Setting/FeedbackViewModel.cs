/*
 * Settings feedback tab: a problem description, a contact and a category, sent to the server's
 * feedback call. Both texts are required; the send runs off the UI thread, and the form is cleared
 * only after the server confirms, so a failed send keeps the text for a retry.
 */
using System;
using System.Threading.Tasks;
using dravoLia.Lite.ViewModels.MessageBox;
using Stylet;
using torveNex.Web.nordeTiaServer;

namespace dravoLia.Lite.ViewModels.Setting
{
    public class FeedbackViewModel : Screen
    {
        private readonly IiGameServerClient iiGameServerClient;

        private readonly IWindowManager windowManager;

        public FeedbackViewModel(IiGameServerClient iiGameServerClient, IWindowManager windowManager)
        {
            this.iiGameServerClient = iiGameServerClient;
            this.windowManager = windowManager;
        }

        private string problemContent;
        /// <summary>
        /// 问题描述
        /// </summary>
        public string ProblemContent
        {
            get { return problemContent; }
            set
            {
                if (string.Equals(problemContent, value, StringComparison.Ordinal)) return;
                problemContent = value;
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

        private int _Class;
        /// <summary>
        /// 分类: the selected index, sent counted from 1
        /// </summary>
        public int Class
        {
            get => _Class;
            set
            {
                if (_Class == value) return;
                _Class = value;
                NotifyOfPropertyChange(nameof(Class));
            }
        }

        /// <summary>
        /// 提交
        /// </summary>
        public void Submit()
        {
            if (string.IsNullOrEmpty(ProblemContent))
            {
                Tip(Language.FeedbackView_BS0010);
                return;
            }
            if (string.IsNullOrEmpty(Contact))
            {
                Tip(Language.FeedbackView_BS0011);
                return;
            }
            Task.Run(AddFeedback);
        }

        /// <summary>
        /// 添加反馈
        /// </summary>
        private async Task AddFeedback()
        {
            var response = await iiGameServerClient.AddFeedback(new FeedbackDto { Class = Class + 1, Contact = Contact, Content = ProblemContent });
            if (response != null && response.Success && response.Code == 0)
            {
                ProblemContent = Contact = "";
                Tip(Language.FeedbackView_BS0012);
                return;
            }
            Tip(Language.FeedbackView_BS0013);
        }

        private void Tip(string text) => windowManager.ShowMessageBoxEx(text);
    }
}
