/*
 * Edits a simulated USBL and the list of target simulations it drives. Offsets, the hydrophone
 * data source and adding or removing targets write to the SimulatedUsbl model as soon as they
 * change. Name and per-target settings wait for Save. Each target gets a
 * UsblTargetSimulationViewModel, which keeps its own buffer of beacon, reference, type, latency,
 * relative position and deviation, plus a nested position-simulation view model. The parent's Save
 * and CanSave pass through to the targets' own Save and CanSave. Revert rebuilds all target
 * wrappers from model.TargetSimulations.
 */
using ElleVo.Common.Coordinates;
using ElleVo.Common.Units;
using ElleVo.Acoustics;
using ElleVo.Acoustics.Models;
using ElleVo.Common.Commands;
using ElleVo.Common.Helpers;
using ElleVo.NavViewCore.Observations;
using ElleVo.Simulation.Models;
using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Caliburn.Micro;

namespace ElleVo.Simulation.ViewModels
{
    internal class SimulatedUsblViewModel : BaseSimulationViewModel
    {
        private readonly SimulatedUsbl model;
        public override ISimulationStrategy BaseSimStrategy => model;
        private Engineering3D offsets;

        public SimulatedUsblViewModel(SimulatedUsbl model, SimulationsViewModel parent)
            : base(parent)
        {
            if (model == null) { throw new ArgumentNullException(); }
            this.model = model;
            TypeName = model.TypeName;
            Revert();
        }

        /// <summary>
        /// True when at least one target is set to absolute mode; it is re-raised after selection
        /// changes, Save and Revert, so the hydrophone source picker can appear or hide.
        /// </summary>
        public bool IsHydrophoneSourceRequired
        {
            get
            {
                return this.TargetItems.Any(item => item.IsUsblAbsolute);
            }
        }

        public IEnumerable<DataSource> HydrophoneSourceItems
        {
            get
            {
                // Taken anew from the real-time observation service on every read, keeping only
                // BodyStateDataSource entries.
                return ElleVo.NavViewCore.Observations.RealTimeObservationService.Instance.Where(d => d is BodyStateDataSource );
            }
        }

        /// <summary>
        /// Reads and writes the model directly; it is not buffered, so Save, CanSave and Revert do
        /// not involve it.
        /// </summary>
        public BodyStateDataSource HydrophoneDataSource
        {
            get
            {
                return this.model.HydrophoneDataSource;
            }
            set
            {
                if (value != this.model.HydrophoneDataSource)
                {
                    this.model.HydrophoneDataSource = value;
                }
            }
        }

        /// <summary>
        /// Each offset setter updates the buffer and then pushes a newly constructed Engineering3D
        /// into model.Offsets, so offset edits reach the model without waiting for Save.
        /// </summary>
        public Length XOffset
        {
            get => offsets.X;
            set
            {
                if (offsets.X != value)
                {
                    offsets.X = value;
                    model.Offsets = new Engineering3D(offsets);
                }
            }
        }

        public Length YOffset
        {
            get => offsets.Y;

            set
            {
                if (offsets.Y != value)
                {
                    offsets.Y = value;
                    model.Offsets = new Engineering3D(offsets);
                }
            }
        }

        public Length ZOffset
        {
            get => offsets.Z;

            set
            {
                if (offsets.Z != value)
                {
                    offsets.Z = value;
                    model.Offsets = new Engineering3D(offsets);
                }
            }
        }

        private ObservableCollection<UsblTargetSimulationViewModel> targetItems;
        public ObservableCollection<UsblTargetSimulationViewModel> TargetItems
        {
            get => targetItems;
            set
            {
                if (value != targetItems)
                {
                    targetItems = value;
                    RaisePropertyChanged(nameof(TargetItems));
                }
            }
        }

        private UsblTargetSimulationViewModel selectedItem;
        public UsblTargetSimulationViewModel SelectedItem
        {
            get => selectedItem;
            set
            {
                if (value != selectedItem)
                {
                    selectedItem = value;
                    RaisePropertyChanged(nameof(SelectedItem));
                    // Raised here as well because the selection often changes alongside target
                    // edits that switch a target between absolute and relative.
                    RaisePropertyChanged(nameof(IsHydrophoneSourceRequired));
                }
            }
        }

