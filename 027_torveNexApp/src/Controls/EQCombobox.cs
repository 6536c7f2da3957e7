/*
 * Provides an editable preset drop-down and a picker that wraps it with a save button. EQCombobox
 * shows each item's Name. It raises AddPresetRequested from a footer button in its template, and
 * RemovePresetRequested, carrying the item in EqPresetRoutedEventArgs, from a button inside each
 * item container. EqPresetPicker finds PART_Combo and PART_Save in its own template, turns the
 * combo's requests into AddPresetCommand and RemovePresetCommand calls, and then raises its own
 * routed events. The picker copies its HasValidationError flag onto the combo; Save sets the flag
 * for a blank Text, and typing or changing the selection clears it. Selecting an item copies its
 * Name into Text only when Text is empty or still in a default form.
 */
using System;
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace torveNex.App.Controls
{
    /// <summary>
    /// An editable combo box with its own default style key; the add and remove requests only fire
    /// when the template supplies PART_AddFooter, and each item container supplies a button named
    /// PART_RemoveItem.
    /// </summary>
    public class EQCombobox : System.Windows.Controls.ComboBox
    {
        /// <summary>
        /// Looked up by name inside each ComboBoxItem's template, not in this control's template.
        /// </summary>
        public const string RemoveItemButtonName = "PART_RemoveItem";

        public const double DefaultWidth = 177.0;
        public const double DefaultHeight = 38.0;

        /// <summary>
        /// Bubbling events, so handlers on any ancestor can listen; they are distinct from the
        /// EqPresetPicker events that share these names.
        /// </summary>
        public static readonly RoutedEvent AddPresetRequestedEvent =
            EventManager.RegisterRoutedEvent(
                nameof(AddPresetRequested),
                RoutingStrategy.Bubble,
                typeof(RoutedEventHandler),
                typeof(EQCombobox));

        public static readonly RoutedEvent RemovePresetRequestedEvent =
            EventManager.RegisterRoutedEvent(
                nameof(RemovePresetRequested),
                RoutingStrategy.Bubble,
                typeof(RoutedEventHandler),
                typeof(EQCombobox));

        public static readonly DependencyProperty PlaceholderTextProperty =
            DependencyProperty.Register(
                nameof(PlaceholderText),
                typeof(string),
                typeof(EQCombobox),
                new PropertyMetadata("输入EQ预设的名称"));

        public static readonly DependencyProperty AddPresetFooterTextProperty =
            DependencyProperty.Register(
                nameof(AddPresetFooterText),
                typeof(string),
                typeof(EQCombobox),
                new PropertyMetadata("新增EQ预设"));

        /// <summary>
        /// Set from outside, for example by EqPresetPicker; this control itself only ever clears
        /// it, in OnEditableTextChanged.
        /// </summary>
        public static readonly DependencyProperty HasValidationErrorProperty =
            DependencyProperty.Register(
                nameof(HasValidationError),
                typeof(bool),
                typeof(EQCombobox),
                new PropertyMetadata(false));

        public EQCombobox()
        {
            Width = DefaultWidth;
            Height = DefaultHeight;
            MinHeight = DefaultHeight;
            // Editable mode lets the template's PART_EditableTextBox carry a typed name, and
            // DisplayMemberPath makes items display their Name property.
            IsEditable = true;
            DisplayMemberPath = "Name";
        }

        static EQCombobox()
        {
            // Makes the default style lookup use a style keyed by this type instead of the base
            // ComboBox style.
            DefaultStyleKeyProperty.OverrideMetadata(
                typeof(EQCombobox),
                new FrameworkPropertyMetadata(typeof(EQCombobox)));
        }

        /// <summary>
        /// 点击下拉底部「新增EQ预设」时触发。
        /// </summary>
        public event RoutedEventHandler AddPresetRequested
        {
            add => AddHandler(AddPresetRequestedEvent, value);
            remove => RemoveHandler(AddPresetRequestedEvent, value);
        }

        /// <summary>
        /// 点击列表项右侧「删除」按钮时触发。
        /// </summary>
        public event RoutedEventHandler RemovePresetRequested
        {
            add => AddHandler(RemovePresetRequestedEvent, value);
            remove => RemoveHandler(RemovePresetRequestedEvent, value);
        }

        public string PlaceholderText
        {
            get => (string)GetValue(PlaceholderTextProperty);
            set => SetValue(PlaceholderTextProperty, value);
        }

        public string AddPresetFooterText
        {
            get => (string)GetValue(AddPresetFooterTextProperty);
            set => SetValue(AddPresetFooterTextProperty, value);
        }

        public bool HasValidationError
        {
            get => (bool)GetValue(HasValidationErrorProperty);
            set => SetValue(HasValidationErrorProperty, value);
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            if (GetTemplateChild("PART_AddFooter") is Button addFooter)
            {
                // Detaching before attaching means a template applied again to the same part never
                // ends up with two handlers, so one click raises one event.
                addFooter.Click -= OnAddFooterClick;
                addFooter.Click += OnAddFooterClick;
            }

            // TextChanged fires on every keystroke and is used here only to clear the error flag.
            if (GetTemplateChild("PART_EditableTextBox") is TextBox editableText)
            {
                editableText.TextChanged -= OnEditableTextChanged;
                editableText.TextChanged += OnEditableTextChanged;
            }
        }

        protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
        {
            base.PrepareContainerForItemOverride(element, item);

            if (element is ComboBoxItem comboBoxItem)
            {
                // Forces the container's template to build now, so that FindName can locate the
                // remove button; without this the template parts may not exist yet.
                comboBoxItem.ApplyTemplate();

                if (comboBoxItem.Template.FindName(RemoveItemButtonName, comboBoxItem) is Button removeButton)
                {
                    // Containers can be prepared again when items are reused, so the handler is
                    // removed first to avoid duplicates.
                    removeButton.Click -= OnRemoveItemClick;
                    removeButton.Click += OnRemoveItemClick;
                }
            }
        }

        protected override void ClearContainerForItemOverride(DependencyObject element, object item)
        {
            if (element is ComboBoxItem comboBoxItem)
            {
                // Template can be null for a container that was never templated, hence the
                // null-conditional access.
                if (comboBoxItem.Template?.FindName(RemoveItemButtonName, comboBoxItem) is Button removeButton)
                {
                    removeButton.Click -= OnRemoveItemClick;
                }
            }

            base.ClearContainerForItemOverride(element, item);
        }

        private void OnRemoveItemClick(object sender, RoutedEventArgs e)
        {
            // Marking the click as handled stops it from bubbling further up from the item.
            e.Handled = true;

            var button = sender as DependencyObject;
            if (button == null)
            {
                return;
            }

            var comboBoxItem = FindParentComboBoxItem(button);
            if (comboBoxItem == null)
            {
                return;
            }

            // For generated containers, Content is the data item; when Content is null, the
            // container itself is passed as the item.
            var item = comboBoxItem.Content ?? comboBoxItem;
            // Raised on the combo itself, so the event bubbles from here rather than from the item
            // container.
            RaiseEvent(new EqPresetRoutedEventArgs(RemovePresetRequestedEvent, this, item));
        }

        /// <summary>
        /// Walks up the visual parents from the clicked button until it finds a ComboBoxItem, and
        /// returns null if it reaches the root first.
        /// </summary>
        private static ComboBoxItem FindParentComboBoxItem(DependencyObject source)
        {
            while (source != null)
            {
                if (source is ComboBoxItem item)
                {
                    return item;
                }

                source = VisualTreeHelper.GetParent(source);
            }

            return null;
        }

        private void OnEditableTextChanged(object sender, TextChangedEventArgs e)
        {
            // Only non-blank text clears the flag; whitespace-only text leaves the error showing.
            if (HasValidationError && !string.IsNullOrWhiteSpace(Text))
            {
                HasValidationError = false;
            }
        }

        private void OnAddFooterClick(object sender, RoutedEventArgs e)
        {
            e.Handled = true;
            // Closes the drop-down first, so it is already closed when handlers run.
            IsDropDownOpen = false;
            RaiseEvent(new RoutedEventArgs(AddPresetRequestedEvent, this));
        }
    }

    /// <summary>
    /// Carries the preset whose remove button was clicked; Item is the container itself when that
    /// container's Content was null.
    /// </summary>
    public class EqPresetRoutedEventArgs : RoutedEventArgs
    {
        public EqPresetRoutedEventArgs(RoutedEvent routedEvent, object source, object item)
            : base(routedEvent, source)
        {
            Item = item;
        }

        public object Item { get; }
    }

    /// <summary>
    /// Composes an EQCombobox and a save button from its template. For each user action it runs the
    /// matching command if that command can execute, then raises a bubbling event of its own
    /// whether or not a command ran.
    /// </summary>
    public class EqPresetPicker : System.Windows.Controls.Control
    {
        public static readonly RoutedEvent SaveRequestedEvent =
            EventManager.RegisterRoutedEvent(
                nameof(SaveRequested),
                RoutingStrategy.Bubble,
                typeof(RoutedEventHandler),
                typeof(EqPresetPicker));

        public static readonly RoutedEvent AddPresetRequestedEvent =
            EventManager.RegisterRoutedEvent(
                nameof(AddPresetRequested),
                RoutingStrategy.Bubble,
                typeof(RoutedEventHandler),
                typeof(EqPresetPicker));

        public static readonly RoutedEvent RemovePresetRequestedEvent =
            EventManager.RegisterRoutedEvent(
                nameof(RemovePresetRequested),
                RoutingStrategy.Bubble,
                typeof(RoutedEventHandler),
                typeof(EqPresetPicker));

        public static readonly DependencyProperty ItemsSourceProperty =
            DependencyProperty.Register(
                nameof(ItemsSource),
                typeof(IEnumerable),
                typeof(EqPresetPicker),
                new PropertyMetadata(null));

        /// <summary>
        /// Two-way by default, so a binding on the picker writes the selection back to its source
        /// without specifying Mode.
        /// </summary>
        public static readonly DependencyProperty SelectedItemProperty =
            DependencyProperty.Register(
                nameof(SelectedItem),
                typeof(object),
                typeof(EqPresetPicker),
                new FrameworkPropertyMetadata(
                    null,
                    FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        /// <summary>
        /// Also two-way by default, and every change runs OnTextChanged to clear a pending error.
        /// </summary>
        public static readonly DependencyProperty TextProperty =
            DependencyProperty.Register(
                nameof(Text),
                typeof(string),
                typeof(EqPresetPicker),
                new FrameworkPropertyMetadata(
                    string.Empty,
                    FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                    OnTextChanged));

        public static readonly DependencyProperty HasValidationErrorProperty =
            DependencyProperty.Register(
                nameof(HasValidationError),
                typeof(bool),
                typeof(EqPresetPicker),
                new PropertyMetadata(false, OnHasValidationErrorChanged));

        public static readonly DependencyProperty PlaceholderTextProperty =
            DependencyProperty.Register(
                nameof(PlaceholderText),
                typeof(string),
                typeof(EqPresetPicker),
                new PropertyMetadata("输入EQ预设的名称"));

        public static readonly DependencyProperty ValidationMessageProperty =
            DependencyProperty.Register(
                nameof(ValidationMessage),
                typeof(string),
                typeof(EqPresetPicker),
                new PropertyMetadata("未输入EQ预设的名称"));

        public static readonly DependencyProperty SaveCommandProperty =
            DependencyProperty.Register(
                nameof(SaveCommand),
                typeof(System.Windows.Input.ICommand),
                typeof(EqPresetPicker),
                new PropertyMetadata(null));

        public static readonly DependencyProperty AddPresetCommandProperty =
            DependencyProperty.Register(
                nameof(AddPresetCommand),
                typeof(System.Windows.Input.ICommand),
                typeof(EqPresetPicker),
                new PropertyMetadata(null));

        public static readonly DependencyProperty RemovePresetCommandProperty =
            DependencyProperty.Register(
                nameof(RemovePresetCommand),
                typeof(System.Windows.Input.ICommand),
                typeof(EqPresetPicker),
                new PropertyMetadata(null));

        public string PlaceholderText
        {
            get => (string)GetValue(PlaceholderTextProperty);
            set => SetValue(PlaceholderTextProperty, value);
        }

        /// <summary>
        /// Template parts, null until OnApplyTemplate finds them or when the template lacks them;
        /// every use of them is null-guarded.
        /// </summary>
        private EQCombobox _combo;
        private ThreeStateButton _saveButton;

        static EqPresetPicker()
        {
            DefaultStyleKeyProperty.OverrideMetadata(
                typeof(EqPresetPicker),
                new FrameworkPropertyMetadata(typeof(EqPresetPicker)));
        }

        /// <summary>保存按钮点击后触发。</summary>
        public event RoutedEventHandler SaveRequested
        {
            add => AddHandler(SaveRequestedEvent, value);
            remove => RemoveHandler(SaveRequestedEvent, value);
        }

        /// <summary>EQCombobox 内部「新增EQ预设」被点击后触发。</summary>
        public event RoutedEventHandler AddPresetRequested
        {
            add => AddHandler(AddPresetRequestedEvent, value);
            remove => RemoveHandler(AddPresetRequestedEvent, value);
        }

        /// <summary>EQCombobox 内部「删除」被点击后触发。</summary>
        public event RoutedEventHandler RemovePresetRequested
        {
            add => AddHandler(RemovePresetRequestedEvent, value);
            remove => RemoveHandler(RemovePresetRequestedEvent, value);
        }

        public IEnumerable ItemsSource
        {
            get => (IEnumerable)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        public object SelectedItem
        {
            get => GetValue(SelectedItemProperty);
            set => SetValue(SelectedItemProperty, value);
        }

        /// <summary>
        /// 绑定到 EQ ComboBox 的可编辑文本内容。
        /// </summary>
        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        /// <summary>
        /// 文本无效时由上层控制启用/禁用该属性，用于给 EQCombobox 添加报错边框。
        /// </summary>
        public bool HasValidationError
        {
            get => (bool)GetValue(HasValidationErrorProperty);
            set => SetValue(HasValidationErrorProperty, value);
        }

        public string ValidationMessage
        {
            get => (string)GetValue(ValidationMessageProperty);
            set => SetValue(ValidationMessageProperty, value);
        }

        /// <summary>
        /// 用户点击保存按钮时执行，参数为当前输入的EQ预设名称。
        /// </summary>
        public System.Windows.Input.ICommand SaveCommand
        {
            get => (System.Windows.Input.ICommand)GetValue(SaveCommandProperty);
            set => SetValue(SaveCommandProperty, value);
        }

        /// <summary>
        /// 用户点击 EQCombobox 底部「新增EQ预设」时执行。
        /// </summary>
        public System.Windows.Input.ICommand AddPresetCommand
        {
            get => (System.Windows.Input.ICommand)GetValue(AddPresetCommandProperty);
            set => SetValue(AddPresetCommandProperty, value);
        }

        /// <summary>
        /// 用户点击 EQCombobox 下拉项右侧「删除」按钮时执行，参数为对应EQ预设。
        /// </summary>
        public System.Windows.Input.ICommand RemovePresetCommand
        {
            get => (System.Windows.Input.ICommand)GetValue(RemovePresetCommandProperty);
            set => SetValue(RemovePresetCommandProperty, value);
        }

        private static void OnTextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Clears the error once Text becomes non-blank; an empty or whitespace value keeps the
            // error.
            if (d is EqPresetPicker picker &&
                picker.HasValidationError &&
                !string.IsNullOrWhiteSpace(picker.Text))
            {
                picker.HasValidationError = false;
            }
        }

        private static void OnHasValidationErrorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Before the template is applied, _combo is null and the value is only stored here;
            // OnApplyTemplate copies it over later.
            if (d is EqPresetPicker picker && picker._combo != null)
            {
                picker._combo.HasValidationError = (bool)e.NewValue;
            }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // Unhooks the previous template's parts before replacing them, so old controls stop
            // raising events into this picker when the template changes.
            if (_combo != null)
            {
                _combo.AddPresetRequested -= OnComboAddPresetRequested;
                _combo.RemovePresetRequested -= OnComboRemovePresetRequested;
                _combo.SelectionChanged -= OnComboSelectionChanged;
            }

            if (_saveButton != null)
            {
                _saveButton.Click -= OnSaveClick;
            }

            _combo = GetTemplateChild("PART_Combo") as global::torveNex.App.Controls.EQCombobox;
            _saveButton = GetTemplateChild("PART_Save") as ThreeStateButton;

            if (_combo != null)
            {
                // Set again after the template is applied, so it replaces any other path the
                // template assigned.
                _combo.DisplayMemberPath = "Name";
                _combo.HasValidationError = HasValidationError;
                _combo.AddPresetRequested += OnComboAddPresetRequested;
                _combo.RemovePresetRequested += OnComboRemovePresetRequested;
                _combo.SelectionChanged += OnComboSelectionChanged;
                // Runs immediately, so a picker that already has SelectedItem set shows that
                // preset's name.
                SyncTextFromSelectedItem();
            }

            if (_saveButton != null)
            {
                _saveButton.Click += OnSaveClick;
            }
        }

        private void OnComboAddPresetRequested(object sender, RoutedEventArgs e)
        {
            // The command receives a null parameter, and the routed event below is raised even
            // when no command is set or it cannot execute.
            if (AddPresetCommand?.CanExecute(null) == true)
            {
                AddPresetCommand.Execute(null);
            }

            RaiseEvent(new RoutedEventArgs(AddPresetRequestedEvent, this));
        }

        private void OnComboRemovePresetRequested(object sender, RoutedEventArgs e)
        {
            // The item only reaches the command when the combo sent EqPresetRoutedEventArgs; plain
            // RoutedEventArgs skip the command but still raise the event, without an item.
            if (e is EqPresetRoutedEventArgs args)
            {
                if (RemovePresetCommand?.CanExecute(args.Item) == true)
                {
                    RemovePresetCommand.Execute(args.Item);
                }
            }

            // Re-raised from the picker with the same item, so ancestors receive it with this
            // picker as the source.
            if (e is EqPresetRoutedEventArgs typed)
            {
                RaiseEvent(new EqPresetRoutedEventArgs(RemovePresetRequestedEvent, this, typed.Item));
            }
            else
            {
                RaiseEvent(new RoutedEventArgs(RemovePresetRequestedEvent, this));
            }
        }

        private void OnComboSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Reads the picker's own SelectedItem, not the combo's, then clears any error because
            // a chosen preset supplies a name.
            SyncTextFromSelectedItem();
            if (HasValidationError)
            {
                HasValidationError = false;
            }
        }

        /// <summary>
        /// Overwrites Text only when it looks unedited. Example: SelectedItem has Name "Rock". Text
        /// "" becomes "Rock", and Text equal to the item's ToString() output also becomes "Rock",
        /// but Text "My mix" stays, so a name the user typed is kept.
        /// </summary>
        private void SyncTextFromSelectedItem()
        {
            if (SelectedItem == null)
            {
                return;
            }

            var name = GetPresetName(SelectedItem);
            if (string.IsNullOrEmpty(name))
            {
                return;
            }

            // Compared below, so text that still shows the item's ToString() output counts as
            // unedited.
            var fallback = SelectedItem.ToString();
            if (Text == name)
            {
                return;
            }

            // Text that contains this marker string is treated like ToString output and replaced.
            if (string.IsNullOrEmpty(Text) || Text == fallback || Text.Contains("CustomEqualizerConfig"))
            {
                Text = name;
            }
        }

        /// <summary>
        /// Reads a public instance property named Name by reflection, so any item type works; a
        /// missing property or a non-string value yields null, and the caller then skips the sync.
        /// </summary>
        private static string GetPresetName(object item)
        {
            return item?.GetType().GetProperty("Name")?.GetValue(item) as string;
        }

        private void OnSaveClick(object sender, RoutedEventArgs e)
        {
            // A blank or whitespace name sets the error and returns before any command runs or
            // SaveRequested is raised.
            if (string.IsNullOrWhiteSpace(Text))
            {
                HasValidationError = true;
                return;
            }

            // OnTextChanged only runs when Text changes, so an error set while the text was
            // already valid is cleared here.
            HasValidationError = false;

            // CanExecute and Execute are both given the current name.
            if (SaveCommand?.CanExecute(Text) == true)
            {
                SaveCommand.Execute(Text);
            }

            // Raised even when no SaveCommand is bound or CanExecute returned false.
            RaiseEvent(new RoutedEventArgs(SaveRequestedEvent, this));
        }
    }
}
