// Stand-in for Prism 5's Microsoft.Practices.Prism.Commands.DelegateCommand: only the members the program calls.
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Microsoft.Practices.Prism.Commands
{
    /// <summary>
    /// Command over delegates. CanExecuteChanged is raised on the thread that built the command
    /// (the UI thread), whichever thread calls RaiseCanExecuteChanged.
    /// </summary>
    public abstract class DelegateCommandBase : ICommand
    {
        private readonly SynchronizationContext _synchronizationContext = SynchronizationContext.Current;

        public event EventHandler CanExecuteChanged;

        public void RaiseCanExecuteChanged()
        {
            if (_synchronizationContext != null && _synchronizationContext != SynchronizationContext.Current)
            {
                _synchronizationContext.Post(_ => OnCanExecuteChanged(), null);
            }
            else
            {
                OnCanExecuteChanged();
            }
        }

        private void OnCanExecuteChanged()
        {
            CanExecuteChanged?.Invoke(this, EventArgs.Empty);
        }

        protected abstract bool CanExecuteParameter(object parameter);

        protected abstract void ExecuteParameter(object parameter);

        bool ICommand.CanExecute(object parameter)
        {
            return CanExecuteParameter(parameter);
        }

        void ICommand.Execute(object parameter)
        {
            ExecuteParameter(parameter);
        }
    }

    public class DelegateCommand : DelegateCommandBase
    {
        private readonly Action _executeMethod;
        private readonly Func<bool> _canExecuteMethod;

        public DelegateCommand(Action executeMethod) : this(executeMethod, () => true)
        {
        }

        /// <summary>
        /// Null delegates are stored unchecked here and in DelegateCommand&lt;T&gt;, and fail only
        /// when called, unlike Prism, which throws ArgumentNullException in the constructor.
        /// </summary>
        public DelegateCommand(Action executeMethod, Func<bool> canExecuteMethod)
        {
            _executeMethod = executeMethod;
            _canExecuteMethod = canExecuteMethod;
        }

        public Task Execute()
        {
            _executeMethod();
            return Task.CompletedTask;
        }

        public bool CanExecute()
        {
            return _canExecuteMethod();
        }

        protected override bool CanExecuteParameter(object parameter)
        {
            return CanExecute();
        }

        protected override void ExecuteParameter(object parameter)
        {
            Execute();
        }
    }

    public class DelegateCommand<T> : DelegateCommandBase
    {
        private readonly Action<T> _executeMethod;
        private readonly Func<T, bool> _canExecuteMethod;

        public DelegateCommand(Action<T> executeMethod) : this(executeMethod, _ => true)
        {
        }

        public DelegateCommand(Action<T> executeMethod, Func<T, bool> canExecuteMethod)
        {
            _executeMethod = executeMethod;
            _canExecuteMethod = canExecuteMethod;
        }

        public Task Execute(T parameter)
        {
            _executeMethod(parameter);
            return Task.CompletedTask;
        }

        public bool CanExecute(T parameter)
        {
            return _canExecuteMethod(parameter);
        }

        protected override bool CanExecuteParameter(object parameter)
        {
            // A parameter that is not a T becomes default(T) in this stub, for CanExecute and
            // Execute alike, where Prism casts it and throws InvalidCastException.
            return CanExecute(parameter is T value ? value : default(T));
        }

        protected override void ExecuteParameter(object parameter)
        {
            Execute(parameter is T value ? value : default(T));
        }
    }
}
