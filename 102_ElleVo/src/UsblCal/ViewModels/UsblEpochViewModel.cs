/*
 * Wraps one USBL epoch for display and editing. Most values are read-only pass-throughs to the
 * epoch, while station, use flag, source sigmas and range accuracy are buffered in fields until
 * saved. The constructor loads the buffer through RevertChanges. HasChanges compares the buffer
 * with the epoch, SaveChanges writes differing values back, and RevertChanges reloads them.
 * Geographic positions are also offered as projected coordinates, with an invalid placeholder when
 * the source is missing.
 */
using ElleVo.Common.Coordinates;
using ElleVo.Common.ViewModel;
using ElleVo.Common.Units;
using ElleVo.Geodetics.Extensions;
using ElleVo.UsblCal.Models;
using System;
using System.Windows.Media;

namespace ElleVo.UsblCal.ViewModels
{
    public class UsblEpochViewModel : BindableObject, ElleVo.Common.Interfaces.IUseable
    {
        /// <summary>
        /// Buffered copies of the editable epoch values. They are the ones bound to the UI and are
        /// only pushed to usblEpoch by SaveChanges.
        /// </summary>
        private StationDataConfig station;
        private UsblEpoch usblEpoch;
        private Length rangeAccuracy;
        private bool isUsed;
        private Length sigmaSourceX;
        private Length sigmaSourceY;
        private Length sigmaSourceZ;
        /// <summary>
        /// usblEpoch and its Station must be non-null, because the brush colour is read
        /// immediately. The brush is fixed here and does not follow later station edits.
        /// </summary>
        public UsblEpochViewModel(UsblEpoch usblEpoch)
        {
            this.usblEpoch = usblEpoch;

            Brush = new SolidColorBrush(usblEpoch.Station.Color);
            // Fills the buffered fields from the epoch so the view starts with no pending changes.
            RevertChanges();
        }
        public string BeaconCode
        {
            get { return usblEpoch.BeaconCode; }
        }
        public StationDataConfig Station
        {
            get { return station; }
            set
            {
                station = value;
                NotifyOfPropertyChange(() => Station);
            }
        }

        /// <summary>
        /// Replacing the epoch does not reload the buffered fields. They keep the previous epoch's
        /// values until RevertChanges is called.
        /// </summary>
        public UsblEpoch UsblEpoch
        {
            get { return usblEpoch; }
            set { usblEpoch = value; }
        }

        public DateTime TimeStamp
        {
            get { return usblEpoch.TimeStamp; }
        }
        public Geographic2D SourceGeographic2D
        {
            get { return usblEpoch.SourceGeographic2D; }
        }

        /// <summary>
        /// Converted on every read. A null geographic position yields Projected2D.Invalid rather
        /// than null.
        /// </summary>
        public Projected2D SourceProjected2D
        {
            get
            {
                if (SourceGeographic2D != null)
                {
                    return SourceGeographic2D.ToProjected2D();
                }
                else
                {
                    return Projected2D.Invalid;
                }
            }
        }
        public Length PositionElevation
        {
            get { return usblEpoch.PositionElevation; }
        }

        public Length SourceElevation
        {
            get { return usblEpoch.SourceElevation; }
        }

        public Geographic2D CrpGeographic2D
        {
            get { return usblEpoch.CrpGeographic2D; }
        }

        public Length CrpElevation
        {
            get { return usblEpoch.CrpElevation; }
        }

        public Geographic2D HydrophoneGeographic2D
        {
            get { return usblEpoch.HydrophoneGeographic2D; }
        }
        public Length HydrophoneElevation
        {
            get { return usblEpoch.HydrophoneElevation; }
        }

        public Angle VesselHeading
        {
            get { return usblEpoch.VesselHeading; }
        }

