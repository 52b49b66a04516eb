using System.Collections.Generic;
using System.Linq;
using ElleVo.Framework;
using ElleVo.Framework.ViewModels;
using ElleVo.Geodetics;

namespace ElleVo.IO.Usbl.ViewModels
{
    internal class ConfigureGeodesyViewModel : ConfigurationPageViewModelBase
    {
        #region Construction
        public ConfigureGeodesyViewModel(GeodesyStrategy strategy, string displayName) : base(DialogButtons.OKCancel)
        {
            DisplayName = displayName;

            // The available systems are read once, when the page is built.
            availableProjectedCrs = Geodesy.Instance.ProjectedSystems;
            Strategy = strategy;
        }
        #endregion

        /// <summary>
        /// Reference to the strategy to edit
        /// </summary>
        public GeodesyStrategy Strategy
        {
            get
            {
                return strategy;
            }

            set
            {
                // Ignore identical objects, prevent overwriting of the original reference...
                //
                if (value != strategy)
                {
                    // The reference is replaced only when a different instance is assigned;
                    // assigning the same instance skips the selection refresh below.
                    strategy = value;

                    // Force a refresh, specifically for the selected crs...
                    //
                    if (strategy.ProjectedCrs != null)
                    {
                        // Matched by CrsCode rather than by reference, so the selection is the
                        // instance held in the available list. It becomes null when no available
                        // system has that code. If the strategy has no CRS, the previous selection
                        // stays.
                        selectedProjectedCrs = availableProjectedCrs.FirstOrDefault(i => i.CrsCode == strategy.ProjectedCrs.CrsCode);
                    }
                }
            }
        }

        /// <summary>
        /// List of ProjectedCrs from the Geodesy class
        /// </summary>
        public IEnumerable<IProjectedCrs> AvailableProjectedCrs
        {
            get { return availableProjectedCrs; }
        }

        /// <summary>
        /// Currently selected ProjectedCrs
        /// </summary>
        public IProjectedCrs SelectedProjectedCrs
        {
            get { return selectedProjectedCrs; }
            // Only the pending choice changes here; the strategy is updated in SaveChanges.
            set { selectedProjectedCrs = value; }
        }

        #region ConfigurationPageViewModelBase

        public override bool IsValid()
        {
            return true;
        }

        public override void SaveChanges()
        {
            // The strategy is written only when it has no CRS or a CRS with a different code is
            // selected, so choosing a CRS with the same code leaves the strategy's existing
            // instance in place, and an empty selection never clears it.
            if (Strategy.ProjectedCrs == null ||
                (selectedProjectedCrs != null && Strategy.ProjectedCrs.CrsCode != selectedProjectedCrs.CrsCode))
            {
                Strategy.ProjectedCrs = selectedProjectedCrs;
            }
        }

        public override void RevertChanges()
        {
            Strategy = strategy;
            selectedProjectedCrs = strategy.ProjectedCrs == null
                ? null
                : availableProjectedCrs.FirstOrDefault(i => i.CrsCode == strategy.ProjectedCrs.CrsCode);
        }
        #endregion

        #region Private Members
        private IEnumerable<IProjectedCrs> availableProjectedCrs;
        private IProjectedCrs selectedProjectedCrs;
        private GeodesyStrategy strategy;
        #endregion
    }
}
