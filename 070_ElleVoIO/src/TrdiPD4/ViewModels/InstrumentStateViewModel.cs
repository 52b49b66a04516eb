/*
 * Edits a private copy of an InstrumentState and writes it back to the caller's instance only on
 * SaveChanges. The constructor copies the model into local. Each property reads and writes local,
 * converting between the model's scaled integers and unit types, and raises change notification.
 * HasChanges compares the copy with the model, SaveChanges copies local into the model, and
 * RevertChanges copies the model into local and then refreshes all bindings.
 */
using Caliburn.Micro;
using ElleVo.Common.Units;
using ElleVo.Framework;
using ElleVo.IO.TrdiPD4.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using Angle = ElleVo.Common.Units.Angle;

namespace ElleVo.IO.TrdiPD4.ViewModels
{
    class InstrumentStateViewModel : SaveableScreen
    {
        /// <summary>
        /// local is what bindings change; modelstate is the caller's object and is written only in
        /// SaveChanges.
        /// </summary>
        private InstrumentState local;
        private readonly InstrumentState modelstate;

        private bool advanced;

        public InstrumentStateViewModel(InstrumentState state) : base(DialogButtons.OkCancel)
        {
            modelstate = state;
            local = new InstrumentState(state);
        }

        public bool Advanced
        {
            get { return advanced; }
            set
            {
                advanced = value;
                NotifyOfPropertyChange(() => Advanced);
            }
        }

        /// <summary>
        /// Every Mode value, for a selection list bound alongside Band.
        /// </summary>
        public IEnumerable<Mode> Bands => Enum.GetValues(typeof(Mode)).Cast<Mode>();
        public Mode Band
        {
            get { return local.Band; }
            set
            {
                local.Band = value;
                NotifyOfPropertyChange(() => Band);
            }
        }
        public int PingsPerEnsemble
        {
            get { return local.PingsPerEnsemble; }
            set
            {
                local.PingsPerEnsemble = value;
                NotifyOfPropertyChange(() => PingsPerEnsemble);
            }
        }
        public int NumberOfDepthCells
        {
            get { return local.NumberOfDepthCells; }
            set
            {
                local.NumberOfDepthCells = value;
                NotifyOfPropertyChange(() => NumberOfDepthCells);
            }
        }
        /// <summary>
        /// The model holds centimetres as an int; setting 1.257 m stores 126 and reads back 1.26 m,
        /// because the value is rounded.
        /// </summary>
        public Length DepthCellSize
        {
            get { return Length.FromMetres(local.DepthCellSize / 100.0); }
            set
            {
                local.DepthCellSize = (int)Math.Round(value.Centimetres);
                NotifyOfPropertyChange(() => DepthCellSize);
            }
        }
        public Length BlankAfterTransmit
        {
            // Stored in centimetres and rounded, the same way as DepthCellSize.
            get { return Length.FromMetres(local.BlankAfterTransmit / 100.0); }
            set
            {
                local.BlankAfterTransmit = (int)Math.Round(value.Centimetres);
                NotifyOfPropertyChange(() => BlankAfterTransmit);
            }
        }
        public Speed AmbiguityVelocity
        {
            get { return Speed.FromMetersPerSecond(local.AmbiguityVelocity / 100.0); }
            set
            {
                // Stored as hundredths of a metre per second: 1.234 m/s becomes 123.4, rounds to
                // 123 and reads back as 1.23 m/s.
                local.AmbiguityVelocity = (int)Math.Round(value.MetresPerSecond * 100);
                NotifyOfPropertyChange(() => AmbiguityVelocity);
            }
        }
        public int BottomTrackPingsToAverage
        {
            get { return local.BottomTrackPingsToAverage; }
            set
            {
                local.BottomTrackPingsToAverage = value;
                NotifyOfPropertyChange(() => BottomTrackPingsToAverage);
            }
        }
        public Length BottomTrackMaxDepth
        {
            get { return Length.FromMetres(local.BottomTrackMaxTrackingDepth / 10.0); }
            set
            {
                // Stored in decimetres, and the cast truncates instead of rounding: 12.38 m
                // becomes 123.8, then 123, and reads back as 12.3 m.
                local.BottomTrackMaxTrackingDepth = (int)(value.Metres * 10);
                NotifyOfPropertyChange(() => BottomTrackMaxDepth);
            }
        }
        public string Outputs
        {
            get { return local.Outputs; }
            set
            {
                local.Outputs = value;
                NotifyOfPropertyChange(() => Outputs);
            }
        }
        public TimeSpan TimeBetweenEnsembles
        {
            get { return local.TimeBetweenEnsembles; }
            set
            {
                local.TimeBetweenEnsembles = value;
                NotifyOfPropertyChange(() => TimeBetweenEnsembles);
            }
        }
        public TimeSpan TimeBetweenPings
        {
            get { return local.TimeBetweenPings; }
            set
            {
                local.TimeBetweenPings = value;
                NotifyOfPropertyChange(() => TimeBetweenPings);
            }
        }
        /// <summary>
        /// These two are plain auto-properties not backed by local, so HasChanges, SaveChanges and
        /// RevertChanges do not involve them.
        /// </summary>
        public string CalculationSettings { get; set; }
        public int OutputBeamData { get; set; }

        public Angle TransucerMisalignment
        {
            get { return Angle.FromDegrees(local.TransuderMisalignment / 100.0); }
            set
            {
                // Hundredths of a degree, rounded: 1.234° is stored as 123 and reads back as
                // 1.23°.
                local.TransuderMisalignment = (int)Math.Round(value.DecimalDegrees * 100);
                NotifyOfPropertyChange(() => TransucerMisalignment);
            }
        }

        public Length TransducerDepth
        {
            get { return Length.FromMetres(local.TransducerDepth / 10.0); }
            set
            {
                // Decimetres, truncated like BottomTrackMaxDepth: 3.47 m is stored as 34 and reads
                // back as 3.4 m.
                local.TransducerDepth = (int)(value.Metres * 10);
                NotifyOfPropertyChange(() => TransducerDepth);
            }
        }

        public int Salinity
        {
            get { return local.Salinity; }
            set
            {
                local.Salinity = value;
                NotifyOfPropertyChange(() => Salinity);
            }
        }

        public override bool HasChanges()
        {
            // Equality follows InstrumentState.Equals, so this reports unsaved edits only as far
            // as that comparison covers fields.
            return !local.Equals(modelstate);
        }

        public override void SaveChanges()
        {
            modelstate.UpdateFrom(local);
        }

        public override void RevertChanges()
        {
            local.UpdateFrom(modelstate);
            // UpdateFrom changes local without going through the setters, so Refresh raises
            // notification for every property to update the view.
            Refresh();
        }
    }
}
