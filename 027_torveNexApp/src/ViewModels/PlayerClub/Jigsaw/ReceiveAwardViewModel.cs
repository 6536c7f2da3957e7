/*
 * Dialog screen that shows a user's wallpaper details, with data supplied through
 * SetUserWallpaper. ReceiveWallpaper closes it after raising ReceiveWallpaperClick, and
 * ButtonClicked closes it directly.
 */
using torveNex.App.BindingModels;
using torveNex.App.Views.PlayerClub;
using torveNex.Web.nordeTiaServer;
using Newtonsoft.Json;
using Stylet;
using System;
using System.Windows;

namespace torveNex.App.ViewModels.PlayerClub.Jigsaw
{
    public class ReceiveAwardViewModel: Screen
    {
        /// <summary>
        /// 获取兑换墙纸的用户资料
        /// </summary>
        private UserWallpaperBindingModel userWallpaperBindingModel;

        public UserWallpaperBindingModel UserWallpaperBindingModel
        {
            get
            {
                return this.userWallpaperBindingModel;
            }

            set
            {
                if (object.Equals(this.userWallpaperBindingModel, value))
                {
                    return;
                }

                this.userWallpaperBindingModel = value;
                this.NotifyOfPropertyChange("UserWallpaperBindingModel");
            }
        }

        /// <summary>
        /// 设置用户墙纸数据
        /// </summary>
        /// <param name="UserWallpaperBindingModel"></param>
        public void SetUserWallpaper(UserWallpaperBindingModel UserWallpaperBindingModel)
        {
            this.UserWallpaperBindingModel = UserWallpaperBindingModel;         
            // An empty AvatarFrame is replaced with null, so an empty frame and a missing frame
            // look the same to bindings.
            if (string.IsNullOrEmpty(this.UserWallpaperBindingModel.AvatarFrame))
            {
                this.UserWallpaperBindingModel.AvatarFrame = null;
            }

        }

        /// <summary>
        /// 领取墙纸操作
        /// </summary>
        public event RoutedEventHandler ReceiveWallpaperClick;
        /// <summary>
        /// 兑换墙纸点击事件
        /// </summary>
        public void ReceiveWallpaper()
        {
            // With no subscriber the dialog stays open. With one, the handler runs first and then
            // the dialog asks to close.
            if (ReceiveWallpaperClick != null)
            {
                ReceiveWallpaperClick(this, new RoutedEventArgs());
                this.RequestClose();
            }
        }

        /// <summary>
        /// 按钮操作方法
        /// </summary>
        public void ButtonClicked()
        {
            // Closes without raising ReceiveWallpaperClick.
            this.RequestClose();
        }
    }
}
