/*
 * An awaitable command with a typed ExecuteAsync, an object-typed CanExecute and a WPF ICommand
 * for binding; it is contravariant in T.
 */
using System.Threading.Tasks;
using System.Windows.Input;

namespace ElleVo.Common.Commands
{
    public interface IAsyncCommand<in T> : IRaiseCanExecuteChanged
    {
        Task ExecuteAsync(T obj);
        bool CanExecute(object obj);
        ICommand Command { get; }
    }
}
