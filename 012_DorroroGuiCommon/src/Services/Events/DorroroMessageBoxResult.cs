/*
 * Pairs the MessageBoxResult a user chose with a bool checked flag; both are given to the
 * constructor and can be changed afterwards.
 */
using System.Windows;

namespace Dorroro.Gui.Common.Services.Events
{
    public class DorroroMessageBoxResult
    {
        #region >> Constructors

        public DorroroMessageBoxResult(MessageBoxResult result, bool isChecked)
        {
            this.Result = result;
            this.IsChecked = isChecked;
        }

        #endregion

        public MessageBoxResult Result { get; set; }

        public bool IsChecked { get; set; }
    }
}
