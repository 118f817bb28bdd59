// Stand-in for Syncfusion's IntegerTextBox control: a text box that accepts only whole numbers and
// exposes them as Value.
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Syncfusion.Windows.Tools.Controls
{
    /// <summary>
    /// A text box for whole numbers. <see cref="Value"/> is null while the box is empty.
    /// </summary>
    public class IntegerTextBox : TextBox
    {
        /// <summary>
        /// Identifies the <see cref="Value"/> property.
        /// </summary>
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register
            (
                nameof(Value),
                typeof(long?),
                typeof(IntegerTextBox),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnValueChanged)
            );

        private bool _isUpdatingText;

        public IntegerTextBox()
        {
            DataObject.AddPastingHandler(this, OnPasting);
        }

        /// <summary>
        /// The number shown, or null when the box is empty.
        /// </summary>
        public long? Value
        {
            get
            {
                return (long?)GetValue(ValueProperty);
            }
            set
            {
                SetValue(ValueProperty, value);
            }
        }

        protected override void OnPreviewTextInput(TextCompositionEventArgs e)
        {
            if (!IsAcceptable(ProposedText(e.Text)))
            {
                e.Handled = true;
            }

            base.OnPreviewTextInput(e);
        }

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            // Space is not sent through text input, so it is refused here.
            if (e.Key == Key.Space)
            {
                e.Handled = true;
            }

            base.OnPreviewKeyDown(e);
        }

        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            base.OnTextChanged(e);
            if (_isUpdatingText)
            {
                return;
            }

            if (string.IsNullOrEmpty(Text))
            {
                SetCurrentValue(ValueProperty, null);
            }
            else if (long.TryParse(Text, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out var parsed))
            {
                SetCurrentValue(ValueProperty, parsed);
            }
        }

        protected override void OnLostKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            base.OnLostKeyboardFocus(e);

            // Text such as a lone "-" is shown again as the last valid value.
            ShowValue();
        }

        private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var box = (IntegerTextBox)d;
            var shown = long.TryParse(box.Text, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out var parsed) ? parsed : (long?)null;
            if (shown != (long?)e.NewValue)
            {
                box.ShowValue();
            }
        }

        private void ShowValue()
        {
            var text = Value.HasValue ? Value.Value.ToString(CultureInfo.InvariantCulture) : string.Empty;
            if (Text == text)
            {
                return;
            }

            _isUpdatingText = true;
            try
            {
                Text = text;
                CaretIndex = text.Length;
            }
            finally
            {
                _isUpdatingText = false;
            }
        }

        private void OnPasting(object sender, DataObjectPastingEventArgs e)
        {
            var pasted = e.DataObject.GetData(typeof(string)) as string;
            if (pasted == null || !IsAcceptable(ProposedText(pasted.Trim())))
            {
                e.CancelCommand();
            }
        }

        private string ProposedText(string input)
        {
            var text = Text ?? string.Empty;
            var start = SelectionStart;
            return text.Substring(0, start) + input + text.Substring(start + SelectionLength);
        }

        /// <summary>
        /// Accepts empty text, a lone minus sign while typing, or a whole number that fits a long.
        /// </summary>
        private static bool IsAcceptable(string text)
        {
            if (text.Length == 0 || text == "-")
            {
                return true;
            }

            return long.TryParse(text, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out _);
        }
    }
}
