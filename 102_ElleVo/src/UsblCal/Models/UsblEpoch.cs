using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Media.Media3D;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Helpers;
using ElleVo.Common.Interfaces;
using ElleVo.Common.Rotations;
using ElleVo.Common.Time;
using ElleVo.Common.Units;
using ElleVo.DataArchive.DataModels;
using ElleVo.Geodetics;
using ElleVo.Geodetics.Extensions;
using ElleVo.NavViewCore.Observations;
using Rotation3D = ElleVo.Common.Rotations.Rotation3D;

namespace ElleVo.UsblCal.Models
{
    /// <summary>
    ///     Represents a single observation incorporating USBL information
    /// </summary>
    public class UsblEpoch : IEquatable<UsblEpoch>, IUniqueLocation, IUniqueName
    {
        /// <summary>
        /// Id is derived from this GUID and DbId, so the same observation id always gives the same
        /// Id. Changing this value changes every epoch's Id.
        /// </summary>
        private static readonly Guid baseGuid = new Guid("B6FB7842-9EF1-42E6-B79D-1148C00F4568");

        /// <summary>
        /// Position and residual properties start as Invalid rather than null, so they can be read
        /// before the first Update.
        /// </summary>
        private UsblEpoch(int id, ICalDataReceiver parent, BeaconReference obsBeacon)
        {
            DbId = id;
            IsUsed = true;

            BeaconGeo2D = Geographic2D.Invalid;

            ReferenceSystemObservations = new List<ReferenceSystemObservation>();
            SourceElevation = Length.Invalid;
            CrpGeographic2D = Geographic2D.Invalid;
            HydrophoneGeographic2D = Geographic2D.Invalid;
            // Residuals
            UsblResidual = Engineering3D.Invalid;
            UsblObservationRelativeToHydrophone = Engineering3D.Invalid;

            ObservedBeacon = obsBeacon;
            Parent = parent;
        }

        public UsblEpoch(ICalDataReceiver parent, BeaconReference obsBeacon, UsblObservationEx observation,
            Geographic2DObservation geo, ElevationObservation elev, HeadingObservation heading,
            PitchRollObservation pr, StationDataConfig station, IReprojector reprojector)
            : this(observation.UsblObsId, parent, obsBeacon)
        {
            Station = station;
            TimeStamp = observation.UtcTime;
            SourceElevation = elev.Elevation;
            VesselHeading = heading.Heading;
            SigmaHeading = heading.SigmaHeading;
            VesselPitch = pr.Pitch;
            VesselRoll = pr.Roll;
            SigmaPitch = pr.SigmaPitch;
            SigmaRoll = pr.SigmaRoll;
            SigmaObservedX = observation.SigmaX;
            SigmaObservedY = observation.SigmaY;
            SigmaObservedZ = observation.SigmaZ;
            // Range accuracy is sigma X clamped to between 2 and 100 m. For example, 0.5 m becomes
            // 2 m, 10 m stays 10 m, and 150 m becomes 100 m.
            RangeAccuracy = MathHelpers.Clamp(SigmaObservedX, Length.FromMetres(2), Length.FromMetres(100));
            BeaconCode = observation.Code;
            RawUsblObservation = new Engineering3D(observation.XValue, observation.YValue, observation.ZValue);
            UsblReference = observation.UsblReference;
            var siteRef = new ReferenceSystemObservation(parent.FirstReference);
            // The fix is reprojected when it is in the reprojector's source CRS and used as-is
            // when it is already in the working geographic CRS. Any other CRS code throws, so the
            // epoch is not created.
            if (geo.CrsCode == reprojector.SourceCrsId)
            {
                var reprojected = reprojector.Reproject(geo.Geographic2D);
                siteRef.Geographic2D = (Geographic2D) reprojected;
            }
            else if (geo.CrsCode == Geodesy.Instance.Working.Geog2DCrsCode)
            {
                siteRef.Geographic2D = geo.Geographic2D;
            }
            else
            {
                throw new NotImplementedException("Database has observation of different CRS code");
            }

            siteRef.SigmaX = geo.SigmaLongitude;
            siteRef.SigmaY = geo.SigmaLatitude;
            ReferenceSystemObservations.Add(siteRef);
            PrimaryReferenceSystemObservation = siteRef;
            // This overwrites the IsUsed = true default set by the private constructor.
            IsUsed = observation.IsUsed;
        }

