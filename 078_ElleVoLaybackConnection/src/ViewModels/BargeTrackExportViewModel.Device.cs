namespace ElleVo.LaybackConnection.ViewModels
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Threading;
    using System.Threading.Tasks;

    using ElleVo.NavViewCore.Routes;

    using MessageBox = ElleVo.Framework.MessageBox;
    using MessageBoxButton = ElleVo.Framework.MessageBoxButton;
    using MessageBoxImage = ElleVo.Framework.MessageBoxImage;

    /// <summary>
    /// Sends the barge track to the selected route export device.
    /// </summary>
    partial class BargeTrackExportViewModel
    {
        /// <summary>
        /// The track goes out under the route's name with "-Layback", positions unchanged, as the
        /// file export names it; progress is traced and a failure is shown.
        /// </summary>
        private async Task DoExportToDevice()
        {
            var device = this.Device;
            if (device == null || this.exportNodes.Count == 0)
            {
                return;
            }

            try
            {
                using (var cts = new CancellationTokenSource())
                {
                    var routeName = (this.layback.Route?.Name ?? this.layback.Name) + "-Layback";
                    var progress = new Progress<string>(message => Trace.WriteLine(message));
                    await device.ExportRoute(routeName, new List<ExportNode>(this.exportNodes), c => c, progress, cts.Token);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Export to Device", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
    }
}
