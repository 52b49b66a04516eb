/*
 * Gives a simulated USBL calibration setup an edit buffer that the view binds to. Revert copies
 * each model value into a view-model field and reverts the wrapped stations, CanSave compares the
 * buffered values with the model, and Save writes them back. Station edits go to
 * SimulatedUsblStationViewModel wrappers, which are built once from model.Stations in the
 * constructor. The active station is stored on the model as a station model and is matched back to
 * its wrapper on Revert.
 */
using Caliburn.Micro;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Units;
using ElleVo.Simulation.Models;
using System;
using System.Linq;

namespace ElleVo.Simulation.ViewModels
{
    internal class SimulatedUsblCalViewModel : BaseSimulationViewModel
    {
        private readonly SimulatedUsblCal model;
        public override ISimulationStrategy BaseSimStrategy => model;
        /// <summary>
        /// Buffered GPS offset edited through the XOffset, YOffset and ZOffset setters; it reaches
        /// model.GpsOffset only in Save.
        /// </summary>
        private Engineering3D offsets;

        /// <summary>
        /// Stations must be filled before Revert runs, because Revert walks Stations and picks
        /// ActiveStation out of it. A null model throws ArgumentNullException.
        /// </summary>
        public SimulatedUsblCalViewModel(SimulatedUsblCal model, SimulationsViewModel parent)
            : base(parent)
        {
            if (model == null) throw new ArgumentNullException();
            this.model = model;
            TypeName = model.TypeName;
            Stations = new BindableCollection<SimulatedUsblStationViewModel>();
            // Each station model gets one wrapper here, and Save and Revert only work through
            // these wrappers.
            Stations.AddRange(model.Stations.Select(s => new SimulatedUsblStationViewModel(s)));
            this.Revert();
        }


        /// <summary>
        /// Changes only the buffered offsets component and raises no property change, so a bound
        /// view sees offset values refreshed by the RaisePropertyChanged("") at the end of Revert.
        /// </summary>
        public Length XOffset
        {
            get => offsets.X;
            set { if (offsets.X != value) offsets.X = value; }
        }

        public Length YOffset
        {
            get => offsets.Y;

            set { if (offsets.Y != value) offsets.Y = value; }
        }

        public Length ZOffset
        {
            get => offsets.Z;
            set { if (offsets.Z != value) offsets.Z = value; }
        }

        private Geographic2D beaconLocation;
        public Geographic2D BeaconLocation
        {
            get => beaconLocation;
            set
            {
                beaconLocation = value;
                RaisePropertyChanged(nameof(BeaconLocation));
            }
        }

        private Length beaconElevation;
        public Length BeaconElevation
        {
            get => beaconElevation;
            set
            {
                beaconElevation = value;
                RaisePropertyChanged(nameof(BeaconElevation));
            }
        }

        private Length vesselCrpElevation;
        public Length VesselCrpElevation
        {
            get => vesselCrpElevation;
            set
            {
                vesselCrpElevation = value;
                RaisePropertyChanged(nameof(VesselCrpElevation));
            }
        }

        private Angle primaryHeading;
        public Angle PrimaryHeading
        {
            get => primaryHeading;
            set
            {
                primaryHeading = value;
                RaisePropertyChanged(nameof(PrimaryHeading));
            }
        }

        private Length rangeToCardinals;
        public Length RangeToCardinals
        {
            get => rangeToCardinals;
            set
            {
                rangeToCardinals = value;
                RaisePropertyChanged(nameof(RangeToCardinals));
            }
        }

        private Length usblStdDev;
        public Length UsblStdDev
        {
            get => usblStdDev;
            set
            {
                usblStdDev = value;
                RaisePropertyChanged(nameof(UsblStdDev));
            }
        }

        private string beaconCode;
        public string BeaconCode
        {
            get => beaconCode;
            set
            {
                beaconCode = value;
                RaisePropertyChanged(nameof(BeaconCode));
            }
        }


        public BindableCollection<SimulatedUsblStationViewModel> Stations { get; set; }

        /// <summary>
        /// Selected station wrapper, kept as a plain auto-property without change notification;
        /// Save stores its Model, or null when nothing is selected.
        /// </summary>
        public SimulatedUsblStationViewModel ActiveStation { get; set; }

        /// <summary>
        /// base.Save runs first, then every buffered value is written to the model. The offsets and
        /// beacon location are stored as newly constructed Engineering3D and Geographic2D built
        /// from the buffered values.
        /// </summary>
        public override void Save()
        {
            base.Save();
            model.BeaconCode = BeaconCode;

            model.UsblStdDev = UsblStdDev;
            model.RangeToCardinal = RangeToCardinals;
            
            
            model.PrimaryHeading = PrimaryHeading;
            model.Elevation = VesselCrpElevation;

            model.BeaconElevation = BeaconElevation;
            model.GpsOffset = new Engineering3D(offsets);
            model.BeaconLocation = new Geographic2D(beaconLocation);
            model.BeaconElevation = BeaconElevation;

            model.ActiveStation = ActiveStation?.Model;

            // Only stations whose HasChanges is true push their edits into their own station
            // models.
            foreach (var item in Stations)
                if (item.HasChanges()) { item.SaveChanges(); }
        }



        /// <summary>
        /// Reloads every buffered field from the model. The empty property name raised at the end
        /// is the INotifyPropertyChanged signal that all properties changed, which also covers the
        /// offset properties whose setters raise nothing.
        /// </summary>
        public override void Revert()
        {
            base.Revert();

            Name = model.Name;
            BeaconCode = model.BeaconCode;

            UsblStdDev = model.UsblStdDev;
            RangeToCardinals = model.RangeToCardinal;

            PrimaryHeading = model.PrimaryHeading;
            VesselCrpElevation = model.Elevation;

            BeaconElevation = model.BeaconElevation;
            offsets = new Engineering3D(model.GpsOffset);
            BeaconLocation = new Geographic2D(model.BeaconLocation);
            BeaconElevation = model.BeaconElevation;

            foreach (var item in Stations)
                if (item.HasChanges()) { item.RevertChanges(); }

            // The wrapper whose Model equals model.ActiveStation becomes active; if none matches,
            // ActiveStation becomes null.
            ActiveStation = Stations.FirstOrDefault(s => s.Model == model.ActiveStation);

            RaisePropertyChanged("");

        }

        /// <summary>
        /// Returns true at the first difference, checking fields, then station wrappers, then the
        /// active-station selection. For example, when only one station's Range was edited, every
        /// field check falls through and the station loop returns true.
        /// </summary>
        public override bool CanSave
        {
            get
            {
                if (model.BeaconCode != BeaconCode) { return true; }

                if (model.UsblStdDev != UsblStdDev) { return true; }
                if (model.RangeToCardinal != RangeToCardinals) { return true; }                

                if (model.PrimaryHeading != PrimaryHeading) { return true; }
                if (model.Elevation != VesselCrpElevation) { return true; }

                if (model.BeaconElevation != BeaconElevation) { return true; }

                if (model.GpsOffset != new Engineering3D(offsets)) { return true; }
                if (model.BeaconLocation != new Geographic2D(beaconLocation)) { return true; }
                if (model.BeaconElevation != BeaconElevation) { return true; }

                foreach (var item in Stations)
                    if (item.HasChanges()) return true;

                if (ActiveStation?.Model != model.ActiveStation) return true;

                return false;
            }
        }
    }
}
