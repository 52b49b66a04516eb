using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using Caliburn.Micro;

namespace ElleVo.Framework.ViewModels
{
    /// <summary>
    /// Runs a long job behind a progress window.
    /// </summary>
    public static class Services
    {
        /// <summary>
        /// Shows the progress window (owned by owner, titled title) and runs the job with the
        /// window's progress reporter and the source's token; the window closes when the job ends,
        /// also after an error or a cancellation. A cancellation ends quietly; an error is passed on.
        /// </summary>
        public static async Task AsyncRun(string title, Window owner, ProgressDialogViewModel progress, CancellationTokenSource cts,
            Func<IProgress<string>, CancellationToken, Task> job)
        {
            var settings = new Dictionary<string, object>
            {
                { "Title", title },
                { "Owner", owner },
                { "ShowInTaskbar", false },
                { "SizeToContent", SizeToContent.WidthAndHeight }
            };
            IoC.Get<IWindowManager>().ShowWindow(progress, null, settings);
            if (progress.ConfigureWindow != null && progress.GetView() is DependencyObject view && Window.GetWindow(view) is Window window)
            {
                progress.ConfigureWindow(window);
            }

            try
            {
                await job(progress.Progress, cts.Token);
            }
            catch (OperationCanceledException)
            {
            }
            finally
            {
                progress.Dispose();
            }
        }
    }
}