        /// <summary>
        /// Copies only the editable fields. Computed positions, ranges and residuals are left
        /// unchanged.
        /// </summary>
        public void UpdateFrom(UsblEpoch other)
        {
            BeaconCode = other.BeaconCode;
            RangeAccuracy = other.RangeAccuracy;
            IsUsed = other.IsUsed;
            SigmaObservedX = other.SigmaObservedX;
            SigmaObservedY = other.SigmaObservedY;
            SigmaObservedZ = other.SigmaObservedZ;
        }

        public void UpdateFrom(UsblObsEx obsEx)
        {
            SigmaObservedX = Length.FromMetres(obsEx.SigmaX);
            SigmaObservedY = Length.FromMetres(obsEx.SigmaY);
            SigmaObservedZ = Length.FromMetres(obsEx.SigmaZ);
            // Rejected is nullable. Null or false means the epoch is used, and true means it is
            // not.
            IsUsed = !obsEx.Rejected ?? true;
            // Unlike the UsblEpoch overload, the range accuracy is recomputed from the new sigma X
            // so the clamp stays in step with it.
            RangeAccuracy = MathHelpers.Clamp(SigmaObservedX, Length.FromMetres(2), Length.FromMetres(100));
        }

        #region PropertiesAndMembers

        /// <summary>
        ///     Calibration epoch's station information
        /// </summary>
        public StationDataConfig Station { get; set; }

        /// <summary>
        ///     Calibration data receiver associated with this epoch
        /// </summary>
        public ICalDataReceiver Parent { get; set; }

        /// <summary>
        ///     Beacon associated with this observation (i.e. from the NavViewCore)
        /// </summary>
        public BeaconReference ObservedBeacon { get; set; }

        /// <summary>
        ///     Represents the Id of the epoch as Defined by the USBL Observation ID
        /// </summary>
        public int DbId { get; }

        /// <summary>
        ///     Represents the GUID of the epoch as Defined by the USBL Observation ID and the base GUID
        /// </summary>
        public Guid Id => GuidUtility.Create(baseGuid, DbId.ToString());

        /// <summary>
        ///     Represents the name of the epoch as Defined by timestamp
        /// </summary>
        public string Name => TimeStamp.ToUserString();

        public string Description { get; }

        /// <summary>
        ///     Represents the time of observation.
        /// </summary>
        public DateTime TimeStamp { get; }

        /// <summary>
        ///     Represents the raw USBL observation
        /// </summary>
        public Engineering3D RawUsblObservation { get; }

        /// <summary>
        ///     Represents the USBL reference system associated with this observation.
        /// </summary>
        public UsblReference UsblReference { get; }

        /// <summary>
        ///     Represents the beacon code associated with this observation
        /// </summary>
        public string BeaconCode { get; private set; }

        /// <summary>
        ///     Represents the observation relative to the hydrophone.
        /// </summary>
        public Engineering3D UsblObservationRelativeToHydrophone { get; private set; }

        /// <summary>
        ///     Represents the hydrophone observation that would be expected given the beacon position and hydrophone position
        /// </summary>
        public Engineering3D CalculatedUsblRelativeToHydrophone { get; private set; }

        /// <summary>
        ///     Represents the difference between the hydrophone observation and the beacon derived observation
        /// </summary>
        public Engineering3D UsblResidual { get; private set; }

        /// <summary>
        ///     Represents the USBL residual before any adjustments are made to the calibration parameters
        /// </summary>
        public Engineering3D BeforeUsblResidual { get; private set; }

        /// <summary>
        ///     Reported sigma of the USBL observation's X component
        /// </summary>
        public Length SigmaObservedX { get; private set; }

        /// <summary>
        ///     Reported sigma of the USBL observation's Y component
        /// </summary>
        public Length SigmaObservedY { get; private set; }

        /// <summary>
        ///     Reported sigma of the USBL observation's Z component
        /// </summary>
        public Length SigmaObservedZ { get; private set; }

        /// <summary>
        ///     Represents the residual divided by sigma X
        /// </summary>
        public double StandardizedResidualX { get; private set; }

        /// <summary>
        ///     Represents the residual divided by sigma Y
        /// </summary>
        public double StandardizedResidualY { get; private set; }

