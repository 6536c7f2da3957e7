/*
 * Backs a dialog with a message, a caption, an icon and a row of result buttons. Setup must run
 * before the view is shown: it turns the requested button set into labelled buttons using the
 * static tables, picks the default and cancel buttons, and fixes flow direction and text
 * alignment. When the view loads, the sound mapped to the icon plays. A button click records its
 * result in ClickedButton and closes the dialog, and the caller reads that property afterwards.
 */
using Stylet;
using System.Collections.Generic;
using System.Windows;
using System.Linq;
using System.Drawing;
using System.Media;

namespace torveNex.App.ViewModels
{
    public class MessageBoxViewModel : Screen, IMessageBoxViewModel
    {
        /// <summary>
        /// These static tables are shared by every instance and read at call time. Replacing or
        /// editing one therefore affects every later dialog.
        /// </summary>
        public static IDictionary<MessageBoxResult, string> ButtonLabels { get; set; }
        public static IDictionary<MessageBoxButton, MessageBoxResult[]> ButtonToResults { get; set; }
        public static IDictionary<MessageBoxImage, Icon> IconMapping { get; set; }
        public static IDictionary<MessageBoxImage, SystemSound> SoundMapping { get; set; }
        public static FlowDirection DefaultFlowDirection { get; set; }
        public static TextAlignment DefaultTextAlignment { get; set; }

        /// <summary>
        /// The box's width; NaN (the default) sizes it to its text.
        /// </summary>
        public double Width { get; set; } = double.NaN;

        static MessageBoxViewModel()
        {
            ButtonLabels = new Dictionary<MessageBoxResult, string>
            {
                { MessageBoxResult.OK, "OK" },
                { MessageBoxResult.Cancel, "Cancel" },
                { MessageBoxResult.Yes, "Yes" },
                { MessageBoxResult.No, "No" }
            };

            ButtonToResults = new Dictionary<MessageBoxButton, MessageBoxResult[]>
            {
                { MessageBoxButton.OK, new[] { MessageBoxResult.OK } },
                { MessageBoxButton.OKCancel, new[] { MessageBoxResult.OK, MessageBoxResult.Cancel } },
                { MessageBoxButton.YesNo, new[] { MessageBoxResult.Yes, MessageBoxResult.No } },
                { MessageBoxButton.YesNoCancel, new[] { MessageBoxResult.Yes, MessageBoxResult.No, MessageBoxResult.Cancel } },
            };

            // Error, Stop, Warning and Information share values with Hand, Exclamation and
            // Asterisk, so these five keys cover every MessageBoxImage member. None maps to no
            // icon.
            IconMapping = new Dictionary<MessageBoxImage, Icon>
            {
                { MessageBoxImage.None, null },
                { MessageBoxImage.Hand, SystemIcons.Error },
                { MessageBoxImage.Question, SystemIcons.Question },
                { MessageBoxImage.Exclamation, SystemIcons.Exclamation },
                { MessageBoxImage.Asterisk, SystemIcons.Information }
            };

            // None maps to null, so OnViewLoaded plays nothing for it.
            SoundMapping = new Dictionary<MessageBoxImage, SystemSound>
            {
                { MessageBoxImage.None, null },
                { MessageBoxImage.Hand, SystemSounds.Hand },
                { MessageBoxImage.Question, SystemSounds.Question },
                { MessageBoxImage.Exclamation, SystemSounds.Exclamation },
                { MessageBoxImage.Asterisk, SystemSounds.Asterisk },
            };

            DefaultFlowDirection = FlowDirection.LeftToRight;
            DefaultTextAlignment = TextAlignment.Left;
        }

        public void Setup(string messageBoxText, string caption = null, MessageBoxButton buttons = MessageBoxButton.OK,
            MessageBoxImage icon = MessageBoxImage.None, MessageBoxResult defaultResult = MessageBoxResult.None,
            MessageBoxResult cancelResult = MessageBoxResult.None, IDictionary<MessageBoxResult, string> buttonLabels = null,
            FlowDirection? flowDirection = null, TextAlignment? textAlignment = null)
        {
            Text = messageBoxText;
            DisplayName = caption;
            Icon = icon;
            var buttonList = new BindableCollection<LabelledValue<MessageBoxResult>>();
            ButtonList = buttonList;

            // Buttons follow the order given in ButtonToResults, e.g. YesNoCancel gives Yes, No,
            // Cancel. A button value missing from that table makes the indexer throw.
            foreach (var result in ButtonToResults[buttons])
            {
                string label;
                // A per-call label takes precedence. A result missing from it falls back to
                // ButtonLabels, so callers may override only some labels.
                if (buttonLabels == null || !buttonLabels.TryGetValue(result, out label))
                {
                    label = ButtonLabels[result];
                }
                var button = new LabelledValue<MessageBoxResult>(label, result);
                buttonList.Add(button);

                // Because of the else, a result already taken as the default is never also taken
                // as cancel. If defaultResult equals cancelResult and is not None, CancelButton
                // stays unset and the check below throws.
                if (result == defaultResult)
                {
                    DefaultButton = button;
                }
                else if (result == cancelResult)
                {
                    CancelButton = button;
                }
            }

            // With no default requested, the first button is used, e.g. Yes for YesNo. A requested
            // result that is not among the buttons, such as Yes with OK, throws ArgumentException.
            if (DefaultButton == null)
            {
                if (defaultResult == MessageBoxResult.None && ButtonList.Any())
                {
                    DefaultButton = buttonList[0];
                }
                else
                {
                    throw new System.ArgumentException("DefaultButton set to a button which doesn't appear in Buttons");
                }
            }

            // Cancel falls back to the last button, e.g. No for YesNo. For OK alone, default and
            // cancel are the same button.
            if (CancelButton == null)
            {
                if (cancelResult == MessageBoxResult.None && ButtonList.Any())
                {
                    CancelButton = buttonList.Last();
                }
                else
                {
                    throw new System.ArgumentException("CancelButton set to a button which doesn't appear in Buttons");
                }
            }

            // Null arguments take the static defaults, which are left-to-right and left-aligned
            // unless those properties have been changed.
            FlowDirection = flowDirection ?? DefaultFlowDirection;
            TextAlignment = textAlignment ?? DefaultTextAlignment;
        }