        /// <summary>
        /// A new command object is built on every read; it can always execute.
        /// </summary>
        public ICommand AddTargetCommand => new RelayCommand(param => AddTarget(), param => true);

        /// <summary>
        /// The target is added to the model first and then wrapped, so it exists in the model right
        /// away, before any Save.
        /// </summary>
        private void AddTarget()
        {
            var simulation = new UsblTargetSimulation();
            this.model.AddTargetSimulation(simulation);
            TargetItems.Add(new UsblTargetSimulationViewModel(simulation, Parent));
        }

        /// <summary>
        /// Can execute only while a target is selected.
        /// </summary>
        public ICommand RemoveTargetCommand => new RelayCommand(param => RemoveTarget(), param => selectedItem != null);

        /// <summary>
        /// Removes the target from the model and the list, then selects the first remaining
        /// wrapper, or null when the list is empty. Setting SelectedItem through its setter
        /// re-raises IsHydrophoneSourceRequired.
        /// </summary>
        private void RemoveTarget()
        {
            if (selectedItem != null)
            {
                model.RemoveTargetSimulation(selectedItem.UsblTargetSimulation);
                TargetItems.Remove(selectedItem);
                SelectedItem = TargetItems.FirstOrDefault();
            }
        }

        /// <summary>
        /// Writes offsets and name only where they differ, then saves just the targets whose
        /// CanSave is true.
        /// </summary>
        public override void Save()
        {
            // Save Variables:
            if (offsets != model.Offsets) { model.Offsets = offsets; }
            if (Name != model.Name) { model.Name = Name; }
            var items = TargetItems.Where(i => i.CanSave);
            foreach (var item in items) { item.Save(); }
            RaisePropertyChanged(nameof(IsHydrophoneSourceRequired));
        }

        public override bool CanSave
        {
            get
            {

                // Checks the simulator's own values first, then asks each target whether it has
                // unsaved edits.
                if (offsets != model.Offsets || Name != model.Name) { return true; }
                
                if (TargetItems.Any(i => i.CanSave)) { return true; }
                return false;
            }
        }


        /// <summary>
        /// Discards the current wrappers and builds a new collection, so the TargetItems setter
        /// raises a change. Each new wrapper loads its own values in its constructor.
        /// </summary>
        public override void Revert()
        {
            offsets = new Engineering3D(model.Offsets);
            Name = model.Name;
            TargetItems = new ObservableCollection<UsblTargetSimulationViewModel>();
            foreach (var item in model.TargetSimulations)
            {
                TargetItems.Add(new UsblTargetSimulationViewModel(item, Parent));
            }
            RaisePropertyChanged(nameof(IsHydrophoneSourceRequired));
        }
    }

    /// <summary>
    /// Edit buffer for one USBL target simulation. The beacon, reference frame, absolute or
    /// relative type, latency and relative XYZ with its deviation are held in fields, and the
    /// position simulation sits in its own nested view model.
    /// </summary>
    public class UsblTargetSimulationViewModel : Common.ViewModel.SaveableViewModelBase
    {
        /// <summary>
        /// Latency bounds applied on every Latency set: 0 to 5 seconds. They are static, so
        /// changing them affects all instances.
        /// </summary>
        public static TimeSpan MinimumLatency = TimeSpan.FromSeconds(0.0);
        public static TimeSpan MaximumLatency = TimeSpan.FromSeconds(5.0);

        private SimulationsViewModel parent;
        private Beacon beacon;
        private UsblReference reference;
        private UsblTargetSimulationTypes usblTargetSimulationType;
        private TimeSpan latency;
        private Engineering3D usblRelativeXYZ;
        private Length usblRelativeStdDeviation;

        public UsblTargetSimulationViewModel(UsblTargetSimulation usblTargetSimulation, SimulationsViewModel parent)
        {
            this.UsblTargetSimulation = usblTargetSimulation;
            // Must be set before Revert, because Revert passes parent to the new position
            // simulation view model.
            this.parent = parent;
            Revert();
        }

