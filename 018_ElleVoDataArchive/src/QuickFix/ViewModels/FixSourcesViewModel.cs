/*
 * Lists every fix source in the archive database and keeps a detail view model in step with the
 * selected one. Loading starts on a background task when the screen initializes and uses its own
 * short-lived context. Changing the selection builds a new FixSourceViewModel, deactivating the
 * old one and activating the new one. Load failures are reported through Error rather than thrown.
 */
using System;
using System.Data.Entity;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using Caliburn.Micro;
using ElleVo.DataArchive.DataModels;
using ElleVo.DataArchive.QuickFix.Models;

namespace ElleVo.DataArchive.QuickFix.ViewModels
{
    internal class FixSourcesViewModel : Screen
    {
        private readonly QuickFixManager quickFixManager;
        private FixSourceSummaryViewModel selectedFixSource;
        private FixSourceViewModel fixSourceViewModel;
        private string error;

        public FixSourcesViewModel(QuickFixManager quickFixManager)
        {
            this.quickFixManager = quickFixManager;
            FixSources = new BindableCollection<FixSourceSummaryViewModel>();
        }

        public BindableCollection<FixSourceSummaryViewModel> FixSources { get; }

        public FixSourceSummaryViewModel SelectedFixSource
        {
            get => selectedFixSource;
            set
            {
                if (ReferenceEquals(selectedFixSource, value))
                    return;

                selectedFixSource = value;
                // A null selection clears the detail view, and each non-null selection creates a
                // fresh detail view model. The FixSourceViewModel setter then handles activation.
                FixSourceViewModel = selectedFixSource == null ? null : FixSourceViewModel.Create(selectedFixSource.FixSource, quickFixManager);
                NotifyOfPropertyChange(nameof(SelectedFixSource));
            }
        }

        public FixSourceViewModel FixSourceViewModel
        {
            get => fixSourceViewModel;
            set
            {
                if (ReferenceEquals(fixSourceViewModel, value))
                    return;

                // Closes the previous detail screen (TryDeactivate with true) before replacing it,
                // so only the current one stays active.
                fixSourceViewModel?.TryDeactivate(true);
                fixSourceViewModel = value;
                fixSourceViewModel?.TryActivate();
                NotifyOfPropertyChange(nameof(FixSourceViewModel));
            }
        }

        public string Error
        {
            get => error;
            set
            {
                if (error == value)
                    return;

                error = value;
                NotifyOfPropertyChange(nameof(Error));
            }
        }

        private DataArchiveContext CreateContext()
        {
            return DataArchiveContext.Create(
                quickFixManager.ConnectionProvider,
                quickFixManager.DatabaseName);
        }

        protected override void OnInitialize()
        {
            // The task is not awaited, so initialization returns at once. LoadFixSources catches
            // its own exceptions, so none escape the background task.
            Task.Run(LoadFixSources);

            base.OnInitialize();
        }


        private async Task LoadFixSources()
        {
            try
            {
                FixSources.Clear();

                using (DataArchiveContext context = CreateContext())
                {
                    // The context is disposed at the end of this block, so QueryItems are loaded
                    // eagerly here and the entities are left untracked for read-only display.
                    var fixSources = await context.FixSources
                        .Include(t => t.QueryItems)
                        .AsNoTracking()
                        .ToListAsync();

                    FixSources.AddRange(fixSources.Select(i => new FixSourceSummaryViewModel(i)));
                }

                // A successful load clears any earlier error message.
                Error = string.Empty;
            }
            catch (Exception e)
            {
                Error = e.Message;
                Trace.WriteLine(e);
            }
        }
    }
}
