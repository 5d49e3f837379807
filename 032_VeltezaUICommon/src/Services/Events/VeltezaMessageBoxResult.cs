using System.Windows;

namespace Velteza.UI.Common.Services.Events
{
    /// <summary>
    /// The button chosen in a message box together with the state of its check box.
    /// </summary>
    public class VeltezaMessageBoxResult
    {
        public VeltezaMessageBoxResult(MessageBoxResult result, bool isChecked)
        {
            Result = result;
            IsChecked = isChecked;
        }

        public MessageBoxResult Result { get; set; }

        public bool IsChecked { get; set; }
    }
}
