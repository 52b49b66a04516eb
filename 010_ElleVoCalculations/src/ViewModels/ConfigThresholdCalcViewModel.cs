/*
 * Edits a threshold calculation's configuration through a working copy held in `local`. The
 * constructor copies calc.Config, every bound property reads and writes that copy, and the
 * calculation is untouched until SaveChanges applies a fresh copy. HasChanges compares the
 * calculation's config with the copy. RevertChanges replaces the copy with a new one built from
 * the calculation's config. After a save or a revert, UpdateFromModel rebuilds the selected
 * position sources and the elevation config view model from the copy and refreshes every binding.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Caliburn.Micro;
using ElleVo.Calculations.Models;
using ElleVo.Common.Units;
using ElleVo.Framework;
using ElleVo.NavViewCore.Observations;
using ElleVo.NavViewCore.Observations.ViewModels;

namespace ElleVo.Calculations.ViewModels
{
    public class ConfigThresholdCalcViewModel : SaveableScreen
    {
        private ThresholdCalculation thresholdCalc;
        /// <summary>
        /// Working copy of the configuration, built through the copy constructor here and in
        /// RevertChanges rather than pointing at thresholdCalc.Config.
        /// </summary>
        private ThresholdCalculationConfig local;

        private ObservationDataProviderExConfigViewModel<ElevationObservation, Length> elevationConfig;
        private DataSource geoDataSourceA;
        private DataSource geoDataSourceB;

        public ConfigThresholdCalcViewModel(ThresholdCalculation calc, DialogButtons buttons = DialogButtons.Ok | DialogButtons.Cancel | DialogButtons.Apply) : base(buttons)
        {
            DisplayName = "Configure Threshold Calc";

            thresholdCalc = calc;

            local = new ThresholdCalculationConfig(calc.Config);

            // Resolves the stored source ids to live data sources; an id with no matching source
            // leaves the field null.
            geoDataSourceA = AvailableGeo2DDataSources.FirstOrDefault(i => i.Id == local.OutputPositionSourceAId);
            geoDataSourceB = AvailableGeo2DDataSources.FirstOrDefault(i => i.Id == local.OutputPositionSourceBId);
            // Built from local.ElevationConfig, so it has to be rebuilt whenever local is
            // replaced, as UpdateFromModel does.
            ElevationConfig = new ObservationDataProviderExConfigViewModel<ElevationObservation, Length>(local.ElevationConfig, new ElevationStringConverter());
        }

        public string Name
        {
            get => local.Name;
            set
            {
                local.Name = value;
                NotifyOfPropertyChange();
            }
        }

        public string Description
        {
            get => local.Description;
            set
            {
                local.Description = value;
                NotifyOfPropertyChange();
            }
        }

        public ObservationDataProviderExConfigViewModel<ElevationObservation, Length> ElevationConfig
        {
            get => elevationConfig;
            set
            {
                if (Equals(value, elevationConfig)) return;
                elevationConfig = value;
                NotifyOfPropertyChange();
            }
        }

        public Length Threshold
        {
            get => local.ElevationThreshold;
            set
            {
                local.ElevationThreshold = value;
                NotifyOfPropertyChange();
            }
        }

        /// <summary>
        /// Queried on every read, so the list reflects the Geographic2D sources the real-time
        /// observation service holds at that moment.
        /// </summary>
        public static IEnumerable<DataSource<Geographic2DObservation>> AvailableGeo2DDataSources => RealTimeObservationService.Instance.AllDataSourcesOfType<Geographic2DObservation>();

        public DataSource GeoDataSourceA
        {
            get => geoDataSourceA;
            set
            {
                if (geoDataSourceA == value) return;
                geoDataSourceA = value;
                // Clearing the selection to null stores Guid.Empty as the source id.
                local.OutputPositionSourceAId = geoDataSourceA?.Id ?? Guid.Empty;
                NotifyOfPropertyChange();
            }
        }

        public DataSource GeoDataSourceB
        {
            get => geoDataSourceB;
            set
            {
                if (geoDataSourceB == value) return;
                geoDataSourceB = value;
                local.OutputPositionSourceBId = geoDataSourceB?.Id ?? Guid.Empty;
                NotifyOfPropertyChange();
            }
        }

        public bool OverrideAccuracy
        {
            get => local.OverrideAccuracy;
            set
            {
                local.OverrideAccuracy = value;
                NotifyOfPropertyChange();
            }
        }

        public Length CustomAccuracy
        {
            get => local.CustomAccuracy;
            set
            {
                local.CustomAccuracy = value;
                NotifyOfPropertyChange();
            }
        }

        /// <summary>
        /// Writes the source backing fields directly rather than through the properties, so no ids
        /// are written back to local and no per-property notifications fire; Refresh then notifies
        /// every binding at once.
        /// </summary>
        public void UpdateFromModel()
        {
            // Initialize private members
            geoDataSourceA = AvailableGeo2DDataSources.FirstOrDefault(i => i.Id == local.OutputPositionSourceAId);
            geoDataSourceB = AvailableGeo2DDataSources.FirstOrDefault(i => i.Id == local.OutputPositionSourceBId);
            ElevationConfig = new ObservationDataProviderExConfigViewModel<ElevationObservation, Length>(local.ElevationConfig, new ElevationStringConverter());
            // Update the screen
            Refresh();
        }

        
        #region SaveableScreen methods

        public override bool HasChanges()
        {
            return !thresholdCalc.Config.Equals(local);
        }

        public override void SaveChanges()
        {
            // Passes a separate copy rather than local itself, so the screen keeps its own working
            // instance after saving.
            thresholdCalc.ApplyConfig(new ThresholdCalculationConfig(local));

            UpdateFromModel();
        }

        public override void RevertChanges()
        {
            // Replaces the working copy; UpdateFromModel must follow so the elevation config view
            // model and source selections are built from the new copy.
            local = new ThresholdCalculationConfig(thresholdCalc.Config);

            UpdateFromModel();
        }
        #endregion
        
    }
}
