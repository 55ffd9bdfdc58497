using System;
using Sage.LANRENO.MvvmInfrastructure.Commands;

namespace Sage.LANRENO.Shell.Utilities
{
    /// <summary>
    /// A command that always can execute and runs an action without parameter.
    /// </summary>
    public class DelegateCommand : RelayCommand
    {
        public DelegateCommand(Action execute)
            : base(execute == null ? null : new Action<object>(parameter => execute()))
        {
        }
    }

    /// <summary>
    /// A command that always can execute and passes its parameter, cast to T, to an action.
    /// </summary>
    public class DelegateCommand<T> : RelayCommand
    {
        public DelegateCommand(Action<T> execute)
            : base(execute == null ? null : new Action<object>(parameter => execute((T)parameter)))
        {
        }
    }
}
