/*
 * Models one link of an articulated chain: the frame turns about one configured axis and shifts
 * along X, Y and Z by observed amounts, and it owns a set of reference points kept in step with
 * its configuration. The constructor builds a data source tree (body state, local lever arm,
 * reference points) and a guidance tree, then calls ApplyConfig to fill both with reference
 * points. Each cycle, an observation state is stored first, through UpdateRealTimeObservationState
 * or UpdateObservationState. ApplyTransform then composes rotation and translation matrices from
 * that state, moves every reference point, publishes the frame's own pose, and returns the
 * transform the next frame in the chain starts from.
 */
using Caliburn.Micro;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Extensions;
using ElleVo.Common.Helpers;
using ElleVo.Common.Interfaces;
using ElleVo.Common.Units;
using ElleVo.Geodetics;
using ElleVo.Guidance.Models;
using ElleVo.MathEx;
using ElleVo.NavViewCore.Guidance;
using ElleVo.NavViewCore.Observations;
using ElleVo.NavViewCore.Observations.Events;
using MathNet.Numerics.LinearAlgebra;
using MathNet.Numerics.LinearAlgebra.Double;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;


namespace ElleVo.ConnectionService.ArticulatedFrameConnection.Models
{
    /// <summary>
    /// Represents a frame in an articulated frame.
    /// </summary>
    class Frame : IUniqueName
    {
        /// <summary>
        /// Changed only by ApplyConfig, which adds and removes the matching data source and
        /// guidance children along with each point.
        /// </summary>
        private readonly List<ReferencePoint> referencePoints;

        /// <summary>
        /// Guidance parent under which every reference point's guidance object is attached or
        /// detached.
        /// </summary>
        private readonly GuidanceObject referencePointsGuidance;
        /// <summary>
        /// Receives the elevation, heading, pitch-roll and 2D position observations published by
        /// UpdateState.
        /// </summary>
        private readonly BodyStateDataSource frameBodyDataSource;
        /// <summary>
        /// Receives the frame origin in local coordinates, published separately from the body
        /// state.
        /// </summary>
        private readonly DataSource<LeverArmObservation> localLeverArmDataSource;
        /// <summary>
        /// Data source parent for the reference points' own data sources.
        /// </summary>
        private readonly DataSource referencePointsDataSource;

        public static Frame Create(FrameConfig config)
        {
            return new Frame(config);
        }

        public Frame() : this(new FrameConfig()) { }

        /// <summary>
        /// The data source and guidance children are built before ApplyConfig runs, because
        /// ApplyConfig attaches reference points beneath them and calls UpdateConfig on the
        /// providers.
        /// </summary>
        public Frame(FrameConfig config)
        {
            Config = config;

            referencePoints = new List<ReferencePoint>();

            // DataSource
            DataSource = DataSourceFactory.Create(this);
            // The name is scoped to this frame's Id so that every frame gets its own body state
            // source.
            frameBodyDataSource = new BodyStateDataSource(UniqueName.CreateForNamespace(Id, "BodyState", "Body State"));
            DataSource.AddChild(frameBodyDataSource);

            localLeverArmDataSource = DataSource.AddChild<LeverArmObservation>("LocalLeverArm", "Local Lever Arm");
            referencePointsDataSource = DataSource.AddChild("ReferencePoints", "Reference Points");

            // GuidanceObject
            GuidanceObject = new GuidanceObject(this);
            referencePointsGuidance = GuidanceObject.CreateAndAddChild("ReferencePoints", "Reference Points");

            // InputObservationProvider
            RotationProvider = new ObservationDataProviderEx<AngleObservation, Angle>(Config.RotationConfig, o => o.Angle, Angle.Invalid);
            // Each provider gets the observation type, a selector that pulls the value out of an
            // observation, and that unit's Invalid value.
            XTranslationProvider = new ObservationDataProviderEx<DistanceObservation, Length>(Config.XTranslationConfig, o => o.Distance, Length.Invalid);
            YTranslationProvider = new ObservationDataProviderEx<DistanceObservation, Length>(Config.YTranslationConfig, o => o.Distance, Length.Invalid);
            ZTranslationProvider = new ObservationDataProviderEx<DistanceObservation, Length>(Config.ZTranslationConfig, o => o.Distance, Length.Invalid);

            // Stays Invalid until the first ApplyTransform computes an origin pose.
            State = FrameState.Invalid;

            ApplyConfig();
        }

