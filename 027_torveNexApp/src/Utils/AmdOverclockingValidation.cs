/*
 * Attached properties that turn a TextBox into a numeric field in one of three modes: integer,
 * negative-allowed integer or decimal. Setting any mode flag runs OnValidationChanged, which hooks
 * typed-text, paste and focus-loss handlers and turns the input method off. Typed and pasted text
 * are both checked by building the text as it would look after the edit (GetNewText) and passing
 * it to IsValid, which checks format, decimal places and the MaxValue bound. MinValue is applied
 * only when focus leaves, where the text is raised to it if needed and reformatted.
 */
using System;
using System.Text.RegularExpressions;
using System.Windows;

namespace torveNex.App.Utils
{
    /// <summary>
    /// Static holder for the attached properties and the shared handlers they install.
    /// </summary>
    public static class AmdOverclockingValidation
    {
        /// <summary>
        /// The three mode flags share OnValidationChanged, so setting any of them re-evaluates the
        /// handlers for that box.
        /// </summary>
        public static readonly DependencyProperty IsIntegerOnlyProperty =
        DependencyProperty.RegisterAttached("IsIntegerOnly", typeof(bool), typeof(AmdOverclockingValidation),
        new PropertyMetadata(false, OnValidationChanged));

        // 新增：是否允许小数输入
        public static readonly DependencyProperty IsDoubleOnlyProperty =
            DependencyProperty.RegisterAttached(
                "IsDoubleOnly",
                typeof(bool),
                typeof(AmdOverclockingValidation),
                new PropertyMetadata(false, OnValidationChanged));

        // 新增：是否允许负整数输入
        public static readonly DependencyProperty IsNegativeIntegerOnlyProperty =
            DependencyProperty.RegisterAttached(
                "IsNegativeIntegerOnly",
                typeof(bool),
                typeof(AmdOverclockingValidation),
                new PropertyMetadata(false, OnValidationChanged));

        // 新增：最大值属性
        public static readonly DependencyProperty MaxValueProperty =
            DependencyProperty.RegisterAttached("MaxValue", typeof(double),
            typeof(AmdOverclockingValidation),
            new PropertyMetadata(double.MaxValue));

        // 新增：最小值属性
        public static readonly DependencyProperty MinValueProperty =
            DependencyProperty.RegisterAttached("MinValue", typeof(double),
            typeof(AmdOverclockingValidation),
            new PropertyMetadata(0.0));

        // 新增：小数位数限制（仅 IsDoubleOnly 时生效）
        public static readonly DependencyProperty DecimalPlacesProperty =
            DependencyProperty.RegisterAttached(
                "DecimalPlaces",
                typeof(int),
                typeof(AmdOverclockingValidation),
                new PropertyMetadata(2));

        public static bool GetIsIntegerOnly(DependencyObject obj) =>
            (bool)obj.GetValue(IsIntegerOnlyProperty);

        public static void SetIsIntegerOnly(DependencyObject obj, bool value) =>
            obj.SetValue(IsIntegerOnlyProperty, value);

        // 新增：IsDoubleOnly 取值/赋值
        public static bool GetIsDoubleOnly(DependencyObject obj) =>
            (bool)obj.GetValue(IsDoubleOnlyProperty);

        public static void SetIsDoubleOnly(DependencyObject obj, bool value) =>
            obj.SetValue(IsDoubleOnlyProperty, value);

        // 新增：IsNegativeIntegerOnly 取值/赋值
        public static bool GetIsNegativeIntegerOnly(DependencyObject obj) =>
            (bool)obj.GetValue(IsNegativeIntegerOnlyProperty);

        public static void SetIsNegativeIntegerOnly(DependencyObject obj, bool value) =>
            obj.SetValue(IsNegativeIntegerOnlyProperty, value);


        // 新增：MaxValue 取值/赋值
        public static double GetMaxValue(DependencyObject obj) =>
            (double)obj.GetValue(MaxValueProperty);
        /// <summary>
        /// MaxValue, MinValue and DecimalPlaces have no change callback; the handlers read them at
        /// each event, so a new value applies from the next keystroke, paste or focus loss.
        /// </summary>
        public static void SetMaxValue(DependencyObject obj, double value) =>
            obj.SetValue(MaxValueProperty, value);

        // 新增：MinValue 取值/赋值
        public static double GetMinValue(DependencyObject obj) =>
            (double)obj.GetValue(MinValueProperty);
        public static void SetMinValue(DependencyObject obj, double value) =>
            obj.SetValue(MinValueProperty, value);