        /// <summary>
        ///     Represents the residual divided by sigma Z
        /// </summary>
        public double StandardizedResidualZ { get; private set; }

        /// <summary>
        ///     Represents the calculated elevation of the vessel positioning source
        /// </summary>
        public Length PositionElevation { get; private set; }

        /// <summary>
        ///     Duplicated Reference System observations with only designated reference systems
        /// </summary>
        public List<ReferenceSystemObservation> ReferenceSystemObservations { get; }

        /// <summary>
        ///     represents the primary vessel reference observation to be used in calculations
        /// </summary>
        public ReferenceSystemObservation PrimaryReferenceSystemObservation { get; }

        /// <summary>
        ///     Represents the 2D geographic position of the positioning source
        /// </summary>
        public Geographic2D SourceGeographic2D => PrimaryReferenceSystemObservation == null
            ? Geographic2D.Invalid
            : PrimaryReferenceSystemObservation.Geographic2D;

        /// <summary>
        /// When there is no primary observation, the getter returns Invalid and the setter does
        /// nothing.
        /// </summary>
        public Length SigmaSourceX
        {
            get => PrimaryReferenceSystemObservation == null ? Length.Invalid : PrimaryReferenceSystemObservation.SigmaX;
            set
            {
                if (PrimaryReferenceSystemObservation != null) PrimaryReferenceSystemObservation.SigmaX = value;
            }
        }

        public Length SigmaSourceY
        {
            get => PrimaryReferenceSystemObservation == null ? Length.Invalid : PrimaryReferenceSystemObservation.SigmaY;
            set
            {
                if (PrimaryReferenceSystemObservation != null) PrimaryReferenceSystemObservation.SigmaY = value;
            }
        }

        public Length SigmaSourceZ
        {
            get => PrimaryReferenceSystemObservation == null ? Length.Invalid : PrimaryReferenceSystemObservation.SigmaZ;
            set
            {
                if (PrimaryReferenceSystemObservation != null) PrimaryReferenceSystemObservation.SigmaZ = value;
            }
        }

        /// <summary>
        ///     Represents the station id associated with this epoch.
        /// </summary>
        public Guid StationId { get; }

        /// <summary>
        ///     Reported elevation of the epoch as reported from the elevation source.
        /// </summary>
        public Length SourceElevation { get; }

        /// <summary>
        ///     Represents the 2D geographic position of the center of rotation of the ship
        /// </summary>
        public Geographic2D CrpGeographic2D { get; private set; }

        /// <summary>
        ///     Represents the elevation of the center of rotation of the ship in meters
        /// </summary>
        public Length CrpElevation { get; private set; }

        /// <summary>
        ///     Represents the 2D geographic position of the hydrophone on the ship calculated using the PRH values
        /// </summary>
        public Geographic2D HydrophoneGeographic2D { get; private set; }

        /// <summary>
        ///     Represents the elevation of the hydrophone in meters
        /// </summary>
        public Length HydrophoneElevation { get; private set; }

        /// <summary>
        ///     Represents the heading of the vessel
        /// </summary>
        public Angle VesselHeading { get; }

        /// <summary>
        /// The parent's C-O is added to the raw value. For example, 45.0° + 0.3° = 45.3°.
        /// </summary>
        public Angle CorrectedHeading => VesselHeading + Parent.HeadingCMinusO;

        public Angle HeadingCMinusO => Parent.HeadingCMinusO;

        public Angle SigmaHeading { get; }

        public Angle VesselPitch { get; }

        public Angle CorrectedPitch => VesselPitch + Parent.PitchCMinusO;

        public Angle SigmaPitch { get; }

        public Angle VesselRoll { get; }

        public Angle CorrectedRoll => VesselRoll + Parent.RollCMinusO;

        public Angle SigmaRoll { get; }

        public bool IsUsed { get; set; }

        /// <summary>
        ///     Represents the geographic 2D position of the selected beacon observation
        /// </summary>
        public Geographic2D BeaconGeo2D { get; private set; }

        /// <summary>
        ///     Represents the geographic 2D position of the selected beacon observation before any calibrations are applied
        /// </summary>
        public Geographic2D BeforeBeaconGeo2D { get; private set; }

        /// <summary>
        ///     beacon elevation in meters
        /// </summary>
        public Length BeaconElevation { get; private set; }

