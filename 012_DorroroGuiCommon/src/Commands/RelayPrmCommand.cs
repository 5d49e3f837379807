using System;

namespace Dorroro.Gui.Common.Commands
{
    /// <summary>
    /// The product's name for the UI framework's command with a typed parameter.
    /// </summary>
    public class RelayPrmCommand<T> : Velteza.UI.Common.Commands.RelayPrmCommand<T>
    {
        public RelayPrmCommand(Action<T> execute, Predicate<T> canExecute = null)
            : base(execute, canExecute)
        {
        }
    }
}
