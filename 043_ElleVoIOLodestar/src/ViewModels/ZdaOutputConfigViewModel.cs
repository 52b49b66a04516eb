/*
 * Exposes a ZDA output config's enabled flag for binding. It edits the given config object
 * directly rather than a copy, so nothing is ever pending: HasChanges always reports false,
 * SaveChangesAsync completes at once and EnsureValid does nothing.
 */
using System.Threading.Tasks;
using Caliburn.Micro;
using ElleVo.IO.Lodestar.Models;

namespace ElleVo.IO.Lodestar.ViewModels
{
    internal class ZdaOutputConfigViewModel : Screen
    {
        public ZdaOutputConfigViewModel(ZdaOutputConfig config)
        {
            Config = config;
        }

        public ZdaOutputConfig Config { get; }

        public bool IsEnabled
        {
            get => Config.IsEnabled;
            set
            {
                // Writes and notifies only on a real change.
                if (Config.IsEnabled == value) return;
                Config.IsEnabled = value;
                NotifyOfPropertyChange(nameof(IsEnabled));
            }
        }

        public void EnsureValid()
        {
        }

        public bool HasChanges()
        {
            return false;
        }

        public Task SaveChangesAsync()
        {
            return Task.CompletedTask;
        }
    }
}
