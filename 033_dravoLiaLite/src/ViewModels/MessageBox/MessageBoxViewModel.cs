/*
 * Builds a WPF message box on Stylet's Screen and shows it as a modal dialog. Static tables map
 * each button set to its ordered results, each result to a fallback label, and each image to a
 * system icon and sound. Setup must run before the dialog opens: it fills the button list, picks
 * the default and cancel buttons, and sets the text, icon and layout. A click stores the chosen
 * result and closes the dialog; ShowMessageBoxEx wraps all of this on the UI thread and returns
 * that result.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Media;
using System.Windows;
using Stylet;

namespace dravoLia.Lite.ViewModels.MessageBox
{
    public class MessageBoxViewModel : Screen, IMessageBoxViewModel
    {
        /// <summary>
        /// Fallback labels that Setup uses for any result missing from the caller's labels; because
        /// the table is static, a change here affects every later message box.
        /// </summary>
        public static IDictionary<MessageBoxResult, string> ButtonLabels { get; set; } = new Dictionary<MessageBoxResult, string>
        {
            { MessageBoxResult.OK, "OK" },
            { MessageBoxResult.Cancel, "Cancel" },
            { MessageBoxResult.Yes, "Yes" },
            { MessageBoxResult.No, "No" }
        };

        /// <summary>
        /// The array order is the button order in the list, and it also decides Setup's fallbacks:
        /// the first entry becomes the default button and the last entry becomes the cancel button.
        /// </summary>
        public static IDictionary<MessageBoxButton, MessageBoxResult[]> ButtonToResults { get; set; } = new Dictionary<MessageBoxButton, MessageBoxResult[]>
        {
            { MessageBoxButton.OK, new[] { MessageBoxResult.OK } },
            { MessageBoxButton.OKCancel, new[] { MessageBoxResult.OK, MessageBoxResult.Cancel } },
            { MessageBoxButton.YesNo, new[] { MessageBoxResult.Yes, MessageBoxResult.No } },
            { MessageBoxButton.YesNoCancel, new[] { MessageBoxResult.No, MessageBoxResult.Yes, MessageBoxResult.Cancel } }
        };

        /// <summary>
        /// Error and Stop share Hand's enum value, Warning shares Exclamation's and Information
        /// shares Asterisk's, so every MessageBoxImage value finds an entry here; None maps to
        /// null, so ImageIcon is null.
        /// </summary>
        public static IDictionary<MessageBoxImage, Icon> IconMapping { get; set; } = new Dictionary<MessageBoxImage, Icon>
        {
            { MessageBoxImage.None, null },
            { MessageBoxImage.Hand, SystemIcons.Error },
            { MessageBoxImage.Question, SystemIcons.Question },
            { MessageBoxImage.Exclamation, SystemIcons.Exclamation },
            { MessageBoxImage.Asterisk, SystemIcons.Information }
        };

        /// <summary>
        /// None maps to null, and OnViewLoaded skips a null sound.
        /// </summary>
        public static IDictionary<MessageBoxImage, SystemSound> SoundMapping { get; set; } = new Dictionary<MessageBoxImage, SystemSound>
        {
            { MessageBoxImage.None, null },
            { MessageBoxImage.Hand, SystemSounds.Hand },
            { MessageBoxImage.Question, SystemSounds.Question },
            { MessageBoxImage.Exclamation, SystemSounds.Exclamation },
            { MessageBoxImage.Asterisk, SystemSounds.Asterisk },
        };

        public static FlowDirection DefaultFlowDirection { get; set; } = FlowDirection.LeftToRight;
        public static TextAlignment DefaultTextAlignment { get; set; } = TextAlignment.Left;

        public void Setup(
            string messageBoxText,
            string caption = null,
            MessageBoxButton buttons = MessageBoxButton.OK,
            MessageBoxImage icon = MessageBoxImage.None,
            MessageBoxResult defaultResult = MessageBoxResult.None,
            MessageBoxResult cancelResult = MessageBoxResult.None,
            IDictionary<MessageBoxResult, string> buttonLabels = null,
            FlowDirection? flowDirection = null,
            TextAlignment? textAlignment = null
        )
        {
            this.Text = messageBoxText;
            this.DisplayName = caption;
            this.Icon = icon;

            // The collection is assigned before the loop, so ButtonList raises one property
            // notice; buttons added afterwards reach the view through the collection's own change
            // notices.
            var buttonList = new BindableCollection<LabelledValue<MessageBoxResult>>();
            this.ButtonList = buttonList;

            foreach (var itemResult in ButtonToResults[buttons])
            {
                // A caller label wins; otherwise the static ButtonLabels entry is used, which has
                // every result that ButtonToResults can produce.
                if (buttonLabels == null || !buttonLabels.TryGetValue(itemResult, out var buttonLabel))
                {
                    buttonLabel = ButtonLabels[itemResult];
                }

                var itemButton = new LabelledValue<MessageBoxResult>(buttonLabel, itemResult);
                buttonList.Add(itemButton);

                if (itemResult == defaultResult)
                {
                    this.DefaultButton = itemButton;
                }
                else if (itemResult == cancelResult)
                {
                    this.CancelButton = itemButton;
                }
            }

            // If defaultResult is None, the first button becomes the default; any other value that
            // matched no button throws. For example, YesNoCancel with both results None gives the
            // list No, Yes, Cancel, so No is the default and Cancel the cancel button, while OK
            // with defaultResult Yes throws.
            if (this.DefaultButton == null)
            {
                if (defaultResult == MessageBoxResult.None && this.ButtonList.Any())
                {
                    this.DefaultButton = buttonList[0];
                }
                else
                {
                    throw new ArgumentException($"{nameof(DefaultButton)} set to a button which doesn't appear in Buttons");
                }
            }

            // Same rule for the cancel button, but the fallback is the last button instead of the
            // first.
            if (this.CancelButton == null)
            {
                if (cancelResult == MessageBoxResult.None && this.ButtonList.Any())
                {
                    this.CancelButton = buttonList.Last();
                }
                else
                {
                    throw new ArgumentException($"{nameof(CancelButton)} set to a button which doesn't appear in Buttons");
                }
            }

            // Null arguments fall back to the static defaults, which are left-to-right and
            // left-aligned unless changed.
            this.FlowDirection = flowDirection ?? DefaultFlowDirection;
            this.TextAlignment = textAlignment ?? DefaultTextAlignment;
        }

        private IObservableCollection<LabelledValue<MessageBoxResult>> buttonList;
        public IObservableCollection<LabelledValue<MessageBoxResult>> ButtonList
        {
            get { return this.buttonList; }
            protected set
            {
                // Setters skip unchanged values so the view gets no extra notices; object.Equals
                // here means only a different collection instance counts as a change.
                if (object.Equals(this.buttonList, value))
                    return;
                this.buttonList = value;
                this.NotifyOfPropertyChange(() => this.ButtonList);
            }
        }

        private LabelledValue<MessageBoxResult> defaultButton;
        public LabelledValue<MessageBoxResult> DefaultButton
        {
            get { return this.defaultButton; }
            protected set
            {
                if (object.Equals(this.defaultButton, value))
                    return;
                this.defaultButton = value;
                this.NotifyOfPropertyChange(() => this.DefaultButton);
            }
        }

        private LabelledValue<MessageBoxResult> cancelButton;
        public LabelledValue<MessageBoxResult> CancelButton
        {
            get { return this.cancelButton; }
            protected set
            {
                if (object.Equals(this.cancelButton, value))
                    return;
                this.cancelButton = value;
                this.NotifyOfPropertyChange(() => this.CancelButton);
            }
        }

        private string text;
        public virtual string Text
        {
            get { return this.text; }
            protected set
            {
                if (String.Equals(this.text, value, StringComparison.Ordinal))
                    return;
                this.text = value;
                // TextIsMultiline is computed from Text and has no field of its own, so its notice
                // has to be raised here whenever Text changes.
                this.NotifyOfPropertyChange(() => this.TextIsMultiline);
                this.NotifyOfPropertyChange(() => this.Text);
            }
        }

        public virtual bool TextIsMultiline
        {
            // Only a line feed counts, so text split by a lone carriage return is not treated as
            // multiline.
            get { return Text.Contains("\n"); }
        }

        private MessageBoxImage icon;
        public virtual MessageBoxImage Icon
        {
            get { return this.icon; }
            protected set
            {
                if (this.icon == value)
                    return;
                this.icon = value;
                // ImageIcon is looked up from Icon through IconMapping, so it is notified together
                // with Icon.
                this.NotifyOfPropertyChange(() => this.ImageIcon);
                this.NotifyOfPropertyChange(() => this.Icon);
            }
        }

        public virtual Icon ImageIcon
        {
            get { return IconMapping[this.Icon]; }
        }

        private FlowDirection flowDirection;
        public virtual FlowDirection FlowDirection
        {
            get { return this.flowDirection; }
            protected set
            {
                if (this.flowDirection == value)
                    return;
                this.flowDirection = value;
                this.NotifyOfPropertyChange(() => this.FlowDirection);
            }
        }

        private TextAlignment textAlignment;
        public virtual TextAlignment TextAlignment
        {
            get { return this.textAlignment; }
            protected set
            {
                if (this.textAlignment == value)
                    return;
                this.textAlignment = value;
                this.NotifyOfPropertyChange(() => this.TextAlignment);
            }
        }

        private MessageBoxResult clickedButton;
        public virtual MessageBoxResult ClickedButton
        {
            get { return this.clickedButton; }
            // Keeps None, the enum default, unless ButtonClicked runs, so closing the dialog by
            // other means returns None to ShowMessageBoxEx.
            protected set
            {
                if (this.clickedButton == value)
                    return;
                this.clickedButton = value;
                this.NotifyOfPropertyChange(() => this.ClickedButton);
            }
        }

        protected override void OnViewLoaded()
        {
            // Plays the sound mapped to the icon once the view has loaded; TryGetValue avoids a
            // throw for a value missing from the table.
            if (SoundMapping.TryGetValue(this.Icon, out var sound))
            {
                sound?.Play();
            }
        }

        public void ButtonClicked(MessageBoxResult button)
        {
            // The result is stored before closing so it is already in place when ShowDialog
            // returns; true is passed as the dialog result.
            this.ClickedButton = button;
            this.RequestClose(true);
        }
    }

    public static class WindowManagerEx
    {
        public static MessageBoxResult ShowMessageBoxEx(
            this IWindowManager windowManager,
            string messageBoxText,
            string caption = "",
            MessageBoxButton buttons = MessageBoxButton.OK,
            MessageBoxImage icon = MessageBoxImage.None,
            MessageBoxResult defaultResult = MessageBoxResult.None,
            MessageBoxResult cancelResult = MessageBoxResult.None,
            FlowDirection? flowDirection = null,
            TextAlignment? textAlignment = null
        )
        {
            // These labels are fixed Chinese strings and do not depend on the current language;
            // Yes shares OK's label and No shares Cancel's.
            var vm = new MessageBoxViewModel();

            var MessageBoxButtonLabels = new Dictionary<MessageBoxResult, string>
            {
                { MessageBoxResult.Yes, "确定" },
                { MessageBoxResult.No, "取消" },

                { MessageBoxResult.OK, "确定" },
                { MessageBoxResult.Cancel, "取消" },
            };
            // Setup and ShowDialog run synchronously on the UI thread, so a caller on any thread
            // blocks until the dialog closes and only then reads ClickedButton.
            Execute.OnUIThreadSync(() =>
            {
                vm.Setup(messageBoxText, caption, buttons, icon, defaultResult, cancelResult, MessageBoxButtonLabels, flowDirection, textAlignment);
                windowManager.ShowDialog(vm);
            });
            return vm.ClickedButton;
        }
    }
}