        public IObservableCollection<LabelledValue<MessageBoxResult>> ButtonList
        {
            get { return _ButtonList; }
            protected set
            {
                if (Equals(ButtonList, value)) return;
                _ButtonList = value;
                OnPropertyChanged(nameof(ButtonList));
            }
        }
        IObservableCollection<LabelledValue<MessageBoxResult>> _ButtonList;

        public LabelledValue<MessageBoxResult> DefaultButton
        {
            get { return _DefaultButton; }
            protected set
            {
                if (Equals(DefaultButton, value)) return;
                _DefaultButton = value;
                OnPropertyChanged(nameof(DefaultButton));
            }
        }
        LabelledValue<MessageBoxResult> _DefaultButton;

        public LabelledValue<MessageBoxResult> CancelButton
        {
            get { return _CancelButton; }
            protected set
            {
                if (Equals(CancelButton, value)) return;
                _CancelButton = value;
                OnPropertyChanged(nameof(CancelButton));
            }
        }
        LabelledValue<MessageBoxResult> _CancelButton;

        /// <summary>
        /// Also raises TextIsMultiline, because that value is derived from Text.
        /// </summary>
        public virtual string Text
        {
            get { return _Text; }
            protected set
            {
                if (string.Equals(_Text, value, System.StringComparison.Ordinal)) return;
                _Text = value;
                OnPropertyChanged(nameof(TextIsMultiline));
                OnPropertyChanged(nameof(Text));
            }
        }
        string _Text;

        /// <summary>
        /// True only when the text contains a line feed, so a lone carriage return does not count.
        /// </summary>
        public virtual bool TextIsMultiline
        {
            get { return Text.Contains("\n"); }
        }

        public virtual MessageBoxImage Icon
        {
            get { return _Icon; }
            protected set
            {
                if (_Icon == value) return;

                _Icon = value;
                OnPropertyChanged(nameof(ImageIcon));
                OnPropertyChanged(nameof(Icon));
            }
        }
        MessageBoxImage _Icon = MessageBoxImage.None;

        /// <summary>
        /// Looked up in IconMapping on every read. Icon's setter raises a change for this property
        /// so bindings refresh.
        /// </summary>
        public virtual Icon ImageIcon
        {
            get { return IconMapping[Icon]; }
        }

        public virtual FlowDirection FlowDirection
        {
            get { return _FlowDirection; }
            protected set
            {
                if (_FlowDirection == value) return;
                _FlowDirection = value;
                OnPropertyChanged(nameof(FlowDirection));
            }
        }
        FlowDirection _FlowDirection;

        public virtual TextAlignment TextAlignment
        {
            get { return _TextAlignment; }
            protected set
            {
                if (_TextAlignment == value) return;
                _TextAlignment = value;
                OnPropertyChanged(nameof(TextAlignment));
            }
        }
        TextAlignment _TextAlignment;

        /// <summary>
        /// Stays None until ButtonClicked runs.
        /// </summary>
        public virtual MessageBoxResult ClickedButton
        {
            get { return _ClickedButton; }
            protected set
            {
                if (_ClickedButton == value) return;
                _ClickedButton = value;
                OnPropertyChanged(nameof(ClickedButton));
            }
        }
        MessageBoxResult _ClickedButton = MessageBoxResult.None;

        /// <summary>
        /// TryGetValue leaves sound null when the icon has no entry or maps to null, and ?. then
        /// skips playing.
        /// </summary>
        protected override void OnViewLoaded()
        {
            SoundMapping.TryGetValue(Icon, out var sound);
            sound?.Play();
        }

        /// <summary>
        /// Records the result before closing. The dialog result passed is true whichever button was
        /// clicked, so callers must read ClickedButton.
        /// </summary>
        public void ButtonClicked(MessageBoxResult button)
        {
            this.ClickedButton = button;
            this.RequestClose(true);
        }
    }
}
