/*
 * Every bound property reads and writes a private UsblCalculationConfig built from the
 * calculation's live config, so nothing reaches the calculation until SaveChanges. HasChanges
 * compares that working config with the live one through Equals. SaveChanges passes UpdateConfig a
 * new config built from the working one, not the working instance itself, so later edits in the
 * dialog act on a separate object. RevertChanges rebuilds the working config from the live one and
 * calls Refresh so every binding rereads its value. The two selection properties store only an Id
 * and resolve it against lists filled once in the constructor.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Caliburn.Micro;
using ElleVo.Calculations.RigidBody.Models;
using ElleVo.Calculations.Usbl.Models;
using ElleVo.Common.Units;
using ElleVo.Framework;
using ElleVo.NavViewCore.Observations;

namespace ElleVo.Calculations.Usbl.ViewModels
{
    /// <summary>
    /// Edits a copy of the USBL calculation's config: the reference body, the USBL source and the
    /// transceiver offset from the reference body. The copy is applied on save.
    /// </summary>
    internal class ConfigureUsblCalculationViewModel : SaveableScreen
    {
        /// <summary>
        /// The calculation being edited; its Config is both the starting point for edits and the
        /// baseline that HasChanges compares against.
        /// </summary>
        private readonly UsblCalculation calculation;
        /// <summary>
        /// Working config that the dialog edits. It is not readonly because RevertChanges replaces
        /// it.
        /// </summary>
        private UsblCalculationConfig config;

        public ConfigureUsblCalculationViewModel(UsblCalculation calculation, DialogButtons buttons) : base(buttons)
        {
            this.calculation = calculation ?? throw new ArgumentNullException(nameof(calculation));
            DisplayName = UsblCalculation.CalculationTypeDisplayName;
            // Snapshot of the rigid-body providers taken at construction; this class never
            // refreshes it, so providers added later are not offered.
            ReferenceBodies = new ObservableCollection<IRigidBodyDataProvider>(calculation.CalculationProvider.GetAllRigidBodyDataProviders());
            // Snapshot of the USBL data sources taken once here, in the same way as
            // ReferenceBodies.
            UsblDataSources = new BindableCollection<DataSource<UsblObservation>>(
                RealTimeObservationService.Instance.AllDataSourcesOfType<UsblObservation>());
            config = new UsblCalculationConfig(calculation.Config);
        }

        public ObservableCollection<IRigidBodyDataProvider> ReferenceBodies { get; }

        public IObservableCollection<DataSource<UsblObservation>> UsblDataSources { get; }

        public string Name
        {
            get => config.Name;
            set
            {
                if (config.Name == value) return;
                config.Name = value;
                NotifyOfPropertyChange();
            }
        }

        public bool Enabled
        {
            get => config.Enabled;
            set
            {
                if (config.Enabled == value) return;
                config.Enabled = value;
                NotifyOfPropertyChange();
            }
        }

        public IRigidBodyDataProvider SelectedReferenceBody
        {
            // Returns null when the stored Id matches no listed body, for example when the
            // referenced body is not in the snapshot.
            get => ReferenceBodies.FirstOrDefault(i => i.Id == config.ReferenceSourceId);
            set
            {
                // A null selection stores Guid.Empty. Unlike Name and Enabled, this setter raises
                // a notification even when the value has not changed.
                config.ReferenceSourceId = value?.Id ?? Guid.Empty;
                NotifyOfPropertyChange();
            }
        }

        public DataSource<UsblObservation> SelectedUsblDataSource
        {
            // Returns null when no listed data source has the stored Id.
            get => UsblDataSources.FirstOrDefault(i => i.Id == config.UsblDataSourceId);
            set
            {
                config.UsblDataSourceId = value?.Id ?? Guid.Empty;
                NotifyOfPropertyChange();
            }
        }

        public Length OffsetX
        {
            // The offset components are written straight into the working config's Offset. As with
            // the selections, each setter notifies without first checking for equality.
            get => config.Offset.X;
            set
            {
                config.Offset.X = value;
                NotifyOfPropertyChange();
            }
        }

        public Length OffsetY
        {
            get => config.Offset.Y;
            set
            {
                config.Offset.Y = value;
                NotifyOfPropertyChange();
            }
        }

        public Length OffsetZ
        {
            get => config.Offset.Z;
            set
            {
                config.Offset.Z = value;
                NotifyOfPropertyChange();
            }
        }

        public override bool HasChanges()
        {
            // True as soon as the working config differs from the live config by Equals, so
            // changing a value and then changing it back to the original reports no changes.
            return !config.Equals(calculation.Config);
        }

        public override void SaveChanges()
        {
            // The calculation receives its own config object, so the dialog can keep editing the
            // working copy after saving.
            calculation.UpdateConfig(new UsblCalculationConfig(config));
        }

        public override void RevertChanges()
        {
            config = new UsblCalculationConfig(calculation.Config);
            // Refresh is needed because replacing the config changes every property at once, and
            // the individual setters are not called.
            Refresh();
        }
    }
}