        /// <summary>
        ///     Beacon elevation before any calibrations are applied
        /// </summary>
        public Length BeforeBeaconElevation { get; private set; }

        /// <summary>
        ///     Represents the geodetic slant range based on the the USBL and the positioning source.
        /// </summary>
        public Length SlantRange { get; private set; }

        /// <summary>
        ///     Represents the geodetic slant range based on the the USBL and the positioning source
        ///     before any calibrations are applied
        /// </summary>
        public Length BeforeCalculatedSlantRange { get; private set; }

        /// <summary>
        ///     Represents the difference of the slant range and the before calculated slant range
        /// </summary>
        public Length BeforeSlantRangeResidual { get; private set; }

        /// <summary>
        ///     Represents the slant range calculated from the hydrophone position and the computed beacon position
        /// </summary>
        public Length CalculatedSlantRange { get; private set; }

        public Length BoxinCalculatedSlantRange { get; set; }

        public Length RangeAccuracy { get; set; }

        public Length RangeResidual { get; private set; }

        public double RangeStandardizedResidual { get; set; }

        public bool FlaggedForRejection { get; set; }

        /// <summary>
        /// The location reported through IUniqueLocation is the hydrophone, not the vessel
        /// positioning source.
        /// </summary>
        public Geographic2D Geographic2D => HydrophoneGeographic2D;

        public Projected2D Projected2D => Geographic2D.ToProjected2D();

        public Length Elevation => HydrophoneElevation;

        #endregion

        #region Methods

        /// <summary>
        /// Clearing the adjusted flags makes the next Update use the lever-arm-derived elevation
        /// again. The public constructor always sets the primary observation, so it is not null
        /// here for those epochs.
        /// </summary>
        public void Reset()
        {
            PrimaryReferenceSystemObservation.IsElevationAdjusted = false;
            PrimaryReferenceSystemObservation.IsPositionAdjusted = false;
        }

        /// <summary>
        ///     Assigns the current values to the before values
        /// </summary>
        public void AssignBeforeValues()
        {
            // Call this after an Update and before the calibration values change, so the before
            // values hold the uncorrected beacon position and residual. The before slant range is
            // computed separately in Update.
            BeforeBeaconGeo2D = new Geographic2D(BeaconGeo2D);
            BeforeBeaconElevation = new Length(BeaconElevation);
            BeforeUsblResidual = new Engineering3D(UsblResidual);
        }

