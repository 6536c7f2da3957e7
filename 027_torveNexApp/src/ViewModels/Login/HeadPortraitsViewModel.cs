/*
 * Lets the signed-in user pick a new avatar, either from a server library or from a local image
 * file, and an avatar frame, then saves the choice to the server. When the view loads, it copies
 * the current avatar and frame from ConstConfig.UserDto and fetches the user's library on a pool
 * thread, sorting items by Type into an avatar array and a frame array. The selection handlers
 * copy the chosen item's HeadImg into HeadImgUrl or HeadPortraitsUrl, and SelectImage puts a local
 * path into HeadImgUrl and sets IsUploadFile. Save and Save1 run the two submit methods on a pool
 * thread. On success, each updates ConstConfig.UserDto, publishes an event message on the UI
 * thread and closes the screen.
 */
#region

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using torveNex.App.EventMessages;
using torveNex.Web.nordeTiaServer;
using torveNex.Web.nordeTiaServer.Dtos;
using MvvmDialogs;
using Stylet;
using MessageBoxResult = System.Windows.MessageBoxResult;

#endregion

namespace torveNex.App.ViewModels.Login
{
    public class HeadPortraitsViewModel : Screen
    {
        private string headImgUrl;
        /// <summary>
        /// Default frame image, which stays in place only when ConstConfig.UserDto is null at load
        /// time.
        /// </summary>
        private string headPortraitsUrl = "/Resource/Images/MainView/AvatarFrame.png";
        private readonly IDialogService DialogService = new DialogService();
        private IEventAggregator eventAggregator;
        private IiGameServerClient iiGameServerClient;
        private IWindowManager windowManager;
        public HeadPortraitsViewModel(IiGameServerClient iiGameServerClient, IEventAggregator eventAggregator, IWindowManager windowManager)
        {
            this.eventAggregator = eventAggregator;
            this.iiGameServerClient = iiGameServerClient;
            this.windowManager = windowManager;

        }

        /// <summary>
        /// Each bindable property raises a change notification only when the value really differs,
        /// using an ordinal compare for strings, so setting the same URL again causes no redraw.
        /// </summary>
        public string HeadImgUrl
        {
            get => headImgUrl;
            set
            {
                if (string.Equals(headImgUrl, value, StringComparison.Ordinal))
                {
                    return;
                }

                headImgUrl = value;
                OnPropertyChanged(nameof(HeadImgUrl));
            }
        }

        public string HeadPortraitsUrl
        {
            get => headPortraitsUrl;
            set
            {
                if (string.Equals(headPortraitsUrl, value, StringComparison.Ordinal))
                {
                    return;
                }

                headPortraitsUrl = value;
                OnPropertyChanged(nameof(HeadPortraitsUrl));
            }
        }


        private bool Init = false;

        /// <summary>
        /// This runs on each view load, so the preview goes back to the user's saved avatar and
        /// frame. The library is fetched in the background, so the view shows before the lists
        /// fill.
        /// </summary>
        protected override void OnViewLoaded()
        {
            if (ConstConfig.UserDto != null)
            {
                HeadImgUrl = ConstConfig.UserDto.HeadImgUrl;
                HeadPortraitsUrl = ConstConfig.UserDto.AvatarFrame;
            }


            if (!Init)
            {
                Init = true;
            }

            Task.Run(() =>
            {
                GetUserAvatarLibrary();
            });
        }

        private UserAvatarLibraryDto[] userAvatarLibraryDtos;

        /// <summary>
        /// Arrays are compared by reference, so any newly built array raises a notification even if
        /// its contents match the old one.
        /// </summary>
        public UserAvatarLibraryDto[] UserAvatarLibraryDtos
        {
            get => userAvatarLibraryDtos;
            set
            {
                if (Equals(userAvatarLibraryDtos, value))
                {
                    return;
                }

                userAvatarLibraryDtos = value;
                OnPropertyChanged(nameof(UserAvatarLibraryDtos));
            }
        }


        private UserAvatarLibraryDto[] userAvatarFrameDtos;
        public UserAvatarLibraryDto[] UserAvatarFrameDtos
        {
            get => userAvatarFrameDtos;
            set
            {
                if (Equals(userAvatarFrameDtos, value))
                {
                    return;
                }

                userAvatarFrameDtos = value;
                OnPropertyChanged(nameof(UserAvatarFrameDtos));
            }
        }

        /// <summary>
        /// Returns early without a user. If the response or its Data is null, both arrays keep
        /// their old values, which are null before the first successful fetch.
        /// </summary>
        private async void GetUserAvatarLibrary()
        {

            if (ConstConfig.UserDto == null)
            {
                return;
            }
            var result = await iiGameServerClient.GetUserAvatarLibrary(ConstConfig.UserDto.UserId);

            if (result is { Data: not null })
            {
                var UserAvatarLibraryList = new List<UserAvatarLibraryDto>();
                var UserAvatarFrameList = new List<UserAvatarLibraryDto>();

                // Items go to the avatar list when Type equals the first literal and to the frame
                // list when it equals either of the other two, and items with any other Type are
                // dropped. For example, three items typed with the first literal, the third
                // literal and something else give one avatar, one frame, and one item ignored.
                foreach (var item in result.Data)
                {

                    if (item.Type == "头像")
                    {
                        UserAvatarLibraryList.Add(item);

                    }
                    else if (item.Type == "头框" || item.Type == "用户头框")
                    {
                        UserAvatarFrameList.Add(item);
                    }

                }

                // Both arrays are always replaced after a successful fetch, so the bound lists
                // refresh even when a list comes back empty.
                UserAvatarLibraryDtos = UserAvatarLibraryList.ToArray();
                UserAvatarFrameDtos = UserAvatarFrameList.ToArray();
            }

        }


