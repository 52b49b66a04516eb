/*
 * Places one configured point of an articulated frame in the world and publishes where it is.
 * ApplyTransform turns the configured X, Y, Z offset into local, mapping and geographic
 * coordinates and stores them as the current State. It then pushes each valid part to child data
 * sources and to a guidance point. Id, Name and Description are read through the current Config,
 * so UpdateConfig changes them at once.
 */
using System;
using System.Diagnostics;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Extensions;
using ElleVo.Common.Interfaces;
using ElleVo.Geodetics;
using ElleVo.Guidance.Models;
using ElleVo.MathEx;
using ElleVo.NavViewCore.Observations;
using MathNet.Numerics.LinearAlgebra;

namespace ElleVo.ConnectionService.ArticulatedFrameConnection.Models {
    [DebuggerDisplay("{Config}")]
    class ReferencePoint : IUniqueName {
        public static ReferencePoint Create(ReferencePointConfig config) {
            return new ReferencePoint(config);
        }

        private readonly WorkingGeographic2DDataSource geographic2DDataSource;
        private readonly DataSource<ElevationObservation> elevationDataSource;
        private readonly DataSource<LeverArmObservation> localLeverArmDataSource;
        private readonly GuidancePoint guidancePoint;

        /// <summary>
        /// A null config throws. The data source gets three children, for working 2D position,
        /// elevation and local lever arm, before the guidance point is created.
        /// </summary>
        public ReferencePoint(ReferencePointConfig config) {
            Config = config ?? throw new ArgumentNullException(nameof(config));

            DataSource = new DataSource(this);
            // The display name is a delegate, so it shows the working CRS name and code as they
            // are at the moment it is called.
            geographic2DDataSource = new WorkingGeographic2DDataSource(Id, "WorkingGeographic2D", () => $"Geo2D ({Geodesy.Instance.Working.Geog2DCrsName}-{Geodesy.Instance.Working.Geog2DCrsCode}) (Working)", null, 5);
            DataSource.AddChild(geographic2DDataSource);
            elevationDataSource = DataSource.AddChild<ElevationObservation>("Elevation", "Elevation");
            localLeverArmDataSource = DataSource.AddChild<LeverArmObservation>("LocalLeverArm", "Local Lever Arm");
            guidancePoint = new GuidancePoint(this);

            ApplyConfig();
        }

        public ReferencePointConfig Config { get; private set; }

        public Guid Id => Config.Id;

        public string Name => Config.Name;

        public string Description => Config.Description;

        public DataSource DataSource { get; }

        public GuidanceObject GuidanceObject => guidancePoint;

        public void UpdateConfig(ReferencePointConfig config) {
            if (config == null) {
                return;
            }
            Config = config;
        }

        private void ApplyConfig() {
        }

        public ReferencePointState State { get; private set; }

        /// <summary>
        /// The offset in metres is made homogeneous as [X, Y, Z, 1], so both matrices are expected
        /// to be 4 by 4. For example, X = 1 m with a local transform that translates 2 m along X
        /// gives a local point of (3, 0, 0). The mapping point's first three components are then
        /// turned into geographic coordinates by localCartesian.
        /// </summary>
        public void ApplyTransform(TimeSpan systemTime, Matrix<double> localTransform, Matrix<double> mappingTransform, LocalCartesian localCartesian) {
            Vector<double> xyz = Vector<double>.Build.Dense(4);
            xyz[0] = Config.X.Metres;
            xyz[1] = Config.Y.Metres;
            xyz[2] = Config.Z.Metres;
            xyz[3] = 1;

            Vector<double> localXYZ = localTransform * xyz;
            Vector<double> mappingXYZ = mappingTransform * localXYZ;

            Geographic3D geographic3D = localCartesian.Reverse(mappingXYZ.SubVector(0, 3));
            geographic3D.CrsCode = Geodesy.Instance.Working.Geog2DCrsCode;

            UpdateState(new ReferencePointState {SystemTime = systemTime}
                            .WithLocal(localXYZ.ToEngineering3D())
                            .WithMapping(mappingXYZ.ToEngineering3D())
                            .WithGeographic3D(geographic3D));
        }

        /// <summary>
        /// A null state is stored as the shared Invalid instance and publishes nothing. Otherwise
        /// elevation, 2D position and local lever arm are each published only when valid,
        /// independently of one another.
        /// </summary>
        private void UpdateState(ReferencePointState state) {
            State = state ?? ReferencePointState.Invalid;
            if (State == ReferencePointState.Invalid) {
                return;
            }

            if (State.Geographic3D.Elevation.IsValid) {
                ElevationObservation elevationObservation = new ElevationObservation(State.SystemTime, State.Geographic3D.Elevation);
                elevationDataSource.Publish(elevationObservation);

                guidancePoint.Elevation = State.Geographic3D.Elevation;
            }

            if (State.Geographic3D.Is2DValid) {
                Geographic2DObservation geographic2DObservation = new Geographic2DObservation(State.SystemTime, State.Geographic3D);
                geographic2DDataSource.Publish(geographic2DObservation);

                guidancePoint.Geographic2D = State.Geographic3D;
                // Guidance listeners are notified only from the 2D branch, so an elevation change
                // on its own raises no update.
                guidancePoint.NotifyUpdated();
            }

            if (State.Local.IsValid) {
                LeverArmObservation leverArmObservation = new LeverArmObservation(State.SystemTime, State.Local);
                localLeverArmDataSource.Publish(leverArmObservation);
            }
        }
    }
}
