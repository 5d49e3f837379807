/*
 * Event arguments carrying a single bool result, set in the constructor and read-only to other
 * classes.
 */
using System;

namespace Dorroro.Gui.Common.Services.Events
{
    public class DialogResultEventArgs : EventArgs
    {
        #region >> Constructors

        public DialogResultEventArgs(bool dialogResult)
        {
            this.DialogResult = dialogResult;
        }

        #endregion

        public bool DialogResult { get; private set; }
    }
}