        /// <summary>
        ///     Updates all the properties on the USBL Epoch
        /// </summary>
        public async Task<bool> Update(CancellationToken cancellation, IProgress<string> progress)
        {
            try
            {
                // Cancellation is checked only once. After the work starts it runs to completion.
                if (cancellation.IsCancellationRequested) return false;

                progress.Report($"Updating properties on Usbl Epoch {Name}");
                // The geometry runs on a worker thread, so the properties are assigned off the
                // calling thread.
                await Task.Run(() =>
                {
                    // position calculations
                    CrpElevation = GetCrpElevation(Parent.ElevationSourceLeverArm,
                        PrimaryReferenceSystemObservation.Geographic2D, SourceElevation, CorrectedHeading,
                        VesselPitch, VesselRoll);
                    PositionElevation = GetPositionSourceElevation(
                        PrimaryReferenceSystemObservation.ReferenceSystemConfig.Offsets,
                        PrimaryReferenceSystemObservation.Geographic2D, CrpElevation, CorrectedHeading, VesselPitch,
                        VesselRoll);

                    // An adjusted elevation on the primary observation overrides the one derived
                    // through the lever arms. Reset clears this flag.
                    if (PrimaryReferenceSystemObservation.IsElevationAdjusted)
                        PositionElevation = PrimaryReferenceSystemObservation.GetElevation();

                    var crpGeographic3d = GetCrpGeographic3D(
                        PrimaryReferenceSystemObservation.ReferenceSystemConfig.Offsets,
                        PrimaryReferenceSystemObservation.GetPosition(), PositionElevation, CorrectedHeading,
                        VesselPitch, VesselRoll);
                    CrpGeographic2D = crpGeographic3d.ToGeographic2D();
                    var hydrophoneGeographic3D =
                        GetHydrophoneGeographic3D(Parent.UsblLeverArm, crpGeographic3d, CorrectedHeading, VesselPitch,
                            VesselRoll);
                    HydrophoneGeographic2D = hydrophoneGeographic3D.ToGeographic2D();
                    HydrophoneElevation = hydrophoneGeographic3D.Elevation;
                    // slant range, residual calculations
                    UsblObservationRelativeToHydrophone = ApplyUsblCalValues(
                        GetHeadReferencedObservation(RawUsblObservation, Parent.UsblSystemOffsets), Parent.DeltaH,
                        Parent.DeltaP, Parent.DeltaR, Parent.Scale);

                    // When ApplyPitchRoll is off, null pitch and roll are passed and become
                    // Angle.Empty in GetBeaconEstimate.
                    var beaconLocation = GetBeaconEstimate(hydrophoneGeographic3D,
                        UsblObservationRelativeToHydrophone, UsblReference, CorrectedHeading,
                        Parent.ApplyPitchRoll ? VesselPitch : null,
                        Parent.ApplyPitchRoll ? VesselRoll : null);
                    BeaconGeo2D = beaconLocation.ToGeographic2D();
                    BeaconElevation = beaconLocation.Elevation;

                    SlantRange = GridSlantRangeFromUsblObservation(UsblObservationRelativeToHydrophone,
                        HydrophoneGeographic2D, BeaconGeo2D);

                    // Residuals are computed only when a selected beacon has a valid computed
                    // position. Otherwise CalculatedSlantRange, RangeResidual, UsblResidual and
                    // the standardized residuals keep their previous values, which are Invalid or
                    // unset on a new epoch.
                    if (Parent.SelectedBeacon != null && (Geographic2D) Parent.SelectedBeaconComputedGeo3D != null &&
                        Parent.SelectedBeaconComputedGeo3D.IsValid)
                    {
                        CalculatedSlantRange = RangeFromPositions(hydrophoneGeographic3D,
                            Parent.SelectedBeaconComputedGeo3D);
                        // The residual is observed minus computed. For example, 105.2 m - 105.0 m
                        // = 0.2 m.
                        RangeResidual = SlantRange - CalculatedSlantRange;

                        // The before range uses the beacon's starting configuration position
                        // rather than the computed one. It is therefore the residual against the
                        // uncalibrated beacon.
                        BeforeCalculatedSlantRange = RangeFromPositions(hydrophoneGeographic3D,
                            new Geographic3D(Parent.SelectedBeacon.Config.StartingBeaconGeo2D,
                                Parent.SelectedBeacon.Config.StartingBeaconElevation));
                        BeforeSlantRangeResidual = SlantRange - BeforeCalculatedSlantRange;

                        var calculatedBeaconPos = HydrophoneGeographic2D.ToGeographic3D(HydrophoneElevation);
                        CalculatedUsblRelativeToHydrophone = GetCalculatedUsblObservation(calculatedBeaconPos,
                            Parent.SelectedBeaconComputedGeo3D, CorrectedHeading,
                            Parent.ApplyPitchRoll ? VesselPitch : null,
                            Parent.ApplyPitchRoll ? VesselRoll : null,
                            UsblReference);
                        UsblResidual = UsblObservationRelativeToHydrophone - CalculatedUsblRelativeToHydrophone;

                        // A residual of 0.30 m with a sigma of 0.15 m gives 2.0. These are double
                        // divisions, so a zero sigma yields infinity or NaN instead of throwing.
                        StandardizedResidualX = UsblResidual.X.DistanceValue / SigmaObservedX.DistanceValue;
                        StandardizedResidualY = UsblResidual.Y.DistanceValue / SigmaObservedY.DistanceValue;
                        StandardizedResidualZ = UsblResidual.Z.DistanceValue / SigmaObservedZ.DistanceValue;
                    }
                });

                return true;
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex.Message);
                return false;
            }
        }

