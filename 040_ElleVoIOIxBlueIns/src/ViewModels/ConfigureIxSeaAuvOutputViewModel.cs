/*
 * Builds a tabbed settings page for the INS AUV output. It has five sub-pages: GPS 1, USBL 1 to 3
 * and depth, and each edits one data provider of the given output. A shared USBL settings view
 * model is activated and deactivated together with this conductor. Edit rights are set twice. At
 * construction every page is made read-only for non-supervisors, and on each activation each page
 * is unlocked only when the device reports that input as enabled and the user is a supervisor.
 * Validation, change detection, save and revert look only at ActiveItem and the shared USBL view
 * model.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Caliburn.Micro;
using JetBrains.Annotations;
using ElleVo.Common;
using ElleVo.Common.Extensions;
using ElleVo.Framework;
using ElleVo.IO.IxBlueIns.DataSentences;
using ElleVo.IO.IxBlueIns.Models;

namespace ElleVo.IO.IxBlueIns.ViewModels
{
    /// <inheritdoc />
    /// <summary>
    ///     IxSeaAUV output configuration view-model class.
    /// </summary>
    // ReSharper disable once ClassNeverInstantiated.Local
    internal class ConfigureIxSeaAuvOutputViewModel : Conductor<ConfigureDataProviderViewModel>.Collection.OneActive, ISaveable
    {
        /// <summary>
        /// Device asked in OnActivate which inputs are enabled; also passed to the USBL pages and
        /// to the shared USBL view model.
        /// </summary>
        private readonly IxBlueIns insDevice;

        public ConfigureIxSeaAuvOutputViewModel(IxSeaAuvOutput ixSeaAuvOutput, IxBlueIns insDevice)
        {
            DisplayName = "IxSeaAUV Output";
            // Only the output is null-checked, because it is dereferenced for every page below;
            // insDevice is stored as given.
            if (ixSeaAuvOutput == null)
            {
                throw new ArgumentNullException();
            }

            this.insDevice = insDevice;
            // The DisplayName strings set here are the keys OnActivate matches to choose each
            // page's enable check. Renaming one here without changing OnActivate leaves that page
            // with only its constructor read-only state.
            Items.AddRange(new List<ConfigureDataProviderViewModel>
                           {
                               new ConfigureGpsDataProviderViewModel(ixSeaAuvOutput.Gps1DataProvider)
                               {
                                   // Pages show no buttons of their own; saving and reverting go
                                   // through this conductor's ISaveable methods.
                                   DialogButtons = DialogButtons.None,
                                   DisplayName = "GPS 1"
                               },
                               new ConfigureUsblDataProviderViewModel(ixSeaAuvOutput.Usbl1DataProvider, insDevice, UsblBeacon.USBL1)
                               {
                                   DialogButtons = DialogButtons.None,
                                   DisplayName = "USBL 1"
                               },
                               new ConfigureUsblDataProviderViewModel(ixSeaAuvOutput.Usbl2DataProvider, insDevice, UsblBeacon.USBL2)
                               {
                                   DialogButtons = DialogButtons.None,
                                   DisplayName = "USBL 2"
                               },
                               new ConfigureUsblDataProviderViewModel(ixSeaAuvOutput.Usbl3DataProvider, insDevice, UsblBeacon.USBL3)
                               {
                                   DialogButtons = DialogButtons.None,
                                   DisplayName = "USBL 3"
                               },
                               new ConfigureElevationDataProviderViewModel(ixSeaAuvOutput.ElevationDataProvider)
                               {
                                   DialogButtons = DialogButtons.None,
                                   DisplayName = "Depth"
                               },
                           });

            if (!Security.IsSupervisor)
            {
                // do not allow edits if you are not logged in as a Supervisor
                Items.ForEach(i => i.IsReadOnly = true);
            }

            // ActivateWith and DeactivateWith tie the shared USBL view model to this screen, so it
            // is activated and deactivated whenever this screen is.
            ConfigureUsblVm = new ConfigureUsblViewModel(insDevice);
            ConfigureUsblVm.ActivateWith(this);
            ConfigureUsblVm.DeactivateWith(this);
        }

        /// <inheritdoc />
        /// <summary>
        ///     Perform tasks when activated.
        /// </summary>
        protected override void OnActivate()
        {
            base.OnActivate();

            // Each page's read-only flag is recomputed. For example, USBL 2 is editable only when
            // IsUsblOnIxSeaAuv(USBL2) is true and the user is a supervisor; if either fails, it is
            // read-only. A page whose DisplayName matches none of the five strings keeps its
            // earlier flag.
            foreach (var vm in Items.ToArray())
            {
                if (vm.DisplayName == "GPS 1")
                {
                    vm.IsReadOnly = !insDevice.IsGps1OnIxSeaAuv() || !Security.IsSupervisor;
                }

                if (vm.DisplayName == "USBL 1")
                {
                    vm.IsReadOnly = !insDevice.IsUsblOnIxSeaAuv(UsblBeacon.USBL1) || !Security.IsSupervisor;
                }

                if (vm.DisplayName == "USBL 2")
                {
                    vm.IsReadOnly = !insDevice.IsUsblOnIxSeaAuv(UsblBeacon.USBL2) || !Security.IsSupervisor;
                }

                if (vm.DisplayName == "USBL 3")
                {
                    vm.IsReadOnly = !insDevice.IsUsblOnIxSeaAuv(UsblBeacon.USBL3) || !Security.IsSupervisor;
                }

                if (vm.DisplayName == "Depth")
                {
                    vm.IsReadOnly = !insDevice.IsDepthOnIxSeaAuv() || !Security.IsSupervisor;
                }
            }
        }

        [UsedImplicitly]
        public ConfigureUsblViewModel ConfigureUsblVm { get; private set; }

        public bool IsValid()
        {
            // With no active page only the shared USBL settings are validated.
            return (ActiveItem == null || ActiveItem.IsValid()) && ConfigureUsblVm.IsValid();
        }

        /// <summary>
        /// True when the active page or the shared USBL view model has unsaved edits; with no
        /// active page only the USBL view model counts.
        /// </summary>
        public bool HasChanges()
        {
            return ((ActiveItem != null) && ActiveItem.HasChanges()) || ConfigureUsblVm.HasChanges();
        }

        /// <summary>
        /// Saves the shared USBL settings before the active page, each only when it reports
        /// changes.
        /// </summary>
        public void SaveChanges()
        {
            if (ConfigureUsblVm.HasChanges())
            {
                ConfigureUsblVm.SaveChanges();
            }

            if (ActiveItem != null && ActiveItem.HasChanges())
            {
                ActiveItem.SaveChanges();
            }
        }

        /// <summary>
        /// Reverts in the reverse order of SaveChanges: the active page first, then the shared USBL
        /// settings.
        /// </summary>
        public void RevertChanges()
        {
            if (ActiveItem != null && ActiveItem.HasChanges())
            {
                ActiveItem.RevertChanges();
            }

            if (ConfigureUsblVm.HasChanges())
            {
                ConfigureUsblVm.RevertChanges();
            }
        }
    }
}