        /// <summary>
        /// Only the configuration is written, so the observation state and the computed state are
        /// not saved.
        /// </summary>
        public XElement ToXElement(XName name)
        {
            return Config.ToXElement(name);
        }

        public void FromXElement(XElement element)
        {
            // A null element leaves the current configuration unchanged.
            if (element == null)
            {
                return;
            }

            // The existing Config object is filled in place, and ApplyConfig then pushes the new
            // values out to the providers and the reference points.
            Config.FromXElement(element);
            ApplyConfig();
        }

        public Guid Id => Config.Id;

        public string Name => Config.Name;

        public string Description => Config.Name;

        public FrameConfig Config { get; private set; }

        public ObservationDataProviderEx<AngleObservation, Angle> RotationProvider { get; }

        public ObservationDataProviderEx<DistanceObservation, Length> XTranslationProvider { get; }

        public ObservationDataProviderEx<DistanceObservation, Length> YTranslationProvider { get; }

        public ObservationDataProviderEx<DistanceObservation, Length> ZTranslationProvider { get; }

        public IReadOnlyList<ReferencePoint> ReferencePoints => referencePoints;

        public DataSource DataSource { get; }

        public GuidanceObject GuidanceObject { get; }

        public FrameState State { get; private set; }

        public FrameObservationState ObservationState { get; private set; }

        /// <summary>
        /// Replaces the Config reference outright, unlike FromXElement, and ignores null.
        /// </summary>
        public void UpdateConfig(FrameConfig config)
        {
            if (config == null)
            {
                return;
            }
            
            Config = config;
            ApplyConfig();
        }

        /// <summary>
        /// Reconciles the live reference points with Config.ReferencePoints by Id, where a null on
        /// either side of a pair means that side has no match. For example, with live points A and
        /// B and configured points B and C, A is removed, B is updated in place, and C is created.
        /// </summary>
        protected void ApplyConfig()
        {            
            // Update input providers
            RotationProvider.UpdateConfig(Config.RotationConfig);
            XTranslationProvider.UpdateConfig(Config.XTranslationConfig);
            YTranslationProvider.UpdateConfig(Config.YTranslationConfig);
            ZTranslationProvider.UpdateConfig(Config.ZTranslationConfig);

            // Update reference points

            var referencePointsToUpdate = ReferencePoints.FullOuterJoin(Config.ReferencePoints, (i, o) => i.Id == o.Id);
            // The pairs are copied to a list first so that the adds and removes below do not
            // change referencePoints while the join is still being enumerated.
            foreach (var (referencePoint, referencePointConfig) in referencePointsToUpdate.ToList())
            {
                if (referencePoint == null)
                {
                    var newReferencePoint = ReferencePoint.Create(referencePointConfig);
                    referencePoints.Add(newReferencePoint);
                    referencePointsDataSource.AddChild(newReferencePoint.DataSource);
                    referencePointsGuidance.AddChild(newReferencePoint.GuidanceObject);
                }
                else if (referencePointConfig == null)
                {
                    referencePoints.Remove(referencePoint);
                    referencePointsDataSource.RemoveChild(referencePoint.DataSource);
                    referencePointsGuidance.RemoveChild(referencePoint.GuidanceObject);
                }
                else
                {
                    try
                    {
                        referencePoint.UpdateConfig(referencePointConfig);
                    }
                    catch
                    {
                        // If we encounter this exception while trying to resolve the config,
                        // remove and recreate the reference point.

                        referencePoints.Remove(referencePoint);
                        referencePointsDataSource.RemoveChild(referencePoint.DataSource);
                        referencePointsGuidance.RemoveChild(referencePoint.GuidanceObject);

                        // The replacement is appended at the end, so the list order can differ
                        // from the config order after a failed update.
                        var newReferencePoint = ReferencePoint.Create(referencePointConfig);
                        referencePoints.Add(newReferencePoint);
                        referencePointsDataSource.AddChild(newReferencePoint.DataSource);
                        referencePointsGuidance.AddChild(newReferencePoint.GuidanceObject);
                    }
                }
            }
        }

