/*
 * Shows the service's schedules in a list that follows the service's Added and Removed events
 * instead of being copied again. A new schedule is configured in a dialog before it is handed to
 * the service. Remove and Configure act on the selected schedule and are enabled only while one is
 * selected.
 */
using Caliburn.Micro;
using ElleVo.Common.Events;
using ElleVo.DataArchive.Query.Models;
using ElleVo.Framework;

namespace ElleVo.DataArchive.Query.ViewModels
{
    /// <summary>
    /// The project's scheduled queries: add, remove and configure them.
    /// </summary>
    internal class QuerySchedulerServiceViewModel : Screen
    {
        private readonly IQuerySchedulerService service;
        private QuerySchedule selectedItem;

        public QuerySchedulerServiceViewModel(IQuerySchedulerService service)
        {
            DisplayName = "Query Scheduler";
            this.service = service;
            // Copies the items present now; later changes arrive only through the two events
            // subscribed below.
            Items = new BindableCollection<QuerySchedule>(service.Items);
            service.Added += OnAdded;
            service.Removed += OnRemoved;
        }

        public BindableCollection<QuerySchedule> Items { get; }

        public QuerySchedule SelectedItem
        {
            get => selectedItem;
            set
            {
                selectedItem = value;
                NotifyOfPropertyChange(nameof(SelectedItem));
                NotifyOfPropertyChange(nameof(CanRemove));
                NotifyOfPropertyChange(nameof(CanConfigure));
            }
        }

        public void Add()
        {
            var item = service.CreateNewitem();
            // The schedule is added and started only when the dialog returns true; otherwise it is
            // dropped unsaved.
            if (DialogHelper.ShowDialog(new ConfigureQueryScheduleViewModel(item)) == true)
            {
                // Adding saves the file, and through the Added event it puts the schedule into
                // Items.
                service.Add(item);
                item.Start();
            }
        }

        public bool CanRemove => SelectedItem != null;

        public void Remove()
        {
            service.Remove(SelectedItem);
        }

        public bool CanConfigure => SelectedItem != null;

        public void Configure()
        {
            // Edits are made on the schedule in place. The dialog's result is ignored here, and
            // this method saves nothing.
            DialogHelper.ShowDialog(new ConfigureQueryScheduleViewModel(SelectedItem));
        }

        private void OnAdded(object sender, EventArgs<QuerySchedule> e) => Items.Add(e.Value);

        private void OnRemoved(object sender, EventArgs<QuerySchedule> e) => Items.Remove(e.Value);
    }
}