        public UsblTargetSimulation UsblTargetSimulation { get; set; }

        public Beacon Beacon
        {
            get => beacon;
            set
            {
                if (beacon != value)
                {
                    beacon = value;
                    RaisePropertyChanged(nameof(Beacon));
                }
            }
        }

        /// <summary>
        /// Looks up the beacon service through IoC on every read. It returns only beacons with a
        /// USBL sensor, or an empty sequence when no service is registered.
        /// </summary>
        public IEnumerable<Beacon> AvailableBeacons
        {
            get
            {
                var beaconService = IoC.Get<IBeaconService>();
                if (beaconService != null)
                {
                    return beaconService.Beacons.Where(i => i.HasUsblSensor);
                }
                else
                {
                    return Enumerable.Empty<Beacon>();
                }
            }
        }

        /// <summary>
        /// The two reference flags act as a radio pair over one enum field. Setting a flag to false
        /// is ignored, and setting it to true switches the reference and raises both flags.
        /// </summary>
        public bool IsVesselReference
        {
            get => reference == UsblReference.VesselState;
            set
            {
                if (value)
                {
                    reference = UsblReference.VesselState;
                    RaisePropertyChanged(nameof(IsGridNorthReference));
                    RaisePropertyChanged(nameof(IsVesselReference));
                }
            }
        }

        public bool IsGridNorthReference
        {
            get => reference == UsblReference.NorthEast;
            set
            {
                if (value)
                {
                    reference = UsblReference.NorthEast;
                    RaisePropertyChanged(nameof(IsGridNorthReference));
                    RaisePropertyChanged(nameof(IsVesselReference));
                }
            }
        }

        /// <summary>
        /// Same radio-pair pattern over the simulation type; it also raises both visibility
        /// properties so the matching absolute or relative inputs show.
        /// </summary>
        public bool  IsUsblAbsolute
        {
            get => usblTargetSimulationType == UsblTargetSimulationTypes.Absolute;
            set
            {
                if (value)
                {
                    usblTargetSimulationType = UsblTargetSimulationTypes.Absolute;
                    RaisePropertyChanged(nameof(IsUsblAbsolute));
                    RaisePropertyChanged(nameof(IsUsblRelative));
                    RaisePropertyChanged(nameof(IsUsblAbsoluteVisible));
                    RaisePropertyChanged(nameof(IsUsblRelativeVisible));
                }
            }
        }

        public bool IsUsblRelative
        {
            get => usblTargetSimulationType == UsblTargetSimulationTypes.Relative;
            set
            {
                if (value)
                {
                    usblTargetSimulationType = UsblTargetSimulationTypes.Relative;
                    RaisePropertyChanged(nameof(IsUsblRelative));
                    RaisePropertyChanged(nameof(IsUsblAbsolute));
                    RaisePropertyChanged(nameof(IsUsblAbsoluteVisible));
                    RaisePropertyChanged(nameof(IsUsblRelativeVisible));
                }
            }
        }

        public Visibility IsUsblAbsoluteVisible
        {
            get => IsUsblAbsolute ? Visibility.Visible : Visibility.Collapsed;
        }

