using System;
using System.Windows.Input;

namespace Sage.LANRENO.MvvmInfrastructure.Commands
{
    /// <summary>
    /// A command that relays Execute and CanExecute to delegates.
    /// </summary>
    public class RelayCommand : ICommand
    {
        /// <summary>
        /// Shared command that executes nothing, so a menu item without its own command is never null.
        /// </summary>
        public static readonly RelayCommand DoNothingCommand = new RelayCommand(o => { });

        private readonly Action<object> _execute;
        private readonly Predicate<object> _canExecute;

        public RelayCommand(Action<object> execute)
            : this(execute, null)
        {
        }

        public RelayCommand(Action<object> execute, Predicate<object> canExecute)
        {
            if (execute == null)
            {
                throw new ArgumentNullException("execute");
            }
            _execute = execute;
            _canExecute = canExecute;
        }

        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter)
        {
            return _canExecute == null || _canExecute(parameter);
        }

        public void Execute(object parameter)
        {
            _execute(parameter);
        }

        public void RaiseCanExecuteChanged()
        {
            EventHandler handler = CanExecuteChanged;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }
    }
}
