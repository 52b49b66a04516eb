/*
 * Configures SUSBL position aiding within a Lodestar aiding configuration. The SUSBL section of
 * the switching configuration is edited in place: the enable flag writes straight to it, while
 * choosing an aiding method replaces the nested section view model, which does its own change
 * tracking and saving. Change checks and saves delegate to that nested view model.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Caliburn.Micro;
using ElleVo.Common.Units;
using ElleVo.Framework;
using ElleVo.IO.Lodestar.Models;

namespace ElleVo.IO.Lodestar.ViewModels
{
    internal sealed class SUsblAidingConfigViewModel : AidingSectionViewModel
    {
        private readonly LodestarSystem lodestarSystem;
        private PositionAidingSectionViewModel elevationAidingSectionViewModel;

        public SUsblAidingConfigViewModel(LodestarAidingConfig lodestarAidingConfig, LodestarSystem lodestarSystem)
            : base(lodestarAidingConfig)
        {
            DisplayName = "SUSBL";
            this.lodestarSystem = lodestarSystem;
            SUsblAidingSectionViewModel = PositionAidingSectionViewModel.CreateViewModel(SUsblAidingConfig, lodestarSystem);
        }

        /// <summary>
        /// Read from the base config on each access, so every property here works on the same
        /// shared object.
        /// </summary>
        public PositionAidingConfig SUsblAidingConfig => Config.SwitchingConfig.SUsblAidingConfig;

        public PositionAidingSectionViewModel SUsblAidingSectionViewModel
        {
            // Backed by a field named elevationAidingSectionViewModel; a new section is validated
            // with EnsureValid as it is assigned, and a null value skips that call.
            get => elevationAidingSectionViewModel;
            set
            {
                if (elevationAidingSectionViewModel == value)
                {
                    return;
                }
                elevationAidingSectionViewModel = value;
                elevationAidingSectionViewModel?.EnsureValid();
                NotifyOfPropertyChange(nameof(SUsblAidingSectionViewModel));
            }
        }
        /// <summary>
        /// Only one option, NavSystem, is offered.
        /// </summary>
        public IEnumerable<Tuple<PositionAidingMethodType, string>> AidingMethodOptions
        {
            get { yield return Tuple.Create(PositionAidingMethodType.NavSystem, "Navigation System"); }
        }

        public PositionAidingMethodType AidingMethod
        {
            get => SUsblAidingConfig.AidingMethodType;
            set
            {
                SUsblAidingConfig.AidingMethodType = value;
                // Changing the method rebuilds the section view model from the updated config, so
                // its fields match the new method type.
                SUsblAidingSectionViewModel = PositionAidingSectionViewModel.CreateViewModel(SUsblAidingConfig, lodestarSystem);
            }
        }

        public bool IsEnabled
        {
            get => SUsblAidingConfig.IsEnabled;
            set
            {
                if (value == SUsblAidingConfig.IsEnabled)
                {
                    return;
                }

                SUsblAidingConfig.IsEnabled = value;

                NotifyOfPropertyChange(nameof(IsEnabled));
            }
        }

        public bool HasChanges()
        {
            // Only the nested section's state is compared; the enable flag is not part of this
            // check.
            return SUsblAidingSectionViewModel.HasChanges();
        }

        public async Task SaveChangesAsync()
        {
            try
            {
                if (SUsblAidingSectionViewModel.HasChanges())
                {
                    await SUsblAidingSectionViewModel.SaveChangesAsync();
                }
            }
            catch (Exception e)
            {
                // Failures are shown in a message box and swallowed, so callers see the save as
                // completed.
                MessageBox.Show(e.Message);
            }
        }
    }
}