        public Visibility IsUsblRelativeVisible
        {
            get => IsUsblRelative ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// The inequality check runs on the raw value and the clamp runs afterwards. Setting 7 s
        /// stores 5 s, and setting -1 s stores 0 s.
        /// </summary>
        public TimeSpan Latency
        {
            get => latency;
            set
            {
                if (value != latency)
                {
                    latency = value.Clamp(MinimumLatency, MaximumLatency);
                    RaisePropertyChanged(nameof(Latency));
                }
            }
        }

        /// <summary>
        /// Replaced with a new instance on every Revert.
        /// </summary>
        public SimulatedGeographic2DEllipseViewModel PositionSimulation { get; set; }

        /// <summary>
        /// Each relative axis setter changes one component of the buffered usblRelativeXYZ in
        /// place.
        /// </summary>
        public Length RelativeUsblX
        {
            get => usblRelativeXYZ.X;
            set
            {
                if (value != usblRelativeXYZ.X)
                {
                    usblRelativeXYZ.X = value;
                    RaisePropertyChanged(nameof(RelativeUsblX));
                }
            }
        }

        public Length RelativeUsblY
        {
            get => usblRelativeXYZ.Y;
            set
            {
                if (value != usblRelativeXYZ.Y)
                {
                    usblRelativeXYZ.Y = value;
                    RaisePropertyChanged(nameof(RelativeUsblY));
                }
            }
        }

        public Length RelativeUsblZ
        {
            get => usblRelativeXYZ.Z;
            set
            {
                if (value != usblRelativeXYZ.Z)
                {
                    usblRelativeXYZ.Z = value;
                    RaisePropertyChanged(nameof(RelativeUsblZ));
                }
            }
        }

        public Length UsblRelativeStdDeviation
        {
            get => usblRelativeStdDeviation;
            set
            {
                if (value != usblRelativeStdDeviation)
                {
                    usblRelativeStdDeviation = value;
                    RaisePropertyChanged(nameof(UsblRelativeStdDeviation));
                }
            }
        }

        /// <summary>
        /// Writes only the fields that differ from the model. The nested position simulation saves
        /// itself when its own CanSave is true, and the relative XYZ is stored as a newly
        /// constructed Engineering3D.
        /// </summary>
        public override void Save()
        {
            if (usblTargetSimulationType != UsblTargetSimulation.UsblTargetSimulationType) { UsblTargetSimulation.UsblTargetSimulationType = usblTargetSimulationType; }
            if (Beacon != UsblTargetSimulation.Beacon) { UsblTargetSimulation.Beacon = Beacon; }
            if (reference != UsblTargetSimulation.Reference) { UsblTargetSimulation.Reference = reference; }
            if (Latency != UsblTargetSimulation.Latency) { UsblTargetSimulation.Latency = Latency; }
            if (PositionSimulation.CanSave) { PositionSimulation.Save(); }
            if (usblRelativeXYZ != UsblTargetSimulation.UsblRelativeXYZ) { UsblTargetSimulation.UsblRelativeXYZ = new Engineering3D(usblRelativeXYZ); }
            if (usblRelativeStdDeviation != UsblTargetSimulation.UsblRelativeStdDeviation) { UsblTargetSimulation.UsblRelativeStdDeviation = usblRelativeStdDeviation; }
        }

        /// <summary>
        /// True if any buffered value differs, or if the nested position simulation has unsaved
        /// edits.
        /// </summary>
        public override bool CanSave
        {
            get
            {
                if ( (Beacon != UsblTargetSimulation.Beacon) || (reference != UsblTargetSimulation.Reference) 
                    || (Latency != UsblTargetSimulation.Latency) || (usblTargetSimulationType != UsblTargetSimulation.UsblTargetSimulationType) )
                {
                    return true;
                }

                if (PositionSimulation.CanSave) { return true; }
                
                if (usblRelativeXYZ != UsblTargetSimulation.UsblRelativeXYZ
                    || usblRelativeStdDeviation != UsblTargetSimulation.UsblRelativeStdDeviation)
                {
                    return true;
                }
                
                return false;
            }
        }

        /// <summary>
        /// Beacon and Latency go through their setters, so they raise changes and Latency is
        /// clamped. A model latency of 7 s loads as 5 s, and CanSave then reports a difference. The
        /// other fields are assigned directly, and PositionSimulation is rebuilt from the model.
        /// </summary>
        public override void Revert()
        {
            usblTargetSimulationType = UsblTargetSimulation.UsblTargetSimulationType;
            Beacon = UsblTargetSimulation.Beacon;
            reference = UsblTargetSimulation.Reference;
            Latency = UsblTargetSimulation.Latency;
            PositionSimulation = new SimulatedGeographic2DEllipseViewModel(UsblTargetSimulation.PositionSimulation, parent);
            usblRelativeXYZ = new Engineering3D(UsblTargetSimulation.UsblRelativeXYZ);
            usblRelativeStdDeviation = UsblTargetSimulation.UsblRelativeStdDeviation;
        }
    }
}
