using System.Threading.Tasks;
using System.Windows.Input;

namespace JallaLin.Helpers
{
    /// <summary>
    /// T is contravariant, so a command taking a base type can be used where a derived type is
    /// expected.
    /// </summary>
    public interface IAsyncCommand<in T> : IRaiseCanExecuteChanged
    {
        Task ExecuteAsync(T obj);
        bool CanExecute(object obj);
        ICommand Command { get; }
    }

    /// <summary>
    /// An async command whose parameter is an object.
    /// </summary>
    public interface IAsyncCommand : IAsyncCommand<object>
    {
    }

    public interface IRaiseCanExecuteChanged
    {
        void RaiseCanExecuteChanged();
    }  
}
