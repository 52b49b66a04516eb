namespace ElleVo.Common.Commands
{
    /// <summary>
    /// An asynchronous command without a parameter (AsyncDelegateCommand).
    /// </summary>
    public interface IAsyncCommand : IAsyncCommand<object>
    {
    }
}
