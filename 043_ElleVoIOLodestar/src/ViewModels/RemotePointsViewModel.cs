/*
 * Hosts one editor per remote point known to the system's remote point manager, with a single
 * active editor chosen through SelectedPoint. Saving walks the editors, applies each one that has
 * changes, and then writes the device configuration to flash once. Errors are logged and shown in
 * a message box rather than rethrown.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using Caliburn.Micro;
using ElleVo.Common.Units;
using ElleVo.Framework;
using ElleVo.IO.Lodestar.Models;

namespace ElleVo.IO.Lodestar.ViewModels
{
    internal class RemotePointsViewModel : Conductor<RemotePointViewModel>.Collection.OneActive, ISaveableAsync
    {
        private readonly LodestarSystem lodestarSystem;
        private static string lastSelectedPointId;
        private RemotePointViewModel selectedPoint;

        public RemotePointsViewModel(LodestarSystem lodestarSystem)
        {
            this.lodestarSystem = lodestarSystem;
            DisplayName = "Remote Points";
            this.Points =
                new BindableCollection<RemotePointViewModel>(lodestarSystem.Config.Sys.RemotePointManager.RemotePoints
                    .Select(s => new RemotePointViewModel(s)));
            // A remembered id selects the matching point; with no id the first point is used, and
            // with no match or no points the selection is null.
            SelectedPoint = string.IsNullOrEmpty(lastSelectedPointId)
                ? Points.FirstOrDefault()
                : Points.FirstOrDefault(s => s.Id == lastSelectedPointId);
        }

        public BindableCollection<RemotePointViewModel> Points { get; }

        public RemotePointViewModel SelectedPoint
        {
            get => selectedPoint;
            set
            {
                if (Equals(value, selectedPoint))
                {
                    return;
                }

                selectedPoint = value;
                // Activating through the one-active conductor makes the chosen editor the
                // ActiveItem and deactivates the previous one.
                ActivateItem(value);
                NotifyOfPropertyChange(nameof(SelectedPoint));
            }
        }

        public bool IsValid() => Points.All(s => s.IsValid());

        public bool HasChanges() => Points.Any(s => s.HasChanges());

        /// <summary>
        /// Points are saved one at a time in list order; an exception stops the loop, so earlier
        /// points stay applied and flash is not written. TimeoutException is caught ahead of the
        /// general handler to give the connection-specific message.
        /// </summary>
        public async Task SaveChangesAsync()
        {
            try
            {
                foreach (RemotePointViewModel remotePointViewModel in Points)
                {
                    if (remotePointViewModel.HasChanges())
                    {
                        await remotePointViewModel.SaveChangesAsync();
                    }
                }
                await lodestarSystem.SaveToFlash();
            }
            catch (TimeoutException e)
            {
                Trace.WriteLine(e);
                MessageBox.Show("Timeout saving changes to device. Please check the connection", "Error",
                    MessageBoxButton.OK, MessageBoxImage.Error);
            }
            catch (Exception e)
            {
                Trace.WriteLine(e);
                MessageBox.Show($"Error saving changes: {e.Message}", "Error", MessageBoxButton.OK,
                    MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Only the active editor is reverted; nothing happens when none is active.
        /// </summary>
        public void RevertChanges() => ActiveItem?.RevertChanges();
    }
}