        /// <summary>
        /// Exposes the epoch's HeadingCMinusO under a different name.
        /// </summary>
        public Angle CMinus0
        {
            get { return usblEpoch.HeadingCMinusO; }
        }
        /// <summary>
        /// Shows raw heading plus the C-minus-O correction next to the epoch's corrected heading,
        /// for example "Heading: Raw 10 + CmO 2 = 12".
        /// </summary>
        public string HeadingToolTip
        {
            get { return $"Heading: Raw {VesselHeading} + CmO {CMinus0} = {usblEpoch.CorrectedHeading}"; }
        }
        public Angle VesselPitch
        {
            get { return usblEpoch.VesselPitch; }
        }

        public Angle VesselRoll
        {
            get { return usblEpoch.VesselRoll; }
        }



        public Geographic2D BeaconGeo2D
        {
            get { return usblEpoch.BeaconGeo2D; }
        }

        /// <summary>
        /// Same rule as SourceProjected2D: projected on each read, or Projected2D.Invalid when the
        /// beacon position is null.
        /// </summary>
        public Projected2D BeaconProjected2D
        {
            get
            {
                if (BeaconGeo2D != null)
                {
                    return BeaconGeo2D.ToProjected2D();
                }
                else
                {
                    return Projected2D.Invalid;
                }
            }
        }

        public Length BeaconElevation
        {
            get { return usblEpoch.BeaconElevation; }
        }

        public Engineering3D RawUsblObservation
        {
            get { return usblEpoch.RawUsblObservation; }
        }

        public Engineering3D UsblObservationRelativeToHydrophone
        {
            get { return usblEpoch.UsblObservationRelativeToHydrophone; }
        }

        public Engineering3D CalculatedUsblRelativeToHydrophone
        {
            get { return usblEpoch.CalculatedUsblRelativeToHydrophone; }
        }

        public Engineering3D UsblResidual
        {
            get { return usblEpoch.UsblResidual; }
        }

        public double StandardizedResidualX
        {
            get { return usblEpoch.StandardizedResidualX; }
        }

        public double StandardizedResidualY
        {
            get { return usblEpoch.StandardizedResidualY; }
        }

        public double StandardizedResidualZ
        {
            get { return usblEpoch.StandardizedResidualZ; }
        }

        public Length SlantRange
        {
            get { return usblEpoch.SlantRange; }
        }

        public Length CalculatedSlantRange
        {
            get { return usblEpoch.CalculatedSlantRange; }
        }

        public Length BoxinCalculatedSlantRange
        {
            get { return usblEpoch.BoxinCalculatedSlantRange; }
        }


        /// <summary>
        /// Buffered, not read from the epoch. It reaches usblEpoch.RangeAccuracy only through
        /// SaveChanges.
        /// </summary>
        public Length RangeAccuracy
        {
            get
            {
                return rangeAccuracy;
            }
            set
            {
                rangeAccuracy = value;
                NotifyOfPropertyChange(() => RangeAccuracy);
            }
        }

        public Length RangeResidual
        {
            get
            {
                return usblEpoch.RangeResidual;
            }
        }

        public double RangeStandardizedResidual
        {
            get
            {
                return usblEpoch.RangeStandardizedResidual;
            }
        }

        /// <summary>
        /// The range standardized residual formatted to three decimals, so 1.23456 becomes "1.235".
        /// </summary>
        public string W
        {
            get
            {
                return usblEpoch.RangeStandardizedResidual.ToString("0.000");
            }
        }

        /// <summary>
        /// Returns the same hydrophone-relative observation as UsblObservationRelativeToHydrophone.
        /// </summary>
        public Engineering3D Observation
        {
            get { return usblEpoch.UsblObservationRelativeToHydrophone; }
        }

        public bool IsUsed
        {
            get
            {
                return isUsed;
            }
            set
            {
                isUsed = value;
                NotifyOfPropertyChange(() => IsUsed);
            }
        }

        public Length SigmaSourceX
        {
            get
            {
                return sigmaSourceX;
            }
            set
            {
                sigmaSourceX = value;
                NotifyOfPropertyChange(() => SigmaSourceX);
            }
        }

