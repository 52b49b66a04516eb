/*
 * Lets callers ask a command to announce that its CanExecute result may have changed.
 */
namespace ElleVo.Common.Commands
{
    public interface IRaiseCanExecuteChanged
    {
        void RaiseCanExecuteChanged();
    }
}
