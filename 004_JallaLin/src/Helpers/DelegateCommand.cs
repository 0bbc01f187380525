using System;

namespace JallaLin.Helpers
{
    /// <summary>
    ///     A command whose sole purpose is to relay its functionality to other objects by invoking delegates. The
    ///     default return value for the CanExecute method is 'true'.
    /// </summary>
    public class DelegateCommand : DelegateCommand<object>
    {
        /// <summary>
        ///     Initializes a new instance of the <see cref="DelegateCommand" /> class.
        /// </summary>
        /// <param name="executeMethod">Delegate to execute when Execute is called on the command.</param>
        /// <remarks><see cref="CanExecute"/> will always return true.</remarks>
        public DelegateCommand(Action executeMethod)
            : base(o => executeMethod.Invoke())
        {
        }

        /// <summary>
        ///     Creates a new command with both an execute and CanExecute delegate.
        /// </summary>
        /// <param name="executeMethod">Delegate to execute when Execute is called on the command.</param>
        /// <param name="canExecuteMethod">Delegate to execute when CanExecute is called on the command.</param>
        public DelegateCommand(Action executeMethod, Func<bool> canExecuteMethod)
            : base(o => executeMethod.Invoke(), o => canExecuteMethod.Invoke())
        {
        }
    }
}