        /// <summary>
        /// Updates the observation state of this frame based on most recent observation inputs..
        /// </summary>
        public void UpdateRealTimeObservationState()
        {
            /**
             * Pull back to the most recent observation. We'll always use the real-time observation for this as it provides the most
             * flexibility for translation from other components. Translations can accept any type of observation information from other 
             * components for any type of displayed data. This also eliminates the need for time-based synchronization within translation logic.
             */
            var realtimeQueryTimespan = TimeSpan.MaxValue;

            var rotation = RotationProvider.GetObsValue(realtimeQueryTimespan);
            var dx = XTranslationProvider.GetObsValue(realtimeQueryTimespan);
            var dy = YTranslationProvider.GetObsValue(realtimeQueryTimespan);
            var dz = ZTranslationProvider.GetObsValue(realtimeQueryTimespan);

            // Id is left unset here, so it holds Guid.Empty; only the network subscriber fills it
            // in.
            var state = new FrameObservationState
            {
                Rotation = rotation,
                Dx = dx,
                Dy = dy,
                Dz = dz
            };

            UpdateObservationState(state);
        }

        /// <summary>
        /// The state is kept by reference and read by the next ApplyTransform, so it has to be set
        /// before the first transform.
        /// </summary>
        public void UpdateObservationState(FrameObservationState state)
        {
            ObservationState = state;
        }

        /// <summary>
        /// Applies a transformation across co-located child frames.
        /// </summary>
        public Matrix<double> ApplyTransform(TimeSpan systemTime, Matrix<double> originTransform, Matrix<double> mappingTransform, LocalCartesian localCartesian)
        {
            // Callers chain frames by passing the matrix this returns as the next frame's
            // originTransform.
            return DoApplyTransform(systemTime, originTransform, mappingTransform, localCartesian);
        }

        private Matrix<double> DoApplyTransform(TimeSpan systemTime, Matrix<double> originTransform, Matrix<double> mappingTransform, LocalCartesian localCartesian)
        {
            // A homogeneous 4x4 translation with Dx, Dy and Dz in the last column; a Dx of 2 m
            // moves (0,0,0,1) to (2,0,0,1).
            var translationTransform = DenseMatrix.CreateIdentity(4);
            translationTransform[0, 3] = ObservationState.Dx.Metres;
            translationTransform[1, 3] = ObservationState.Dy.Metres;
            translationTransform[2, 3] = ObservationState.Dz.Metres;

            // Any axis value other than X, Y or Z throws ArgumentOutOfRangeException.
            var rotationMatrix = Config.RotationAxis switch
            {
                RotationAxis.X => PassiveRotation.R1(ObservationState.Rotation),
                RotationAxis.Y => PassiveRotation.R2(ObservationState.Rotation),
                RotationAxis.Z => PassiveRotation.R3(ObservationState.Rotation),
                _ => throw new ArgumentOutOfRangeException(),
            };
            var rotationTransform = DenseMatrix.CreateIdentity(4);
            // The 3x3 rotation fills the upper-left block, and the last column stays zero, so this
            // matrix only rotates.
            rotationTransform.SetSubMatrix(0, 0, rotationMatrix);

            // NOTE: ORDER IS IMPORTANT.
            // DO NOT CHANGE ORDER OF MATRIX MULTIPLICATION HERE.
            var reflectSpaceTransform = originTransform * rotationTransform;

            // We apply a reflect space transform and capture the result, after applying the transform, as this is the most efficient
            // way of determining the current location of a reference point in world space at the current time instant.
            // The worldSpaceState containing the local and mapping is assigned to the ReferencePoint which is assigned to the DataSource which 
            // is published to any outputs or displayer requesting observation data for this reference point. It does not need to be saved in the 
            // local variable scope as we can obtain it by requesting it from the ReferencePoint.
            foreach (var referencePoint in referencePoints)
            {
                referencePoint.ApplyTransform(systemTime, reflectSpaceTransform, mappingTransform, localCartesian);
            }

            // The frame's own pose uses origin times rotation, without its translation, so it
            // reports the pivot point; the translation only moves frames further down the chain.
            UpdateOriginState(systemTime, reflectSpaceTransform, mappingTransform, localCartesian);

            // Multiplying by the column vector applies the translation first, in this frame's
            // rotated axes, then the rotation, then the origin.
            return reflectSpaceTransform * translationTransform;
        }

