/*
 * Edits a simulated total station's name, its static targets and its dynamic targets as a working
 * copy. UpdateFromModel fills the working collections with new config objects built from the
 * model's entries. The add and remove commands change only those collections, and Save pushes the
 * name and both lists back to the model. CanSave compares the working state to the model, first by
 * name and counts and then element by element. Revert discards edits by reloading from the model.
 */
using ElleVo.Common.Commands;
using ElleVo.Common.Extensions;
using ElleVo.Common.ViewModel;
using ElleVo.NavViewCore.Observations;
using ElleVo.Simulation.Models;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;

namespace ElleVo.Simulation.ViewModels
{
    internal class SimulatedTotalStationViewModel : BaseSimulationViewModel
    {
        private readonly SimulatedTotalStation simulatedTotalStation;
        /// <summary>
        /// Commands are created on first read and cached in these fields.
        /// </summary>
        private RelayCommand addTargetCommand;
        private RelayCommand removeTargetCommand;
        private RelayCommand addDynamicTargetCommand;
        private RelayCommand removeDynamicTargetCommand;

        public SimulatedTotalStationViewModel(SimulatedTotalStation simulatedTotalStation, SimulationsViewModel parent) : base(parent)
        {
            this.simulatedTotalStation = simulatedTotalStation;


            // The collections must exist before UpdateFromModel runs, because it resets them
            // rather than creating them.
            Targets = new AddRangeObservableCollection<TargetConfig>();
            DynamicTargets = new AddRangeObservableCollection<DynamicTargetViewModel>();
            
            TypeName = simulatedTotalStation.TypeName;

            UpdateFromModel();
        }

        public override ISimulationStrategy BaseSimStrategy => simulatedTotalStation;

        public AddRangeObservableCollection<TargetConfig> Targets { get; private set; }

        public AddRangeObservableCollection<DynamicTargetViewModel> DynamicTargets { get; private set; }

        public ICommand AddTargetCommand => addTargetCommand ?? (addTargetCommand = new RelayCommand(
                      param => AddTarget(),
                      param => true));

        public ICommand RemoveTargetCommand => removeTargetCommand ?? (removeTargetCommand = new RelayCommand(
                      param => RemoveTarget(param as TargetConfig),
                      param => true));

        private void AddTarget()
        {
            TargetConfig newTarget = new TargetConfig(System.Guid.NewGuid());
            // A new target continues the code of the last target in the list. If the list is empty
            // or the last code is empty, the new target keeps whatever code its constructor gives.
            TargetConfig lastTarget = Targets.LastOrDefault();

            if (lastTarget != null && !string.IsNullOrEmpty(lastTarget.Code))
            {
                newTarget.Code = lastTarget.Code.IncrementAlphanumeric();
            }

            Targets.Add(newTarget);
        }

        private void RemoveTarget(TargetConfig item)
        {
            // A command parameter that is not a TargetConfig arrives here as null through the as
            // cast and is ignored.
            if (item == null)
            {
                return;
            }

            Targets.Remove(item);
        }

        public ICommand AddDynamicTargetCommand => addDynamicTargetCommand ?? (addDynamicTargetCommand = new RelayCommand(
                      param => AddDynamicTarget(),
                      param => true));

        public ICommand RemoveDynamicTargetCommand => removeDynamicTargetCommand ?? (removeDynamicTargetCommand = new RelayCommand(
                      param => RemoveDynamicTarget(param as DynamicTargetViewModel),
                      param => true));

        private void AddDynamicTarget()
        {
            DynamicTargetConfig newTarget = new DynamicTargetConfig(System.Guid.NewGuid());
            // Same code continuation as for static targets, read through the view model's Code
            // property.
            var lastTarget = DynamicTargets.LastOrDefault();

            if (lastTarget != null && !string.IsNullOrEmpty(lastTarget.Code))
            {
                newTarget.Code = lastTarget.Code.IncrementAlphanumeric();
            }

            DynamicTargets.Add(new DynamicTargetViewModel(newTarget));
        }

        private void RemoveDynamicTarget(DynamicTargetViewModel item)
        {
            if (item == null)
            {
                return;
            }

            DynamicTargets.Remove(item);
        }

        private void UpdateFromModel()
        {
            Name = simulatedTotalStation.Name;
            // Reset replaces each collection's entire contents with new config objects built from
            // the model's entries.
            Targets.Reset(simulatedTotalStation.Targets.Select(i => new TargetConfig(i)));
            DynamicTargets.Reset(simulatedTotalStation.DynamicTargets.Select(i => new DynamicTargetViewModel(new DynamicTargetConfig(i))));
        }

        public override void Save()
        {
            simulatedTotalStation.Name = Name;
            simulatedTotalStation.UpdateTargets(Targets);
            // Dynamic targets are unwrapped to their configs and gathered into a list before being
            // passed to the model.
            simulatedTotalStation.UpdateTargets(DynamicTargets.Select(i => i.DynamicTargetConfig).ToList());
        }

        public override bool CanSave
        {
            get
            {
                // The count checks run first, which keeps the index-based comparisons below in
                // range: with equal counts, every working index i also exists in the model's list.
                if (Name != simulatedTotalStation.Name
                    || Targets.Count != simulatedTotalStation.Targets.Count
                    || DynamicTargets.Count != simulatedTotalStation.DynamicTargets.Count)
                {
                    return true;
                }

                // Items are matched by position and Equals, so a reordering on its own counts as a
                // change.
                if (Targets.Where((t, i) => !t.Equals(simulatedTotalStation.Targets[i])).Any())
                {
                    return true;
                }

                // Dynamic targets are compared through their wrapped configs, not through the view
                // models.
                if (DynamicTargets.Where((t, i) => !t.DynamicTargetConfig.Equals(simulatedTotalStation.DynamicTargets[i])).Any())
                {
                    return true;
                }

                return false;
            }
        }

        public override void Revert()
        {
            // Rebuilds the name and both collections from the model, dropping unsaved edits.
            UpdateFromModel();
        }
    }
}
