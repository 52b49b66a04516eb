/*
 * Holds two attribute copies read from the vehicle: localConfig, which the bound properties edit,
 * and modelConfig, the baseline that HasChanges compares against. SaveChanges passes the edits to
 * SetNonLabelAttributes and rereads the baseline. RevertChanges rereads only the edited copy and
 * refreshes every binding.
 */
using System;
using ElleVo.Common;
using ElleVo.Common.Extensions;
using ElleVo.Framework;

namespace ElleVo.Vehicles.ViewModels
{
    /// <summary>
    /// Edits a working copy of the vehicle's name, description, MMSI and CMG arrow. The vehicle
    /// changes only in SaveChanges; the label attributes belong to LabelConfigViewModel.
    /// </summary>
    public class AttributesPageViewModel : SaveableScreen
    {
        private readonly Vehicle vehicle;
        private VehicleAttributes localConfig;
        private VehicleAttributes modelConfig;

        public AttributesPageViewModel(Vehicle vehicle, DialogButtons dialogButtons = DialogButtons.OKCancel)
            : base(dialogButtons)
        {
            DisplayName = LocalizedResources.Strings.Attributes;
            this.vehicle = vehicle;
            localConfig = vehicle.GetAttributes();
            modelConfig = vehicle.GetAttributes();
        }

        /// <summary>
        /// CanEdit and IsReadOnly both come from Security.IsSupervisor, so they are always
        /// opposite.
        /// </summary>
        public bool CanEdit => Security.IsSupervisor;

        public bool IsReadOnly => !Security.IsSupervisor;

        public Guid Id => vehicle.Id;

        /// <summary>
        /// Uses the runtime type, so a subclass shows its own type name.
        /// </summary>
        public string TypeDisplayName => vehicle.GetType().Name.SplitCamelCase();

        public string Name
        {
            get => localConfig.Name;
            set
            {
                localConfig.Name = value;
                NotifyOfPropertyChange(nameof(Name));
            }
        }

        public string Description
        {
            get => localConfig.Description;
            set
            {
                localConfig.Description = value;
                NotifyOfPropertyChange(nameof(Description));
            }
        }

        public int MMSI
        {
            get => localConfig.MMSI;
            set
            {
                localConfig.MMSI = value;
                NotifyOfPropertyChange(nameof(MMSI));
            }
        }

        public bool ShowCmgArrow
        {
            get => localConfig.ShowCmgArrow;
            set
            {
                localConfig.ShowCmgArrow = value;
                NotifyOfPropertyChange(nameof(ShowCmgArrow));
            }
        }

        public override bool IsValid()
        {
            // Only the name is checked; empty or whitespace-only names are invalid, and other
            // fields are not validated.
            return !String.IsNullOrWhiteSpace(Name);
        }

        public override void SaveChanges()
        {
            vehicle.SetNonLabelAttributes(localConfig);
            // Rereading from the vehicle makes the baseline what the vehicle now holds.
            modelConfig = vehicle.GetAttributes();
        }

        public override void RevertChanges()
        {
            localConfig = vehicle.GetAttributes();
            // An empty property name tells bindings that every property has changed. modelConfig
            // is left as it was.
            NotifyOfPropertyChange(string.Empty);
        }

        public override bool HasChanges()
        {
            return !Equals(localConfig, modelConfig);
        }
    }
}