        public void Close()
        {
            this.RequestClose();
        }

        private UserAvatarLibraryDto selectedUserAvatarLibraryDto;

        public UserAvatarLibraryDto SelectedUserAvatarLibraryDto
        {
            get => selectedUserAvatarLibraryDto;
            set
            {
                if (Equals(selectedUserAvatarLibraryDto, value))
                {
                    return;
                }

                selectedUserAvatarLibraryDto = value;
                OnPropertyChanged(nameof(SelectedUserAvatarLibraryDto));
            }
        }

        private UserAvatarLibraryDto selectedUserAvatarFrameDtoDto;

        public UserAvatarLibraryDto SelectedUserAvatarFrameDtoDto
        {
            get => selectedUserAvatarFrameDtoDto;
            set
            {
                if (Equals(selectedUserAvatarFrameDtoDto, value))
                {
                    return;
                }

                selectedUserAvatarFrameDtoDto = value;
                OnPropertyChanged(nameof(SelectedUserAvatarFrameDtoDto));
            }
        }

        /// <summary>
        ///     选中
        /// </summary>
        public void SelectionChanged()
        {
            // Choosing a library avatar clears IsUploadFile, so a later Save sends this URL to
            // UpdateUserAvatar instead of uploading an earlier local file.
            if (SelectedUserAvatarLibraryDto != null)
            {
                IsUploadFile = false;
                HeadImgUrl = SelectedUserAvatarLibraryDto.HeadImg;
            }
        }

        /// <summary>
        ///     选中
        /// </summary>
        public void SelectionChanged1()
        {
            // This only changes the frame preview; nothing reaches the server until Save1.
            if (SelectedUserAvatarFrameDtoDto != null)
            {
                HeadPortraitsUrl = SelectedUserAvatarFrameDtoDto.HeadImg;
            }
        }

        /// <summary>
        /// True while HeadImgUrl holds a local file path chosen in SelectImage rather than a server
        /// URL.
        /// </summary>
        private bool IsUploadFile = false;

        public void SelectImage()
        {
            var dlg = new System.Windows.Forms.OpenFileDialog();
            dlg.Title = Language.Login_BS0047;
            dlg.Filter = "Image|*.jpg;*.png;*.jpeg";
            if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                var fileInfo = new FileInfo(dlg.FileName);
                // The limit is 3 × 1024 × 1024 bytes. A file of 3,145,728 bytes passes, and one of
                // 3,145,729 bytes shows the size message and leaves the current selection
                // unchanged.
                if (fileInfo.Length > 3145728)
                {
                    WindowManagerEx.ShowMessageBoxEx(windowManager, Language.Login_BS0048, "", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.None, System.Windows.MessageBoxResult.None, System.Windows.MessageBoxResult.None);
                    return;
                }

                // The local path becomes the preview source, and the flag marks it for upload on
                // Save.
                HeadImgUrl = dlg.FileName;
                IsUploadFile = true;
            }
        }

        /// <summary>
        /// Returns at once. The outcome reaches the user only through a message box, the published
        /// event, or the screen closing.
        /// </summary>
        public void Save()
        {
            Task.Run(() =>
            {
                EditUserInfoAsync();
            });

        }

