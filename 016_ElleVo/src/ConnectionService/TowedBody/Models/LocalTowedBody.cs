/*
 * Computes a towed body's position from its reference body's position, elevation, heading, z
 * offset, depth, cable length and catenary factor. UpdateCalc fills a CalculationState with the
 * inputs, derives the horizontal layback from the effective cable length and the vertical drop,
 * then places the target in a local Cartesian frame centred on the reference body. The configured
 * algorithm picks the placement. Direction uses the heading on each call, while Follow and Chase
 * carry a follow state from one call to the next. ApplyConfig and SetInitialHeading replace that
 * state between calls.
 */
using System;
using System.Diagnostics;
using System.Threading;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Time;
using ElleVo.Common.Units;
using ElleVo.ConnectionService.TowedBody.ViewModels;
using ElleVo.Geodetics;
using ElleVo.MathEx;
using ElleVo.NetworkService.DataLinks.Models;
using ElleVo.NetworkService.Models;
using ElleVo.ResourceLibrary.Fonts;
using MathNet.Numerics.LinearAlgebra;

namespace ElleVo.ConnectionService.TowedBody.Models
{
    /// <summary>
    /// The LocalTowedBody class.
    /// </summary>
    internal class LocalTowedBody : TowedBody
    {
        /// <summary>
        /// The serialization type name
        /// </summary>
        internal const string SerializationTypeName = "LocalTowedBody";

        /// <summary>
        /// Only the Follow and Chase branches read this state. It moves from uninitialized (or a
        /// requested initial heading) to Tracking, which holds the previous reference and target
        /// positions.
        /// </summary>
        private FollowState followState = new FollowStateUninitialized();

        /// <summary>
        /// Initializes a new instance of the <see cref="LocalTowedBody"/> class.
        /// </summary>
        /// <param name="id">The identifier.</param>
        public LocalTowedBody(Guid id)
            : base(id)
        {
            ConnectionViewModelFactory = new LocalViewModelFactory(this);
            // The input service is given the config in ApplyConfig and is started and stopped with
            // the body in OnLoaded and Unload.
            InputService = new RealTimeInputService(this);
        }

        /// <summary>
        /// Gets a value indicating whether this instance is local.
        /// </summary>
        /// <value><c>true</c> if this instance is local; otherwise, <c>false</c>.</value>
        public override bool IsLocal => true;

        /// <summary>
        /// Gets the input service.
        /// </summary>
        /// <value>The input service.</value>
        public RealTimeInputService InputService { get; }
        /// <summary>
        /// TowedBodyFactory matches this name against the Type attribute to rebuild a
        /// LocalTowedBody. Its CreateRemoteConnection maps the same name to a RemoteTowedBody.
        /// </summary>
        internal override string GetSerializationTypeName() => SerializationTypeName;

        /// <summary>
        /// Applies the configuration.
        /// </summary>
        /// <param name="config">The configuration.</param>
        protected override void ApplyConfig(Config config)
        {
            if (config == null)
                return;

            // UpdateConfig replaces Config only after ApplyConfig, so RequiresReset compares the
            // new config with the one still held.
            base.ApplyConfig(config);
            InputService.ApplyConfig(config);
            // After a reset, the next Follow or Chase update places the body from the heading
            // again instead of from the stored positions.
            if (RequiresReset(config))
                followState = new FollowStateUninitialized();
        }