        public Length SigmaSourceY
        {
            get
            {
                return sigmaSourceY;
            }
            set
            {
                sigmaSourceY = value;
                NotifyOfPropertyChange(() => SigmaSourceY);
            }
        }

        public Length SigmaSourceZ
        {
            get
            {
                return sigmaSourceZ;
            }
            set
            {
                sigmaSourceZ = value;
                NotifyOfPropertyChange(() => SigmaSourceZ);
            }
        }
        public SolidColorBrush Brush { get; }

        /// <summary>
        /// Falls back to a fixed message when the epoch has no primary reference system
        /// observation.
        /// </summary>
        public string PrimaryReferenceSystemName
        {
            get
            {
                if (usblEpoch.PrimaryReferenceSystemObservation != null)
                    return usblEpoch.PrimaryReferenceSystemObservation.ReferenceSystemConfig.Name;

                return "No Reference System Found";
            }
        }




        /// <summary>
        /// Returns true on the first buffered value that differs from the epoch. For sigmas and
        /// range accuracy, a pair where both sides are invalid never counts as a change, whatever
        /// else they hold.
        /// </summary>
        public bool HasChanges()
        {
            if (isUsed != usblEpoch.IsUsed)
                return true;

            if (station != usblEpoch.Station)
                return true;

            if (usblEpoch.SigmaSourceX.IsValid || SigmaSourceX.IsValid)
                if (SigmaSourceX != usblEpoch.SigmaSourceX)
                    return true;

            if (usblEpoch.SigmaSourceZ.IsValid || SigmaSourceZ.IsValid)
                if (SigmaSourceZ != usblEpoch.SigmaSourceZ)
                    return true;

            if (usblEpoch.SigmaSourceY.IsValid || SigmaSourceY.IsValid)
                if (SigmaSourceY != usblEpoch.SigmaSourceY)
                    return true;

            if (usblEpoch.RangeAccuracy.IsValid || RangeAccuracy.IsValid)
                if (RangeAccuracy != usblEpoch.RangeAccuracy)
                    return true;

            return false;
        }

        /// <summary>
        /// Copies each buffered value into the epoch only where it differs, so unchanged epoch
        /// properties are not reassigned.
        /// </summary>
        public void SaveChanges()
        {
            if (isUsed != usblEpoch.IsUsed)
                usblEpoch.IsUsed = IsUsed;

            if (station != usblEpoch.Station)
                usblEpoch.Station = station;

            if (SigmaSourceX != usblEpoch.SigmaSourceX)
                usblEpoch.SigmaSourceX = SigmaSourceX;

            if (SigmaSourceY != usblEpoch.SigmaSourceY)
                usblEpoch.SigmaSourceY = SigmaSourceY;

            if (SigmaSourceZ != usblEpoch.SigmaSourceZ)
                usblEpoch.SigmaSourceZ = sigmaSourceZ;

            if (RangeAccuracy != usblEpoch.RangeAccuracy)
                usblEpoch.RangeAccuracy = RangeAccuracy;

        }

        /// <summary>
        /// Reloads the buffered values from the epoch through the notifying setters. Station is
        /// assigned through its field, so it raises no notification of its own here; the closing
        /// Refresh call is what follows the reload.
        /// </summary>
        public void RevertChanges()
        {
            if (isUsed != usblEpoch.IsUsed)
                IsUsed = usblEpoch.IsUsed;

            if (station != usblEpoch.Station)
                station = usblEpoch.Station;

            if (SigmaSourceX != usblEpoch.SigmaSourceX)
                SigmaSourceX = usblEpoch.SigmaSourceX;

            if (SigmaSourceY != usblEpoch.SigmaSourceY)
                SigmaSourceY = usblEpoch.SigmaSourceY;

            if (SigmaSourceZ != usblEpoch.SigmaSourceZ)
                SigmaSourceZ = usblEpoch.SigmaSourceZ;

            if (RangeAccuracy != usblEpoch.RangeAccuracy)
                RangeAccuracy = usblEpoch.RangeAccuracy;

            Refresh();

        }


    }
}