        /// <summary>
        ///     用户提交
        /// </summary>
        public async void EditUserInfoAsync()
        {
            // With an empty HeadImgUrl or no signed-in user, nothing happens and the screen stays
            // open.
            if (!string.IsNullOrEmpty(HeadImgUrl))
            {
                if (ConstConfig.UserDto != null)
                {
                    if (IsUploadFile)
                    {
                        // The upload sends the local file. On success the server URL comes back in
                        // Data and replaces the local path in both HeadImgUrl and the shared user
                        // record.
                        var result = await iiGameServerClient.UploadAvatar(HeadImgUrl, ConstConfig.UserDto.UserId);
                        if (result != null)
                        {
                            if (result.Code == 0)
                            {
                                // Code 0 with empty Data changes nothing, so the screen stays open
                                // and the file is still marked for upload.
                                if (!string.IsNullOrEmpty(result.Data))
                                {
                                    HeadImgUrl = result.Data;
                                    ConstConfig.UserDto.HeadImgUrl = result.Data;
                                    IsUploadFile = false;
                                    // The method runs on a pool thread, so publishing and closing
                                    // are marshalled to the UI thread. Subscribers receive the
                                    // saved URL before the screen closes.
                                    Execute.OnUIThreadSync(() =>
                                    {
                                        eventAggregator.Publish(new HeadPortraitsEventMessage { HeadImgUrl = ConstConfig.UserDto.HeadImgUrl });
                                        RequestClose();
                                    });
                                }
                            }
                            else
                            {
                                if (!string.IsNullOrEmpty(result.Message))
                                {
                                    // A failed call with a server message shows that message. A
                                    // failure with no message and any code other than 10025 shows
                                    // nothing.
                                    WindowManagerEx.ShowMessageBoxEx(windowManager, result.Message, "", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.None, System.Windows.MessageBoxResult.None, System.Windows.MessageBoxResult.None);
                                    return;
                                }
                                else
                                {
                                    // 10025 is the one server code that gets a fixed localized
                                    // message when the server sends no text.
                                    if (result.Code == 10025)
                                    {
                                        WindowManagerEx.ShowMessageBoxEx(windowManager, Language.Forum_BS0029, "", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.None, System.Windows.MessageBoxResult.None, System.Windows.MessageBoxResult.None);
                                        return;
                                    }
                                }


                            }
                        }
                        // A failed upload keeps IsUploadFile set, so saving again uploads the
                        // local file again instead of sending its path as the avatar URL.
                    }
                    else
                    {

                        Trace.WriteLine(ConstConfig.UserDto.HeadImgUrl);
                        // If the selected URL matches the saved one, the screen just closes
                        // without a server call.
                        if (HeadImgUrl != ConstConfig.UserDto.HeadImgUrl)
                        {
                            // The shared user record is changed only after the server confirms
                            // with code 0, so a failed call can be saved again.
                            var result = await iiGameServerClient.UpdateUserAvatar(ConstConfig.UserDto.UserId,
                                HeadImgUrl);
                            if (result != null)
                            {
                                if (result.Code == 0)
                                {
                                    ConstConfig.UserDto.HeadImgUrl = HeadImgUrl;

                                    // Uses the view's dispatcher for the same reason as the upload
                                    // branch, so View must still be attached when the call
                                    // returns.
                                    View.Dispatcher.Invoke(() =>
                                    {
                                        eventAggregator.Publish(new HeadPortraitsEventMessage { HeadImgUrl = ConstConfig.UserDto.HeadImgUrl });

                                        RequestClose();
                                    });

                                }
                                else
                                {
                                    // A failure with an empty message is silent, and the screen
                                    // stays open so the user can try again.
                                    if (!string.IsNullOrEmpty(result.Message))
                                    {
                                        WindowManagerEx.ShowMessageBoxEx(windowManager, result.Message, "", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.None, System.Windows.MessageBoxResult.None, System.Windows.MessageBoxResult.None);

                                    }
                                }
                            }
                        }
                        else
                        {

                            // Nothing changed, so there is nothing to publish; the screen only
                            // closes.
                            View.Dispatcher.Invoke(() =>
                            {
                                RequestClose();
                            });

                        }


                    }


                }
            }
        }

        /// <summary>
        /// Frame counterpart of Save: it starts UserSetDefaultAvatarFrame on a pool thread and
        /// returns immediately.
        /// </summary>
        public void Save1()
        {
            Task.Run(() =>
            {
                UserSetDefaultAvatarFrame();
            });
        }
        /// <summary>
        /// 用户设置默认头框
        /// </summary>
        public async void UserSetDefaultAvatarFrame()
        {
            if (!string.IsNullOrEmpty(HeadPortraitsUrl))
            {
                if (ConstConfig.UserDto != null)
                {
                    // An unchanged frame closes the screen with no server call and no event.
                    if (HeadPortraitsUrl == ConstConfig.UserDto.AvatarFrame)
                    {
                        View.Dispatcher.Invoke(() =>
                        {
                            RequestClose();
                        });
                        return;
                    }
                    // The frame's image URL is what gets sent, because HeadPortraitsUrl holds the
                    // HeadImg of the chosen frame item.
                    var result = await iiGameServerClient.UserSetDefaultAvatarFrame(ConstConfig.UserDto.UserId, HeadPortraitsUrl);
                    if (result != null)
                    {
                        if (result.Code == 0)
                        {
                            // The shared record changes only after code 0, so a failed call leaves
                            // the saved frame as it was and can be retried.
                            ConstConfig.UserDto.AvatarFrame = HeadPortraitsUrl;
                            View.Dispatcher.Invoke(() =>
                            {
                                // Subscribers get the new frame URL through a separate message
                                // type from the avatar one, so the avatar and frame updates can be
                                // handled on their own.
                                eventAggregator.Publish(new AvatarFrameEventMessage { AvatarFrameUrl = ConstConfig.UserDto.AvatarFrame });

                                RequestClose();
                            });
                        }
                        else
                        {
                            // As with the avatar path, a failure without a message gives no
                            // feedback and keeps the screen open.
                            if (!string.IsNullOrEmpty(result.Message))
                            {
                                WindowManagerEx.ShowMessageBoxEx(windowManager, result.Message, "", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.None, System.Windows.MessageBoxResult.None, System.Windows.MessageBoxResult.None);

                            }
                        }
                    }
                }
            }

        }
    }
}
