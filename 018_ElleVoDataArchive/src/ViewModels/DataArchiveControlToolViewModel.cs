/*
 * Right-docked tool pane that holds a data archive selection view model only while the database
 * module is loaded. The constructor subscribes to the module's load and unload events. A fresh
 * selection view model is built from DbModule on load and dropped on unload. The handlers are
 * detached when the pane closes.
 */
namespace ElleVo.DataArchive.ViewModels
{
    using ElleVo.DataArchive.Interfaces;
    using ElleVo.Framework;
    using ElleVo.Framework.Services;
    using System;

    internal class DataArchiveControlToolViewModel : Tool
    {
        private DataArchiveMonitoringModule module;
        private bool isDbLoaded;
        private DataArchiveSelectionViewModel dataArchiveSelectionViewModel;

        public DataArchiveControlToolViewModel(DataArchiveMonitoringModule module)
        {
            this.DisplayName = "Data Archive Control";
            this.module = module;
            module.DatabaseModuleLoaded += OnDbLoaded;
            module.DatabaseModuleUnloaded += OnDbUnloaded;
            // The initial state comes from DbModule itself, because a load event raised before
            // construction would not reach this object.
            this.IsDbLoaded = module.DbModule != null;

            if (this.IsDbLoaded)
            {
                this.DataArchiveSelectionViewModel = module.DbModule?.CreateDataArchiveSelectionVM();
            }
        }

        protected override void OnDeactivate(bool close)
        {
            base.OnDeactivate(close);
            // Unsubscribes only on close, so a merely deactivated pane keeps tracking load state.
            if (close)
            {
                module.DatabaseModuleLoaded -= OnDbLoaded;
                module.DatabaseModuleUnloaded -= OnDbUnloaded;
            }
        }

        public bool IsDbLoaded
        {
            get
            {
                return isDbLoaded;
            }
            // Always raises a notification, even when the value is unchanged.
            set
            {
                isDbLoaded = value;
                this.NotifyOfPropertyChange(() => this.IsDbLoaded);
            }
        }

        public DataArchiveSelectionViewModel DataArchiveSelectionViewModel
        {
            get
            {
                return dataArchiveSelectionViewModel;
            }
            set
            {
                dataArchiveSelectionViewModel = value;
                this.NotifyOfPropertyChange(() => this.DataArchiveSelectionViewModel);
            }
        }

        private void OnDbLoaded(object sender, EventArgs e)
        {
            this.IsDbLoaded = true;
            // Each load creates a new selection view model; if DbModule is still null here, the
            // property becomes null.
            this.DataArchiveSelectionViewModel = module.DbModule?.CreateDataArchiveSelectionVM();
            
        }

        private void OnDbUnloaded(object sender, EventArgs e)
        {
            this.IsDbLoaded = false;
            this.DataArchiveSelectionViewModel = null;
        }

        public override PaneLocation PreferredLocation => PaneLocation.Right;
    }
}
