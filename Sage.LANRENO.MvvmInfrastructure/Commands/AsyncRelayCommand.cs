using System;
using System.Threading.Tasks;

namespace Sage.LANRENO.MvvmInfrastructure.Commands
{
    /// <summary>
    /// A command whose action is asynchronous; ExecuteAsync lets a caller await it.
    /// </summary>
    public class AsyncRelayCommand : RelayCommand
    {
        private readonly Func<object, Task> _execute;

        public AsyncRelayCommand(Func<object, Task> execute, Predicate<object> canExecute)
            : base(execute == null ? null : new Action<object>(async parameter => await execute(parameter)), canExecute)
        {
            _execute = execute;
        }

        public Task ExecuteAsync(object parameter)
        {
            return _execute(parameter);
        }
    }
}
