using System;

namespace Dorroro.Gui.Common.Commands
{
    /// <summary>
    /// The product's name for the UI framework's command that runs a delegate.
    /// </summary>
    public class RelayCommand : Velteza.UI.Common.Commands.RelayCommand
    {
        public RelayCommand(Action<object> execute, Predicate<object> canExecute = null)
            : base(execute, canExecute)
        {
        }
    }
}