        private void UpdateOriginState(TimeSpan systemTime, Matrix<double> originTransform, Matrix<double> mappingTransform, LocalCartesian localCartesian)
        {
            // The zero vector with w set to 1 is the frame origin in homogeneous form, so the
            // translation columns of the transforms apply to it.
            var localVector = Vector<double>.Build.Dense(4);
            localVector[3] = 1;

            var originVector = originTransform * localVector;
            var mappingVector = mappingTransform * originVector;

            // Only x, y and z are turned back into geographic coordinates.
            var geographic3D = localCartesian.Reverse(mappingVector.SubVector(0, 3));
            geographic3D.CrsCode = Geodesy.Instance.Working.Geog2DCrsCode;

            // Orientation is taken from the full local-to-mapping transform in Z-Y-X order.
            var angles = RigidTransform.GetPoseRotationAngles(mappingTransform * originTransform, RotationSequence.ZYX);

            var newState = new FrameState
            {
                SystemTime = systemTime
            };

            // Every With call sets fields on this new instance, so the shared Invalid state is
            // left unchanged.
            UpdateState(newState.WithLocal(originVector.ToEngineering3D()).WithMapping(mappingVector.ToEngineering3D()).WithGeographic3D(geographic3D).WithMappingOrientation(angles.XRotation, angles.YRotation, angles.ZRotation));
        }

        private void UpdateState(FrameState state)
        {
            // A null state is replaced by the Invalid instance, and the reference check returns
            // before anything is published.
            State = state ?? FrameState.Invalid;
            if (State == FrameState.Invalid)
            {
                return;
            }

            var bodyState = new BodyState();
            if (State.Geographic3D.Elevation.IsValid)
            {
                // Elevation
                var elevationObservation = new ElevationObservation(State.SystemTime, State.Geographic3D.Elevation);
                // Each observation is published only when the values it needs are valid, so a
                // partly invalid state still publishes the valid parts.
                frameBodyDataSource.PublishObservation(elevationObservation);
                bodyState.SetElevationObservation(elevationObservation);
            }
            if (State.ZRotation.IsValid)
            {
                // Heading
                var headingObservation = new HeadingObservation(State.SystemTime, Angle.FromDegrees(-State.ZRotation.DecimalDegrees).NormalizePositive());
                frameBodyDataSource.PublishObservation(headingObservation);
                bodyState.SetHeadingObservation(headingObservation);
            }
            // Pitch-roll is published only when both angles are valid.
            if (State.XRotation.IsValid && State.YRotation.IsValid)
            {
                // Pitch Roll
                var pitchRollObservation = new PitchRollObservation(State.SystemTime, State.XRotation, State.YRotation);
                frameBodyDataSource.PublishObservation(pitchRollObservation);
                bodyState.SetPitchRollObservation(pitchRollObservation);
            }
            if (State.Geographic3D.Is2DValid)
            {
                // Geographic 2D
                var geographic2DObservation = new Geographic2DObservation(State.SystemTime, State.Geographic3D);
                frameBodyDataSource.PublishObservation(geographic2DObservation);
                bodyState.SetGeographic2DObservation(geographic2DObservation);
            }
            if (State.Local.IsValid)
            {
                // Lever Arm
                var leverArmObservation = new LeverArmObservation(State.SystemTime, State.Local);
                // The lever arm goes to its own data source through Publish, not to the body state
                // source.
                localLeverArmDataSource.Publish(leverArmObservation);
            }
        }
    }
}
