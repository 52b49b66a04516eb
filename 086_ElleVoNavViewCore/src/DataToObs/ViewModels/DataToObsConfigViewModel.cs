/*
 * Edit screen for one data-to-observation config. Edits go to a private copy, and the property map
 * rows are built over that copy's properties. Save copies the working copy into the original;
 * Revert copies the original back into the working copy.
 */
using System.Linq;
using Caliburn.Micro;
using ElleVo.Common.Reports;
using ElleVo.Framework;
using ElleVo.NavViewCore.DataToObs.Models;

namespace ElleVo.NavViewCore.DataToObs.ViewModels
{
    public class DataToObsConfigViewModel : SaveableScreen
    {
        private readonly DataToObsConfig model;
        /// <summary>
        /// Working copy; the original held in model is written only by SaveChanges.
        /// </summary>
        private readonly DataToObsConfig local;

        public DataToObsConfigViewModel(DataToObsConfig config, BindableCollection<IUniqueFieldType> availableSources)
            : base(DialogButtons.Save | DialogButtons.Revert)
        {
            model = config;
            local = new DataToObsConfig(config);
            ObsPropertyMaps = new BindableCollection<ObsPropertyMapViewModel>();
            ObsPropertyMaps.AddRange(local.Properties
                .Select(s => ObsPropertyMapViewModel.Create(s, availableSources)));
        }

        public DataToObsConfig Config => model;

        public string Name
        {
            get => local.Name;
            set
            {
                local.Name = value;
                NotifyOfPropertyChange(nameof(Name));
            }
        }

        public string ObservationType => local.ObservationType.Name;

        public BindableCollection<ObsPropertyMapViewModel> ObsPropertyMaps { get; set; }

        public override bool HasChanges()
        {
            // Relies on the config's Equals, so any difference between the copy and the original
            // counts as a change.
            return !local.Equals(model);
        }

        public override void SaveChanges()
        {
            model.UpdateFrom(local);
        }

        public override void RevertChanges()
        {
            local.UpdateFrom(model);
            // Refresh raises change notification for all properties, so bound views reread the
            // reverted values.
            Refresh();
        }
    }
}
