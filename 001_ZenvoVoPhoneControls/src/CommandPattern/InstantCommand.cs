using System;
using System.Windows.Input;

namespace ZenvoVo.CommandPattern
{
    /// <summary>
    /// A command that always can run and runs its action at once on the caller's thread. Exceptions
    /// from the action reach the caller.
    /// </summary>
    public class InstantCommand : ICommand
    {
        private readonly Action _execute;

        public InstantCommand(Action execute)
        {
            _execute = execute;
        }

        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute(object parameter)
        {
            _execute();
        }
    }

    /// <summary>
    /// The same with a typed parameter.
    /// </summary>
    public class InstantCommand<T> : ICommand
    {
        private readonly Action<T> _execute;

        public InstantCommand(Action<T> execute)
        {
            _execute = execute;
        }

        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute(object parameter)
        {
            _execute((T)parameter);
        }
    }
}
