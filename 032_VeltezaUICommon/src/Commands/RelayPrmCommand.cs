using System;
using System.Windows.Input;

namespace Velteza.UI.Common.Commands
{
    /// <summary>
    /// A command whose parameter is typed: a parameter of another type (or none) reaches the
    /// delegates as default(T).
    /// </summary>
    public class RelayPrmCommand<T> : ICommand
    {
        private readonly Action<T> execute;
        private readonly Predicate<T> canExecute;

        public RelayPrmCommand(Action<T> execute, Predicate<T> canExecute = null)
        {
            this.execute = execute ?? throw new ArgumentNullException(nameof(execute));
            this.canExecute = canExecute;
        }

        public event EventHandler CanExecuteChanged
        {
            // CommandManager holds these handlers weakly and raises them on its own requeries.
            add => CommandManager.RequerySuggested += value;
            remove => CommandManager.RequerySuggested -= value;
        }

        public bool CanExecute(object parameter)
        {
            return canExecute == null || canExecute(Cast(parameter));
        }

        public void Execute(object parameter)
        {
            execute(Cast(parameter));
        }

        private static T Cast(object parameter)
        {
            // No conversion is tried: for T = int, a null or the string "5" both give 0.
            return parameter is T typed ? typed : default(T);
        }
    }
}
