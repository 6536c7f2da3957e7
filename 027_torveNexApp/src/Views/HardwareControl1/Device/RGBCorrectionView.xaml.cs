/*
 * Checks RGB correction entries on each keystroke and paste, and commits them to their bindings.
 * Every edit is judged by the full text it would produce. Each change restarts a one-second timer
 * kept for each box. When the timer ticks, or when focus leaves, the text is parsed, rounded,
 * rewritten in a fixed form and pushed to the bound source.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Threading;
using torveNex.App.Controls;

namespace torveNex.App.Views.HardwareControl1.Device
{
  /// <summary>
  /// RGBCorrectionView.xaml 的互動邏輯
  /// </summary>
  public partial class RGBCorrectionView : System.Windows.Controls.UserControl
  {
    private const float CorrectionMin = 0.25f;

    private const float CorrectionMax = 1.0f;

    private static readonly TimeSpan AutoCommitDelay = TimeSpan.FromSeconds(1.0);

    /// <summary>
    /// Accepts full or partial entries: empty, '.', '0', '0.', '0.' plus up to two digits, '1',
    /// '1.', and '1.' plus up to two zeros. Input such as '19' or '.5' fails.
    /// </summary>
    private static readonly Regex AllowedEditingRegex = new Regex("^(|\\.|0|0\\.|0\\.\\d{0,2}|1|1\\.|1\\.0{0,2})$");

    /// <summary>
    /// Holds one timer per TextBox, created on first use and kept for the view's lifetime, so
    /// restarting it delays the commit for that box alone.
    /// </summary>
    private readonly Dictionary<TextBox, DispatcherTimer> commitTimers = new Dictionary<TextBox, DispatcherTimer>();

    /// <summary>
    /// Set while CommitTextBoxValue rewrites Text, so the TextChanged that follows does not restart
    /// the timer.
    /// </summary>
    private bool isInternalTextUpdate;

    public RGBCorrectionView()
    {
      InitializeComponent();
    }

    private void tb_PreviewTextInput(object sender, TextCompositionEventArgs e)
    {
      if (!(sender is TextBox textBox))
        return;

      string input = e.Text == "。" ? "." : e.Text;

      // An IME full stop is replaced with '.' and inserted directly; passing the event through
      // would put the full-width character in the box.
      if (e.Text == "。")
      {
        if (IsProposedInputValid(textBox, input))
        {
          textBox.SelectedText = ".";
          textBox.Select(textBox.SelectionStart + 1, 0);
        }
        e.Handled = true;
        return;
      }

      e.Handled = !IsProposedInputValid(textBox, input);
    }

    private void tb_Pasting(object sender, DataObjectPastingEventArgs e)
    {
      if (!(sender is TextBox textBox))
      {
        e.CancelCommand();
        return;
      }

      if (!e.DataObject.GetDataPresent(DataFormats.Text))
      {
        e.CancelCommand();
        return;
      }

      string input = e.DataObject.GetData(DataFormats.Text) as string ?? string.Empty;

      if (!IsProposedInputValid(textBox, input))
        e.CancelCommand();
    }

    private static bool IsProposedInputValid(TextBox textBox, string input)
    {
      string currentText = textBox.Text ?? string.Empty;
      int start = textBox.SelectionStart;
      int length = textBox.SelectionLength;
      string normalizedInput = (input ?? string.Empty).Replace("。", ".");
      // Example: with text '0.5' and the '5' selected (start 2, length 1), input '75' gives
      // '0.75'.
      string proposedText = currentText.Remove(start, length).Insert(start, normalizedInput);

      return IsAllowedCorrectionInput(proposedText);
    }

    private static bool IsAllowedCorrectionInput(string proposedText)
    {
      if (!AllowedEditingRegex.IsMatch(proposedText))
        return false;

      // These prefixes fail the range check, but typing can still complete them. '0.2' stays open
      // so 0.25 to 0.29 can be reached, while '0.1' and '0.0' are refused because no ending
      // reaches 0.25.
      if (string.IsNullOrEmpty(proposedText) || proposedText == "." || proposedText == "0" || proposedText == "0." || proposedText == "0.2" || proposedText == "1" || proposedText == "1.")
        return true;

      if (!float.TryParse(proposedText, NumberStyles.Float, CultureInfo.InvariantCulture, out float value))
        return false;

      return value >= CorrectionMin && value <= CorrectionMax;
    }

    private void tb_TextChanged(object sender, TextChangedEventArgs e)
    {
      if (isInternalTextUpdate || !(sender is TextBox textBox))
        return;

      var timer = GetOrCreateCommitTimer(textBox);
      // Stop then Start resets the countdown, so the commit runs one second after the last change.
      timer.Stop();
      timer.Start();
    }

    private void tb_LostFocus(object sender, RoutedEventArgs e)
    {
      if (!(sender is TextBox textBox))
        return;

      CommitTextBoxValue(textBox);
    }

    private DispatcherTimer GetOrCreateCommitTimer(TextBox textBox)
    {
      if (commitTimers.TryGetValue(textBox, out var timer))
        return timer;

      var commitTimer = new DispatcherTimer
      {
        Interval = AutoCommitDelay
      };
      commitTimer.Tick += (s, e) =>
      {
        commitTimer.Stop();
        CommitTextBoxValue(textBox);
      };
      commitTimers[textBox] = commitTimer;

      return commitTimer;
    }

    private void CommitTextBoxValue(TextBox textBox)
    {
      if (textBox == null)
        return;
      // Partial entries such as '', '.' or '0.2' fail parsing or the range check, are left as
      // typed, and nothing is sent to the source.
      string text = (textBox.Text ?? string.Empty).Replace("。", ".");
      if (!float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out float value))
        return;

      if (value < CorrectionMin || value > CorrectionMax)
        return;

      // Example: '1.00' parses to 1 and is rewritten as '1', while '0.5' stays as it is.
      value = (float)Math.Round(value, 2, MidpointRounding.AwayFromZero);
      string normalized = value.ToString("0.##", CultureInfo.InvariantCulture);

      if (!string.Equals(textBox.Text, normalized, StringComparison.Ordinal))
      {
        isInternalTextUpdate = true;
        textBox.Text = normalized;
        isInternalTextUpdate = false;
      }

      BindingExpression binding = BindingOperations.GetBindingExpression(textBox, TextBox.TextProperty);
      // Does nothing when Text has no binding.
      binding?.UpdateSource();
    }
  }
}
