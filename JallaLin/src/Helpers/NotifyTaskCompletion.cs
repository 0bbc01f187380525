using System;
using System.Threading.Tasks;

namespace JallaLin.Helpers
{
    /// <summary>
    /// Recipe to allow exposing any task to an MVVM UI.
    /// Use the Execute method to watch the task.
    /// The task will signal when it is cancelled,
    /// faulted or successfully completed.
    /// </summary>
    public sealed class NotifyTaskCompletion : NotifyPropertyChangedBase
    {
        private Task task;

        /// <summary>
        /// The task is fixed for the lifetime of this object because the setter is private. A null
        /// task makes Execute throw.
        /// </summary>
        public NotifyTaskCompletion(Task _task)
        {
            Task = _task;
        }

        public void Execute()
        {
            // No notifications are raised for a task that is already complete, because bindings
            // read its final state directly. Without a call to Execute nothing is ever raised.
            if (!Task.IsCompleted)
            {
                // Not awaited. WatchTaskAsync swallows the task's exception, so this watch task
                // does not fault from it.
                var watchTask = WatchTaskAsync(Task);
            }
        }

        /// Compiler generates a state machine behind the scenes and
        /// then creates a Task we can watch on this method.
        private async Task WatchTaskAsync(Task _task)
        {
            try
            {
                // The exception is discarded here but remains readable through Exception and
                // ErrorMessage.
                await _task;
            }
            catch
            {
                // ignored
            }
            SetPropertyChanged("Status");
            SetPropertyChanged("IsCompleted");
            SetPropertyChanged("IsNotCompleted");
            // Only the outcome flag that became true is raised. The others were false before and
            // still are.
            if (_task.IsCanceled)
            {
                SetPropertyChanged("IsCanceled");
            }
            else if (_task.IsFaulted)
            {
                SetPropertyChanged("IsFaulted");
                SetPropertyChanged("Exception");
                SetPropertyChanged("InnerException");
                SetPropertyChanged("ErrorMessage");
            }
            else
            {
                SetPropertyChanged("IsSuccessfullyCompleted");
            }
        }

        public Task Task
        {
            get { return task; }
            private set
            {
                task = value;
                SetPropertyChanged("Task");
            }
        }

        public TaskStatus Status
        {
            get { return Task.Status; }
        }

        public bool IsCompleted
        {
            get { return Task.IsCompleted; }
        }

        public bool IsNotCompleted
        {
            get { return !Task.IsCompleted; }
        }

        public bool IsSuccessfullyCompleted
        {
            get { return Task.Status == TaskStatus.RanToCompletion; }
        }

        public bool IsCanceled
        {
            get { return Task.IsCanceled; }
        }

        public bool IsFaulted
        {
            get { return Task.IsFaulted; }
        }

        public AggregateException Exception
        {
            get { return Task.Exception; }
        }

        public Exception InnerException
        {
            // AggregateException.InnerException gives only the first inner exception, and any
            // others stay in Exception.InnerExceptions.
            get { return Exception == null ? null : Exception.InnerException; }
        }

        public string ErrorMessage
        {
            get { return InnerException == null ? null : InnerException.Message; }
        }
    }
}