        // 新增：DecimalPlaces 取值/赋值（小数位数）
        public static int GetDecimalPlaces(DependencyObject obj) =>
            (int)obj.GetValue(DecimalPlacesProperty);

        /// <summary>
        /// DecimalPlaces limits digits after the dot in IsValid only in decimal mode, and sets the
        /// display format on focus loss for decimal fields.
        /// </summary>
        public static void SetDecimalPlaces(DependencyObject obj, int value) =>
            obj.SetValue(DecimalPlacesProperty, value);
        /// <summary>
        /// Targets that are not a TextBox are ignored.
        /// </summary>
        private static void OnValidationChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is System.Windows.Controls.TextBox textBox)
            {
                // 先移除所有可能的事件绑定（避免重复绑定）
                textBox.PreviewTextInput -= TextBox_PreviewTextInput;
                // Every flag change runs this, so removing first keeps each handler subscribed at
                // most once; removing a handler that was never added has no effect.
                textBox.LostFocus -= TextBox_LostFocus;
                DataObject.RemovePastingHandler(textBox, OnPaste);

                if (GetIsIntegerOnly(textBox) || GetIsDoubleOnly(textBox) || GetIsNegativeIntegerOnly(textBox))
                {
                    // The input method is off while any numeric mode is on and turned back on when
                    // all are off.
                    System.Windows.Input.InputMethod.SetIsInputMethodEnabled(textBox, false);
                    textBox.PreviewTextInput += TextBox_PreviewTextInput;
                    textBox.LostFocus += TextBox_LostFocus; // 绑定失去焦点事件
                    DataObject.AddPastingHandler(textBox, OnPaste);
                }
                else // 允许中文等输入
                {
                    // The handlers were removed above and stay removed, so the box accepts any
                    // text again.
                    System.Windows.Input.InputMethod.SetIsInputMethodEnabled(textBox, true);
                }
            }
        }

        /// <summary>
        /// Two checks run: the typed chunk on its own, then the whole text it would produce.
        /// </summary>
        private static void TextBox_PreviewTextInput(object sender, System.Windows.Input.TextCompositionEventArgs e)
        {
            var textBox = sender as System.Windows.Controls.TextBox;
            bool isIntegerOnly = GetIsIntegerOnly(textBox);
            bool isNegativeOnly = GetIsNegativeIntegerOnly(textBox);

            // 根据类型选择正则：负整数 > 整数 > 小数
            string pattern;
            // Precedence is negative, then integer, then decimal; decimal is the fallback, reached
            // when only IsDoubleOnly is set. The negative pattern lets a minus through at any
            // position; IsValid then checks where it sits.
            if (isNegativeOnly)
                pattern = @"^[\d\-]+$";
            else if (isIntegerOnly)
                pattern = @"^\d+$";
            else
                pattern = @"^[\d\.]+$";

            // 基础格式校验
            if (!Regex.IsMatch(e.Text, pattern))
            {
                // Marking the event handled drops the typed text, e.g. a letter typed in any mode.
                e.Handled = true;
                return;
            }

            // 获取当前文本框的边界值（新增）
            double maxValue = GetMaxValue(textBox);
            double minValue = GetMinValue(textBox);
            // Example: text "12.3" with the caret at the end and DecimalPlaces 2; typing "4" gives
            // "12.34", which passes, and typing "5" next gives "12.345", which fails the two-digit
            // limit and is dropped.
            int decimalPlaces = GetDecimalPlaces(textBox); // 新增：小数位数

            // 模拟输入后的完整文本
            var newText = GetNewText(textBox, e.Text);

            // 校验新文本是否有效（携带边界值）
            e.Handled = !IsValid(newText, minValue, maxValue,
                allowDot: !isIntegerOnly && !isNegativeOnly,
                allowMinus: isNegativeOnly,
                decimalPlaces: decimalPlaces); // 传递小数位数
        }

        // 粘贴校验（新增对满足条件范围的过滤）
        private static void OnPaste(object sender, DataObjectPastingEventArgs e)
        {
            if (e.DataObject.GetDataPresent(typeof(string)))
            {
                // The string is checked as a whole together with the existing text, not filtered
                // character by character.
                var text = (string)e.DataObject.GetData(typeof(string));
                var textBox = sender as System.Windows.Controls.TextBox;

                // 获取边界值（新增）
                double maxValue = GetMaxValue(textBox);
                double minValue = GetMinValue(textBox);

                int decimalPlaces = GetDecimalPlaces(textBox); // 新增：小数位数
                // 校验粘贴的文本（携带边界值）
                var newText = GetNewText(textBox, text);
                bool isNegativeOnly = GetIsNegativeIntegerOnly(textBox);
                // Here the dot is allowed only when IsDoubleOnly is set, read directly from the
                // flag.
                if (!IsValid(newText, minValue, maxValue, GetIsDoubleOnly(textBox), isNegativeOnly, decimalPlaces))
                {
                    // CancelCommand stops the whole paste, leaving the text unchanged.
                    e.CancelCommand();
                    return;
                }
            }
            else
            {
                // Pastes with no string form are always cancelled.
                e.CancelCommand();
            }
        }
        // 新增：失去焦点时，若小于 MinValue 则设为 MinValue
        private static void TextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            var textBox = sender as System.Windows.Controls.TextBox;
            if (textBox != null)
            {
                double minValue = GetMinValue(textBox);
                // Integer modes format with "F0"; decimal fields use "F" plus DecimalPlaces, e.g.
                // 3.5 with 2 places shows as "3.50".
                int decimalPlaces = GetDecimalPlaces(textBox);
                // Integer fields are shown with no decimal places; decimal fields use DecimalPlaces.
                string format = (GetIsIntegerOnly(textBox) || GetIsNegativeIntegerOnly(textBox)) ? "F0" : "F" + decimalPlaces;

                // 1. 处理空白、无效文本（取 MinValue 并按小数位数格式化）
                if (!double.TryParse(textBox.Text, out var currentValue))
                {
                    // Empty text stays empty; non-empty text that does not parse, such as "-" or
                    // ".", becomes MinValue, e.g. "0.00" for MinValue 0 with 2 places.
                    if (!string.IsNullOrEmpty(textBox.Text))
                        textBox.Text = minValue.ToString(format); // 统一小数位数
                    return;
                }

                // 2. 最终值：max(当前值, MinValue)
                double finalValue = Math.Max(currentValue, minValue);
                // Example: integer field, MinValue 100, text "50" becomes "100"; text "250" stays
                // "250" and is reformatted to the field's format.
                textBox.Text = finalValue.ToString(format); // 按小数位数格式化
            }
        }

        /// <summary>
        /// Predicts the text after the edit: the selection is replaced by the input. Example: text
        /// "1234", selection start 1 and length 2, input "9"; removing "23" gives "14", inserting
        /// at 1 gives "194".
        /// </summary>
        private static string GetNewText(System.Windows.Controls.TextBox textBox, string input)
        {
            var text = textBox.Text;
            if (textBox.SelectionLength > 0)
                text = text.Remove(textBox.SelectionStart, textBox.SelectionLength);
            return text.Insert(textBox.SelectionStart, input);
        }

        // IsValid：支持小数位数限制

        private static bool IsValid(string text, double minValue, double maxValue,
        bool allowDot = false, bool allowMinus = false, int decimalPlaces = 2)
        {
            // 空白文本直接有效
            if (string.IsNullOrEmpty(text))
                return true;

            // 单独的负号（负整数专用）
            if (allowMinus && text == "-")
                return true;

            // 允许小数时：单独小数点有效
            if (allowDot && text == ".")
                return true;

            // 1. 编写正则规则
            string pattern;
            // A lone "-" or "." was accepted above so partial input can be typed. With
            // DecimalPlaces 2 the decimal pattern becomes ^\d*\.?\d{0,2}$ (doubled braces escape
            // the interpolation), so "3.14" passes and "3.141" fails.
            if (allowMinus)
            {
                // At most one minus, only at the start: "-12" passes, "5-" and "--1" fail.
                pattern = @"^\-?\d*$";
            }
            else if (allowDot)
            {
                // 左边任意数字，右边小数位数≤decimalPlaces
                pattern = $@"^\d*\.?\d{{0,{decimalPlaces}}}$";
            }
            else
            {
                // One or more digits. After the format check, text that parses must be at most
                // MaxValue; text that passes the format but does not parse is accepted.
                pattern = @"^\d+$";
            }

            // 2. 基础格式校验
            if (!Regex.IsMatch(text, pattern))
                return false;

            // 3. 边界值校验
            if (double.TryParse(text, out var value))
                return value <= maxValue;

            // 4. 兜底
            return true;
        }
    }
}
