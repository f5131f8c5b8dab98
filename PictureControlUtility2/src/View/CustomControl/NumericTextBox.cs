using System.Globalization;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Input;

namespace PictureControlUtility2.View.CustomControl
{
    /// <summary>
    /// A text box that takes only what a number is typed with: digits, sign and decimal point.
    /// The owner still checks the value when it is committed.
    /// </summary>
    public class NumericTextBox : TextBox
    {
        protected override void OnPreviewTextInput(TextCompositionEventArgs e)
        {
            if (!e.Text.All(c => char.IsDigit(c) || c == '-' || c == '+' || CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator.Contains(c)))
            {
                e.Handled = true;
            }
            base.OnPreviewTextInput(e);
        }
    }
}