        /// <summary>
        ///     Only updates the calculated USBL relative to hydrophone and the residual properties.
        /// </summary>
        public bool UpdateUsblResiduals(CancellationToken cancellation, IProgress<string> progress)
        {
            try
            {
                if (cancellation.IsCancellationRequested) return false;

                progress.Report($"Updating residuals on Usbl Epoch {Name}");

                // This relies on the hydrophone position and UsblObservationRelativeToHydrophone
                // stored by a previous Update. Only the calculated observation and the residuals
                // are refreshed.
                var calculatedBeaconPos = HydrophoneGeographic2D.ToGeographic3D(HydrophoneElevation);
                CalculatedUsblRelativeToHydrophone = GetCalculatedUsblObservation(calculatedBeaconPos,
                    Parent.SelectedBeaconComputedGeo3D, CorrectedHeading,
                    Parent.ApplyPitchRoll ? VesselPitch : null,
                    Parent.ApplyPitchRoll ? VesselRoll : null,
                    UsblReference);
                UsblResidual = UsblObservationRelativeToHydrophone - CalculatedUsblRelativeToHydrophone;

                StandardizedResidualX = UsblResidual.X.DistanceValue / SigmaObservedX.DistanceValue;
                StandardizedResidualY = UsblResidual.Y.DistanceValue / SigmaObservedY.DistanceValue;
                StandardizedResidualZ = UsblResidual.Z.DistanceValue / SigmaObservedZ.DistanceValue;

                return true;
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex.Message);
                return false;
            }
        }

        #endregion

        #region Static Methods

        /// <summary>
        /// Straight-line magnitude with no grid scaling. For example, components of 3, 4 and 12 m
        /// give 13 m.
        /// </summary>
        public static Length RangeFromUsblObservation(Engineering3D usblObservation)
        {
            var slantRange = Math.Sqrt(Math.Pow(usblObservation.X.Metres, 2) + Math.Pow(usblObservation.Y.Metres, 2) +
                                       Math.Pow(usblObservation.Z.Metres, 2));
            return Length.FromMetres(slantRange);
        }

        /// <summary>
        ///     Calculates the geodetic slant range given two positions with this USBL observation
        /// </summary>
        public static Length GridSlantRangeFromUsblObservation(Engineering3D usblObservation, Geographic2D start,
            Geographic2D end)
        {
            // Only the horizontal components are converted with the line scale factor between the
            // two positions. Z is used unscaled.
            var scale = Geodesy.Instance.Working.LineScaleFactor(start, end);
            Length gridX = usblObservation.X.ToGrid(scale);
            Length gridY = usblObservation.Y.ToGrid(scale);

            var slantRange = Math.Sqrt(Math.Pow(gridX.Metres, 2) + Math.Pow(gridY.Metres, 2) +
                                       Math.Pow(usblObservation.Z.Metres, 2));

            return Length.FromMetres(slantRange);
        }

        public static Length RangeFromPositions(Geographic2D hydrophonePos, Length hydrophoneElev, Geographic2D beaconPos,
            Length beaconElevation)
        {
            var hydrophone = new Geographic3D(hydrophonePos, hydrophoneElev);
            var beacon = new Geographic3D(beaconPos, beaconElevation);
            return hydrophone.DifferenceENU(beacon).SlopeLength;
        }

        public static Length RangeFromPositions(Geographic3D hydrophonePos, Geographic3D beaconPos)
        {
            return hydrophonePos.DifferenceENU(beaconPos).SlopeLength;
        }

        public static Geographic3D GetBeaconEstimate(Geographic3D hydrophone,
            Engineering3D observationReferencedToHydrophone, UsblReference reference, Angle heading, Angle? pitch,
            Angle? roll)
        {
            // Z is negated before translating. Heading is applied only for ShipReferenced
            // observations, and every other reference gets Angle.Empty. Pitch and roll are used
            // only when supplied.
            var scalarOnly =
                new Engineering3D(observationReferencedToHydrophone.X, observationReferencedToHydrophone.Y,
                    observationReferencedToHydrophone.Z.Inverse());
            return hydrophone.RigorousTranslateToOffsetPosition(scalarOnly, 
                reference != UsblReference.ShipReferenced ? Angle.Empty : heading, (pitch.HasValue ? pitch.Value : Angle.Empty),
                roll.HasValue ? roll.Value : Angle.Empty);
        }

        public static Engineering3D GetCalculatedUsblObservation(Geographic3D hydrophone, Geographic3D knownBeacon,
            Angle vesselHeading, Angle? vesselPitch, Angle? vesselRoll, UsblReference reference)
        {
            // The ENU vector runs from the hydrophone to the known beacon. Every branch negates Z
            // on return, so the result has the same Z sign as UsblObservationRelativeToHydrophone,
            // which it is subtracted from.
            var vector = hydrophone.DifferenceENU(knownBeacon);

            //since C is not included, the earths grid meridian convergence is applied, for true heading its just north
            if (reference == UsblReference.TrueReferenced)
            {
                return new Engineering3D(vector.X, vector.Y, vector.Z.Inverse());
            }

            if (reference == UsblReference.GridReferenced)
            {
                // Grid-referenced observations are rotated only by the meridian convergence at the
                // hydrophone position. Vessel attitude is ignored.
                var winningVec =
                    new Rotation3D(Angle.FromDegrees(Geodesy.Instance.Working.MeridianConvergence(
                        hydrophone.ToGeographic2D())), Angle.Empty,
                        Angle.Empty).TranslateEngineering3D(vector);
                return new Engineering3D(winningVec.X, winningVec.Y, winningVec.Z.Inverse());
            }

            // For ship-referenced observations the ENU vector is rotated into the vessel frame by
            // the transpose of the PRH matrix, which is the inverse of that rotation.
            // ApplyUsblCalValues uses the matrix without transposing. With ApplyPitchRoll off,
            // pitch and roll arrive as null and become Angle.Empty, so only heading is removed.
            var vesRotation = new Rotation3D(
                vesselHeading,
                vesselPitch.HasValue ? vesselPitch.Value : Angle.Empty,
                vesselRoll.HasValue ? vesselRoll.Value : Angle.Empty);

            Engineering3D result = null;
            // A zero heading, pitch and roll would be an identity rotation, so the matrix step is
            // skipped and the vector is returned with Z negated.
            if (vesRotation.Heading.DecimalDegrees != 0 || vesRotation.Pitch.DecimalDegrees != 0 ||
                vesRotation.Roll.DecimalDegrees != 0)
            {
                var xMeters = vector.X.Metres;
                var yMeters = vector.Y.Metres;
                var zMeters = vector.Z.Metres;
                var point = new Point3D(xMeters, yMeters, zMeters);

                var rotationMatrix =
                    Matrix3DHelpers.Transpose(
                        Matrix3DHelpers.GetPRHMatrix(vesRotation.Roll, vesRotation.Pitch, vesRotation.Heading));
                var pointPrime = rotationMatrix.Transform(point);

                // Point3D holds metres, so each component is converted back to the units of the
                // input vector.
                var rotX = new Length(pointPrime.X).ToUnitType(vector.X.Units);
                var rotY = new Length(pointPrime.Y).ToUnitType(vector.Y.Units);
                var rotZ = new Length(pointPrime.Z).ToUnitType(vector.Z.Units);
                result = new Engineering3D(rotX, rotY, rotZ);
            }
            else
            {
                return new Engineering3D(vector.X, vector.Y, vector.Z.Inverse());
            }

            return new Engineering3D(result.X, result.Y, result.Z.Inverse());
        }

        /// <summary>
        ///     The current USBL observation with the boresight equation applied. X,Y,and Z biases already applied.
        /// </summary>
        /// <returns>USBL Observation</returns>
        public static Engineering3D ApplyUsblCalValues(Engineering3D obsRefToHydrophone,
            Angle UsblCalHeadingCorrection, Angle UsblCalPitchCorrection, Angle UsblCalRollCorrection,
            double UsblCalScalarCorrection)
        {
            var result = new Engineering3D();
            // The scale factor multiplies all three components. For example, a scale of 1.002
            // turns an X of 100 m into 100.2 m.
            result.X = obsRefToHydrophone.X.Multiply(UsblCalScalarCorrection);

            result.Y = obsRefToHydrophone.Y.Multiply(UsblCalScalarCorrection);

            // Z is negated before scaling and rotation and negated back at the end, so the
            // boresight rotation works with Z flipped while the returned Z keeps the caller's
            // sign. The heading correction is negated before it goes into the rotation, but pitch
            // and roll are not.
            result.Z = obsRefToHydrophone.Z.Inverse().Multiply(UsblCalScalarCorrection);

            var rotation = new Rotation3D(UsblCalHeadingCorrection.Multiply(-1), UsblCalPitchCorrection,
                UsblCalRollCorrection);

            if (rotation.Heading.DecimalDegrees != 0 || rotation.Pitch.DecimalDegrees != 0 ||
                rotation.Roll.DecimalDegrees != 0)
            {
                var xMeters = result.X.Metres;
                var yMeters = result.Y.Metres;
                var zMeters = result.Z.Metres;
                var point = new Point3D(xMeters, yMeters, zMeters);

                var rotationMatrix = Matrix3DHelpers.GetPRHMatrix(rotation.Roll, rotation.Pitch, rotation.Heading);
                var pointPrime = rotationMatrix.Transform(point);

                var rotX = new Length(pointPrime.X).ToUnitType(result.X.Units);
                var rotY = new Length(pointPrime.Y).ToUnitType(result.Y.Units);
                var rotZ = new Length(pointPrime.Z).ToUnitType(result.Z.Units);
                result = new Engineering3D(rotX, rotY, rotZ);
            }

            result.Z = result.Z.Inverse();

            return result;
        }

        public static Length GetCrpElevation(Engineering3D offset, Geographic2D position, Length sourceElevation,
            Angle heading,
            Angle pitch, Angle roll)
        {
            var source = new Geographic3D(position, sourceElevation);
            // The lever arm is negated to move from the elevation source back to the CRP. Only the
            // elevation of the result is returned.
            var displace = new Engineering3D(offset.X.Inverse(), offset.Y.Inverse(), offset.Z.Inverse());
            var crp = source.RigorousTranslateToOffsetPosition(displace, heading, pitch, roll);
            return crp.Elevation;
        }

        public static Length GetPositionSourceElevation(Engineering3D offset, Geographic2D position,
            Length crpElevation, Angle heading, Angle pitch, Angle roll)
        {
            var crp = new Geographic3D(position, crpElevation);
            // The offset is applied unnegated here to move from the CRP out to the position
            // source, mirroring GetCrpElevation. Only the elevation is returned.
            var reverse = crp.RigorousTranslateToOffsetPosition(offset, heading, pitch, roll);
            return reverse.Elevation;
        }

        /// <summary>
        ///     Represents the Geographic3D (including elevation) of the CRP
        /// </summary>
        public static Geographic3D GetCrpGeographic3D(Engineering3D positionSourceOffset, Geographic2D positionSourcePosition,
            Length positionSourceElevation, Angle heading, Angle pitch, Angle roll)
        {
            var source = new Geographic3D(positionSourcePosition, positionSourceElevation);
            // Negated offset, as in GetCrpElevation, but the full 3D CRP position is kept.
            var displace = new Engineering3D(positionSourceOffset.X.Inverse(), positionSourceOffset.Y.Inverse(),
                positionSourceOffset.Z.Inverse());
            return source.RigorousTranslateToOffsetPosition(displace, heading, pitch, roll);
        }

        /// <summary>
        ///     Represents the geographic 3d position of the hydrophone including elevation, calculated using the USBL lever arm
        ///     and all other vessel offsets.
        /// </summary>
        public static Geographic3D GetHydrophoneGeographic3D(Engineering3D usblLeverArm, Geographic3D crpGeographic3D, Angle heading,
            Angle pitch, Angle roll)
        {
            return crpGeographic3D.RigorousTranslateToOffsetPosition(usblLeverArm, heading, pitch, roll);
        }

        public static Engineering3D GetHeadReferencedObservation(Engineering3D rawUsbl,
            Engineering3D usblSystemOffset)
        {
            // X and Y subtract the system offset but Z adds it. For example, a raw Z of 50 m with
            // an offset Z of 1.5 m gives 51.5 m.
            var hydrophoneObservation = new Engineering3D
            {
                X = rawUsbl.X - usblSystemOffset.X,
                Y = rawUsbl.Y - usblSystemOffset.Y,
                Z = rawUsbl.Z + usblSystemOffset.Z
            };

            return hydrophoneObservation;
        }

        #endregion

        #region IEquatable

        public bool Equals(UsblEpoch other)
        {
            if (other == null) return false;
            if (ReferenceEquals(this, other)) return true;
            // Equality uses timestamp, reference and raw observation, not DbId. Two epochs with
            // different ids but identical values compare equal.
            return TimeStamp.Equals(other.TimeStamp)
                   && UsblReference == other.UsblReference
                   && RawUsblObservation.Equals(other.RawUsblObservation);
        }

        public override bool Equals(object obj)
        {
            if (obj == null) return false;
            if (ReferenceEquals(this, obj)) return true;
            if (obj.GetType() != GetType()) return false;
            return Equals((UsblEpoch) obj);
        }

        #endregion
    }
}
