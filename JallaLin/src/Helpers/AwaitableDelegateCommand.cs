using System;
using System.Threading.Tasks;
using System.Windows.Input;
using JallaLin.Model;

namespace JallaLin.Helpers
{
    using System.Diagnostics.CodeAnalysis;

    /// <summary>
    ///     A command whose sole purpose is to relay its functionality to other objects by invoking delegates. The
    ///     default return value for the CanExecute method is 'true'.
    /// </summary>
    public class AwaitableDelegateCommand : AwaitableDelegateCommand<object>, IAsyncCommand
    {
        /// <summary>
        ///     Initializes a new instance of the <see cref="AwaitableDelegateCommand" /> class.
        /// </summary>
        /// <param name="executeMethod">Delegate to execute when Execute is called on the command.</param>
        /// <remarks><see cref="CanExecute"/> will always return true.</remarks>
        public AwaitableDelegateCommand(Func<Task> executeMethod)
            : base(o => executeMethod.Invoke())
        {
        }

        /// <summary>
        ///     Creates a new command with both an async execute and CanExecute delegate.
        /// </summary>
        /// <param name="executeMethod">Delegate to execute when Execute is called on the command.</param>
        /// <param name="canExecuteMethod">Delegate to execute when CanExecute is called on the command.</param>
        public AwaitableDelegateCommand(Func<Task> executeMethod, Func<bool> canExecuteMethod)
            : base(o => executeMethod.Invoke(), o => canExecuteMethod.Invoke())
        {
        }
    }

    /// <summary>
    /// Async command that reports CanExecute as false while a run is in progress, so a bound
    /// control cannot start a second run before the first ends.
    /// </summary>
    public class AwaitableDelegateCommand<T> : NotifyPropertyChangedBase, IAsyncCommand<T>, ICommand
    {
        private readonly Func<T, Task> _executeMethod;
        private readonly DelegateCommand<T> _underlyingCommand;
        private bool _isExecuting;
        public bool IsExecuting
        {
            get { return _isExecuting; }
            set
            {
                _isExecuting = value;
                SetPropertyChanged("IsExecuting");
            }
        }

        public AwaitableDelegateCommand(Func<T, Task> executeMethod)
            : this(executeMethod, o => true)
        {

        }

        public AwaitableDelegateCommand(Func<T, Task> executeMethod, Func<T, bool> canExecuteMethod)
        {
            _executeMethod = executeMethod;
            // The wrapped DelegateCommand supplies only the CanExecute delegate and the
            // CanExecuteChanged event; its execute action does nothing.
            _underlyingCommand = new DelegateCommand<T>(x => { }, canExecuteMethod);
        }

        public async Task ExecuteAsync(T obj)
        {
            try
            {
                // IsExecuting and Busy are set before the raise, so bound controls re-query
                // CanExecute and disable before the awaited work starts.
                DataProvider.ResetUplCancellationToken();
                IsExecuting = true;
                DataProvider.Busy = true;
                RaiseCanExecuteChanged();
                await _executeMethod(obj);
            }
            finally
            {
                // Runs even when the delegate throws, so the command and the busy flag are always
                // cleared; the exception still reaches the caller.
                IsExecuting = false;
                DataProvider.Busy = false;
                RaiseCanExecuteChanged();
            }
        }

        /// <summary>
        /// Returns this instance so XAML can bind to the same object as an ICommand.
        /// </summary>
        public ICommand Command { get { return this; } }

        #region ICommand Members

        public bool CanExecute(object obj)
        {
            // The cast throws when the parameter is not a T.
            return !IsExecuting && _underlyingCommand.CanExecute((T)obj);
        }

        public event EventHandler CanExecuteChanged
        {
            add { _underlyingCommand.CanExecuteChanged += value; }
            remove { _underlyingCommand.CanExecuteChanged -= value; }
        }

        public async void Execute(object parameter)
        {
            await ExecuteAsync((T)parameter);
        }

        public void RaiseCanExecuteChanged()
        {
            _underlyingCommand.RaiseCanExecuteChanged();
        }

        #endregion
    }
}
