/*
 * Presents GPS position aiding as one page of the aiding settings. The enable flag and the method
 * type are read and written straight on the GPS entry of the switching config, while a section
 * view model built for the chosen method edits that method's own settings. Changing the method
 * rebuilds that section. Saving forwards to the section only when it reports changes, and errors
 * are shown in a message box instead of being rethrown.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using ElleVo.Common.Units;
using ElleVo.Framework;
using ElleVo.IO.Lodestar.Models;

namespace ElleVo.IO.Lodestar.ViewModels
{
    /// <summary>
    /// Aiding section for GPS position input. It edits GpsAidingConfig in the shared aiding
    /// config directly, not through a copy.
    /// </summary>
    internal sealed class GpsAidingConfigViewModel : AidingSectionViewModel
    {
        private readonly LodestarSystem lodestarSystem;
        /// <summary>
        /// Backs PositionAidingSectionViewModel; that setter is the only writer, so every new
        /// section passes through EnsureValid before bindings are told about it.
        /// </summary>
        private PositionAidingSectionViewModel elevationAidingSectionViewModel;

        public GpsAidingConfigViewModel(LodestarAidingConfig lodestarAidingConfig, LodestarSystem lodestarSystem) : base(lodestarAidingConfig)
        {
            DisplayName = "GPS";
            this.lodestarSystem = lodestarSystem;
            PositionAidingSectionViewModel = PositionAidingSectionViewModel.CreateViewModel(PositionAidingConfig, lodestarSystem);
        }

        /// <summary>
        /// Evaluated on each access, so it follows whatever SwitchingConfig holds at that moment
        /// rather than a reference captured at construction.
        /// </summary>
        public PositionAidingConfig PositionAidingConfig => Config.SwitchingConfig.GpsAidingConfig;

        public PositionAidingSectionViewModel PositionAidingSectionViewModel
        {
            get => elevationAidingSectionViewModel;
            set
            {
                if (elevationAidingSectionViewModel == value) return;
                elevationAidingSectionViewModel = value;
                elevationAidingSectionViewModel?.EnsureValid();
                NotifyOfPropertyChange(nameof(PositionAidingSectionViewModel));
            }
        }

        public IEnumerable<Tuple<PositionAidingMethodType, string>> AidingMethodOptions
        {
            get
            {
                yield return Tuple.Create(PositionAidingMethodType.NavSystem, "Navigation System");
            }
        }

        public PositionAidingMethodType AidingMethod
        {
            get => PositionAidingConfig.AidingMethodType;
            set
            {
                PositionAidingConfig.AidingMethodType = value;
                // A new section is built even when the same method is set again, which drops edits
                // held in the old section.
                PositionAidingSectionViewModel = PositionAidingSectionViewModel.CreateViewModel(PositionAidingConfig, lodestarSystem);
            }
        }

        public bool IsEnabled
        {
            get => PositionAidingConfig.IsEnabled;
            set
            {
                // The guard keeps bindings from receiving a change notice when the value is
                // unchanged.
                if (value == PositionAidingConfig.IsEnabled) return;
                PositionAidingConfig.IsEnabled = value;
                NotifyOfPropertyChange(nameof(IsEnabled));
            }
        }

        public bool HasChanges()
        {
            return PositionAidingSectionViewModel.HasChanges();
        }

        public async Task SaveChangesAsync()
        {
            try
            {
                if (PositionAidingSectionViewModel.HasChanges())
                {
                    await PositionAidingSectionViewModel.SaveChangesAsync();
                }
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
            }
        }
    }
}
