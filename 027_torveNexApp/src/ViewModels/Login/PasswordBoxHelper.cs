/*
 * Lets a PasswordBox's password take part in data binding through attached properties. Setting
 * Attach to true hooks the box's PasswordChanged event, whose handler copies the typed password
 * into the Password attached property. A change to that property from the other side is written
 * back into the box. The private IsUpdating flag is raised only while the handler copies the
 * value, so the write-back is skipped for changes that began in the box itself.
 */
using System.Windows;
using System.Windows.Controls;

namespace torveNex.App.ViewModels.Login
{
    //PasswordHelper:PasswordBox 辅助类
    public static class PasswordBoxHelper
    {
        // Password 依赖属性
        public static readonly DependencyProperty PasswordProperty =
            DependencyProperty.RegisterAttached("Password",
                typeof (string),
                typeof (PasswordBoxHelper),
                new FrameworkPropertyMetadata(string.Empty, OnPasswordPropertyChanged));

        // Attach 依赖属性
        public static readonly DependencyProperty AttachProperty =
            DependencyProperty.RegisterAttached("Attach", typeof (bool), typeof (PasswordBoxHelper), new PropertyMetadata(false, Attach));

        // IsUpdating 依赖属性
        private static readonly DependencyProperty IsUpdatingProperty =
            DependencyProperty.RegisterAttached("IsUpdating", typeof (bool), typeof (PasswordBoxHelper));

        // SetAttach
        public static void SetAttach(DependencyObject dp, bool value)
        {
            dp.SetValue(AttachProperty, value);
        }

        // GetAttach
        public static bool GetAttach(DependencyObject dp)
        {
            return (bool) dp.GetValue(AttachProperty);
        }

        // Password
        public static string GetPassword(DependencyObject dp)
        {
            return (string) dp.GetValue(PasswordProperty);
        }

        // Password
        public static void SetPassword(DependencyObject dp, string value)
        {
            dp.SetValue(PasswordProperty, value);
        }

        // IsUpdating
        private static bool GetIsUpdating(DependencyObject dp)
        {
            return (bool) dp.GetValue(IsUpdatingProperty);
        }

        // IsUpdating
        private static void SetIsUpdating(DependencyObject dp, bool value)
        {
            dp.SetValue(IsUpdatingProperty, value);
        }

        // OnPasswordPropertyChanged
        private static void OnPasswordPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            // Assumes Password is set only on PasswordBox elements; the cast result is used
            // without a null check.
            PasswordBox passwordBox = sender as PasswordBox;

            //防止再次产生改变通知事件
            passwordBox.PasswordChanged -= PasswordChanged;

            // IsUpdating is true only while PasswordChanged is copying the box's own value, so the
            // box already holds it and is left unchanged.
            if (!GetIsUpdating(passwordBox))
            {
                passwordBox.Password = (string) e.NewValue;
            }
            //密码变化之后重新注册事件
            passwordBox.PasswordChanged += PasswordChanged;
        }

        // Attach
        private static void Attach(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var passwordBox = sender as PasswordBox;

            if (passwordBox == null)
                return;

            // Removing the handler for an old true value and adding it for a new true value keeps
            // at most one subscription per box: false→true adds one, true→false removes it.
            if ((bool) e.OldValue)
            {
                passwordBox.PasswordChanged -= PasswordChanged;
            }

            if ((bool) e.NewValue)
            {
                passwordBox.PasswordChanged += PasswordChanged;
            }
        }

        // PasswordChanged
        private static void PasswordChanged(object sender, RoutedEventArgs e)
        {
            PasswordBox passwordBox = sender as PasswordBox;

            //设置标识，防止Password设置死循环
            SetIsUpdating(passwordBox, true);
            // This set raises OnPasswordPropertyChanged at once, while IsUpdating is still true.
            SetPassword(passwordBox, passwordBox.Password);
            // Clearing the flag lets later sets from the bound side reach the box again.
            SetIsUpdating(passwordBox, false);
        }
    }
}