        private bool RequiresReset(Config newConfig)
        {
            if (newConfig.Algorithm != Config.Algorithm)
                return true;

            // Follow keeps the previous horizontal offset and never rescales it to the layback, so
            // any change to an input that feeds the position must restart tracking. Chase rescales
            // to the layback on each call and needs a reset only when the algorithm changes.
            if (Config.Algorithm == Algorithm.Follow)
            {
                if (Config.ReferenceBodyDataSourceId != newConfig.ReferenceBodyDataSourceId
                    || !Config.ZOffsetConfig.Equals(newConfig.ZOffsetConfig)
                    || !Config.DirectionConfig.Equals(newConfig.DirectionConfig)
                    || !Config.CableLengthConfig.Equals(newConfig.CableLengthConfig)
                    || !Config.CatenaryFactorConfig.Equals(newConfig.CatenaryFactorConfig)
                    || !Config.DepthConfig.Equals(newConfig.DepthConfig)
                   )
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Creates the network service client.
        /// </summary>
        /// <param name="webController">The web controller.</param>
        /// <returns>IDataLink.</returns>
        public override IDataLink CreateNetworkServiceClient(IWebServiceController webController)
        {
            return new NetworkServices.TowedBodyNetworkPublisher(this, webController);
        }

        /// <summary>
        /// Called when loaded.
        /// </summary>
        public override void OnLoaded()
        {
            base.OnLoaded();

            // Wait blocks the caller until the input service has started.
            InputService?.StartAsync(CancellationToken.None).Wait();
        }

        /// <summary>
        /// Unloads this instance.
        /// </summary>
        public override void Unload()
        {
            base.Unload();

            // The base class unloads first, and then this call blocks until the input service has
            // stopped.
            InputService?.StopAsync(CancellationToken.None).Wait();
        }

        /// <summary>
        /// Sets the initial heading.
        /// </summary>
        /// <param name="geographic2D">The geographic 2d.</param>
        public override void SetInitialHeading(Geographic2D geographic2D)
        {
            if (!CanInitializeHeading || !geographic2D.IsValid)
                return;

            // This replaces any current tracking. The next Follow or Chase update aims the body at
            // this point, and the Direction algorithm ignores it.
            followState = new InitializeHeading { TargetGeographic2D = geographic2D };
        }

        /// <summary>
        /// Updates the calculate.
        /// </summary>
        /// <param name="systemTime">The system time.</param>
        /// <param name="geographic2D">The geographic 2d.</param>
        /// <param name="elevation">The elevation.</param>
        /// <param name="heading">The heading.</param>
        /// <param name="zOffset">The z off 0.</param>
        /// <param name="depth">The depth.</param>
        /// <param name="cableLength">Length of the cable.</param>
        /// <param name="catenaryFactor">The catenary factor.</param>
        internal void UpdateCalc(TimeSpan systemTime, Geographic2D geographic2D, Length elevation, Angle heading, Length zOffset,
            Length depth, Length cableLength, Scale catenaryFactor)
        {
            try
            {
                var calculationState = new CalculationState
                {
                    LastModified = TimeController.UtcFromSystem(systemTime),
                    ReferenceGeographic2D = geographic2D,
                    ReferenceElevation = elevation,
                    ReferenceHeading = heading,
                    ZOffset = zOffset,
                    Depth = depth,
                    CableLength = cableLength,
                    CatenaryFactor = catenaryFactor
                };

                // A disabled body, or one with an invalid reference position, still publishes its
                // raw inputs. Layback, effective cable length and target stay unset.
                if (!Config.IsEnabled
                    || !geographic2D.IsValid
                    || !elevation.IsValid)
                {
                    UpdateState(systemTime, calculationState);
                    return;
                }
                var geocentric3D = new Geographic3D(geographic2D, elevation);
                var toLocalCartesian = new LocalCartesian(geocentric3D,
                    Geodesy.Instance.Working.Ellipsoid);

                // The catenary factor scales the cable to its effective straight-line length. For
                // example, 100 m × 0.9 gives 90 m.
                Length trueCableLength = cableLength.Multiply(catenaryFactor.Unity);
                Length dVertical = zOffset + depth;
                calculationState.EffectiveCableLength = trueCableLength;

                // The layback is the horizontal leg of a right triangle. With 90 m of effective
                // cable, a 2 m z offset and 10 m of depth, the vertical drop is 12 m, so the
                // layback is √(8100 − 144) ≈ 89.2 m. When the drop exceeds the cable, Math.Sqrt
                // returns NaN.
                Length layback = Length.FromMetres(
                    Math.Sqrt(Math.Pow(trueCableLength.Metres, 2) - Math.Pow(dVertical.Metres, 2))
                    );

                calculationState.Layback = layback;

                // The layback is stored before this check, so the published state shows it even
                // when no target follows.
                if (!layback.IsValid)
                {
                    UpdateState(systemTime, calculationState);
                    return;
                }

                // Each branch uses this as the vertical coordinate of the target. The z offset
                // only shortens the layback and is not added to the depth here.
                Length inverseDepth = depth.Inverse();

                Geographic3D targetPosition = null;

                switch (Config.Algorithm)
                {
                    case Algorithm.Direction:

                        // Calculate relative to the reference body.

                        if (!heading.IsValid)
                        {
                            UpdateState(systemTime, calculationState);
                            return;
                        }

                        // The cosine term goes into the second Engineering3D coordinate and the
                        // sine term into the first. For example, a heading of 90° puts the whole
                        // layback into the first coordinate.
                        var xOffset = layback * Math.Cos(heading.Radians);
                        var yOffset = layback * Math.Sin(heading.Radians);

                        targetPosition = toLocalCartesian.Reverse(
                            new Engineering3D(yOffset, xOffset, inverseDepth)
                        );
                        break;

                    case Algorithm.Follow:
                    case Algorithm.Chase:

                        Tracking tracking;

                        // Calculate with tracking.
                        switch (followState)
                        {
                            // On the first tracked update the body is placed as in Direction, and
                            // both positions are saved for the next call.
                            case FollowStateUninitialized _:

                                if (!heading.IsValid)
                                {
                                    UpdateState(systemTime, calculationState);
                                    return;
                                }

                                var xOffset2 = layback * Math.Cos(heading.Radians);
                                var yOffset2 = layback * Math.Sin(heading.Radians);

                                // Just calculate the position.
                                targetPosition = toLocalCartesian.Reverse(
                                        new Engineering3D(yOffset2, xOffset2, inverseDepth)
                                   );

                                followState = new Tracking
                                {
                                    ReferencePosition = toLocalCartesian.Geographic3DOrigin,
                                    TargetPosition = targetPosition
                                };

                                break;

                            // If the requested point is invalid, no target is produced and the
                            // state stays InitializeHeading until a valid call.
                            case InitializeHeading initializeHeading:

                                if (!initializeHeading.TargetGeographic2D.IsValid)
                                    break;

                                // The requested point, taken at empty elevation, is converted into
                                // the local frame. Only its horizontal direction is kept.
                                Vector<double> initialOffset = toLocalCartesian
                                    .Forward(new Geographic3D(initializeHeading.TargetGeographic2D, Length.Empty))
                                    .ToVector();
                                initialOffset[2] = 0;
                                // For example, an offset of (30, 40) has norm 50. It becomes (0.6,
                                // 0.8) × 89.2 m ≈ (53.5, 71.4) before the depth is put back in Z.
                                initialOffset = initialOffset.Normalize(2) * layback.Metres;

                                initialOffset[2] = inverseDepth.Metres;

                                targetPosition = toLocalCartesian.Reverse(initialOffset);

                                followState = new Tracking
                                {
                                    ReferencePosition = toLocalCartesian.Geographic3DOrigin,
                                    TargetPosition = targetPosition
                                };

                                // The reported heading becomes the bearing from the reference body
                                // to the towed body, not the input heading.
                                calculationState.ReferenceHeading = Angle.Bearing(initialOffset[0], initialOffset[1]);

                                break;

                            case Tracking tracking1:

                                tracking = tracking1;

                                switch (Config.Algorithm)
                                {
                                    case Algorithm.Follow:

                                        {
                                            // Move the reference point to the origin
                                            Engineering3D referencePosition = toLocalCartesian.Forward(tracking.ReferencePosition);
                                            // The previous target minus the previous reference,
                                            // both expressed in the current frame, gives the old
                                            // offset. Reapplying it at the new origin moves the
                                            // body rigidly with the reference.
                                            Engineering3D targetOffset = toLocalCartesian
                                                .Forward(tracking.TargetPosition)
                                                .Subtract(referencePosition);

                                            // Only Z is refreshed. The horizontal distance stays
                                            // at its earlier value rather than the current
                                            // layback.
                                            targetOffset.Z = inverseDepth;

                                            targetPosition = toLocalCartesian.Reverse(targetOffset);

                                            followState = new Tracking
                                            {
                                                ReferencePosition = toLocalCartesian.Geographic3DOrigin,
                                                TargetPosition = targetPosition
                                            };

                                            calculationState.ReferenceHeading = Angle.Bearing(targetOffset.X.Metres, targetOffset.Y.Metres);

                                            break;
                                        }

                                    case Algorithm.Chase:

                                        {
                                            // The previous target is seen from the new reference
                                            // position. If the reference moved 10 m toward a body
                                            // that was 89.2 m away, the body is now about 79.2 m
                                            // away in the same direction.
                                            var xyz = toLocalCartesian.Forward(tracking.TargetPosition).ToVector();
                                            xyz[2] = 0;

                                            // The direction is kept and the distance is pulled
                                            // back to the layback, so the body is dragged along
                                            // the reference's track.
                                            var targetOffset = xyz.Normalize(2) * layback.Metres;

                                            targetOffset[2] = inverseDepth.Metres;

                                            targetPosition = toLocalCartesian.Reverse(targetOffset);

                                            followState = new Tracking
                                            {
                                                ReferencePosition = toLocalCartesian.Geographic3DOrigin,
                                                TargetPosition = targetPosition
                                            };

                                            calculationState.ReferenceHeading = Angle.Bearing(targetOffset[0], targetOffset[1]);

                                            break;
                                        }

                                    // Any other algorithm under tracking produces no target, but
                                    // the state is still published below.
                                    default:
                                        break;
                                }

                                break;

                            default:
                                break;
                        }

                        break;

                    default:
                        // This exception is caught below, so an unknown algorithm publishes no
                        // state for that call.
                        throw new ArgumentOutOfRangeException();
                }

                // Elevation and horizontal position are checked separately. A target with a valid
                // 2D position but an invalid elevation still reports its 2D position.
                if (targetPosition != null)
                {
                    if (targetPosition.Elevation.IsValid)
                        calculationState.TargetElevation = targetPosition.Elevation;
                }

                if (targetPosition != null && targetPosition.Is2DValid)
                    calculationState.TargetGeographic2D = targetPosition;

                UpdateState(systemTime, calculationState);
            }
            catch (Exception exception)
            {
                // Any failure during the calculation is only traced, and UpdateState is skipped
                // for that update.
                Trace.WriteLine(exception.Message);
            }
        }
    }
}
