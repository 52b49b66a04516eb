using System.Threading;
using System.Threading.Tasks;

namespace ElleVo.Common.Extensions;

public static class TaskExtensions
{
    /// <summary>
    /// Waits for the task, but gives up when the token is cancelled: then the returned task is
    /// cancelled (awaiting it throws OperationCanceledException) and the original task is left to
    /// finish on its own. For calls such as UdpClient.ReceiveAsync that take no token.
    /// </summary>
    public static async Task<T> WithCancellation<T>(this Task<T> task, CancellationToken cancellationToken)
    {
        var cancelled = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
        using (cancellationToken.Register(() => cancelled.TrySetResult(true)))
        {
            if (task != await Task.WhenAny(task, cancelled.Task).ConfigureAwait(false))
            {
                cancellationToken.ThrowIfCancellationRequested();
            }
        }

        return await task.ConfigureAwait(false);
    }
}
