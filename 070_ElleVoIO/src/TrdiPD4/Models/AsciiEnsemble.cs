/*
 * Parses one ASCII ensemble message into typed data sections and can turn it into a profile
 * section. The constructor splits the message into non-empty lines and stacks them so that each
 * Pop returns the next line in message order. It reads the flag line for time and ensemble number,
 * then passes the same stack to each section parser in turn. Each parser consumes its own lines,
 * so the order of these calls must follow the order of the sections in the message. The profile
 * section is built only on the first read of AdcpProfileSection and is then cached.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ElleVo.IO.TrdiPD4.Models
{
    public class AsciiEnsemble : NavViewCore.Observations.DataSentence
    {
        #region Members

        /// <summary>
        /// Wraps CreateVelocityProfileSection so that the conversion runs at most once per
        /// ensemble.
        /// </summary>
        private readonly Lazy<NavViewCore.Observations.AdcpProfileSection> lazyVelocityProfileSection;

        #endregion

        #region Constructors

        public AsciiEnsemble(TimeSpan systemTime, string message, byte[] data, int offset, int length)
            : base(systemTime, data, offset, length)
        {
            // The Stack constructor pushes in enumeration order, so reversing first leaves the
            // message's first line on top. Splitting on both '\r' and '\n' with RemoveEmptyEntries
            // means "\r\n" endings leave no blank lines. An empty message makes the next Pop throw
            // InvalidOperationException.
            var lines = new Stack<string>(Enumerable.Reverse(message.Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries)));

            // The first line is split on spaces, and runs of spaces produce no empty tokens.
            var flags = lines.Pop().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);

            TimeStampUtc = Flag0Info.GetFlag0Time(flags);
            EnsembleNumber = Flag0Info.GetFlag0EnsembleNumber(flags);

            // These parsers all share the stack, so moving one call shifts which lines every later
            // parser sees.
            VelocityData = AsciiEnsembleVelocityData.Parse(lines);
            CorrelationMagnitudeData = Models.CorrelationMagnitudeData.Parse(lines);
            EchoIntensityData = Models.EchoIntensityData.Parse(lines);
            PercentGoodData = Models.PercentGoodData.Parse(lines);
            StatusData = Models.StatusData.Parse(lines);
            // The leader and the external navigation take exactly one line each.
            Leader = new AsciiEnsembleLeaderData(lines.Pop());
            BottomTrack = BottomTrackData.Parse(lines);
            ExternalNavigation = new ExternalNavigationData(lines.Pop());

            lazyVelocityProfileSection = new Lazy<NavViewCore.Observations.AdcpProfileSection>(CreateVelocityProfileSection);
        }

        #endregion

        #region Public Properties

        public DateTime TimeStampUtc { get; }

        public int EnsembleNumber { get; }

        /// <summary>
        /// The header of the Ensembel that contains system prameter information.
        /// </summary>
        public AsciiEnsembleLeaderData Leader { get; }

        public EchoIntensityData EchoIntensityData { get; }

        public AsciiEnsembleVelocityData VelocityData { get; }

        public CorrelationMagnitudeData CorrelationMagnitudeData { get; }

        public PercentGoodData PercentGoodData { get; }

        public StatusData StatusData { get; }

        public BottomTrackData BottomTrack { get; set; }

        public ExternalNavigationData ExternalNavigation { get; set; }

        /// <summary>
        /// Returns null when there are no velocity layers. Otherwise it adds one depth cell per
        /// layer whose four velocities are all valid and skips the rest. Each cell keeps its layer
        /// index for depth, so skipped layers leave gaps instead of shifting depths upward.
        /// </summary>
        public NavViewCore.Observations.AdcpProfileSection CreateVelocityProfileSection()
        {
            if (!VelocityData.VelocityLayers.Any())
            {
                return null;
            }

            var depthCells = new List<NavViewCore.Observations.DepthCell>();

            // This is the centre of the first bin. With a blank of 0.5 m and a bin of 1.0 m it is
            // 1.0 m, and layer 3 sits at 1.0 + 3 × 1.0 = 4.0 m.
            var depthOffset = (float)(Leader.BlankAfterTransmit.Metres + (Leader.BinLength.Metres / 2));

            for (int depthCellIndex = 0; depthCellIndex < VelocityData.VelocityLayers.Count; depthCellIndex++)
            {
                if (!VelocityData.VelocityLayers[depthCellIndex].EastWest.IsInvalid
                    && !VelocityData.VelocityLayers[depthCellIndex].NorthSouth.IsInvalid
                    && !VelocityData.VelocityLayers[depthCellIndex].UpDown.IsInvalid
                    && !VelocityData.VelocityLayers[depthCellIndex].Error.IsInvalid)
                {
                    var velocityLayer = VelocityData.VelocityLayers[depthCellIndex];

                    var depthCell = new NavViewCore.Observations.DepthCell
                    {
                        DepthOffset = depthOffset + (depthCellIndex * (float)Leader.BinLength.Metres),
                        Vel1 = (float)velocityLayer.EastWest.MetresPerSecond,
                        Vel2 = (float)velocityLayer.NorthSouth.MetresPerSecond,
                        Vel3 = (float)velocityLayer.UpDown.MetresPerSecond,
                        Vel4 = (float)velocityLayer.Error.MetresPerSecond
                    };

                    if (CorrelationMagnitudeData != null)
                    {
                        // Per-beam extras are copied only when their layer count equals the
                        // velocity layer count, because the same index is used for both; otherwise
                        // these cell values are left unset. A missing beam value becomes 0.
                        if (CorrelationMagnitudeData.CorrelationLayers.Count == VelocityData.VelocityLayers.Count)
                        {
                            var correlationLayer = CorrelationMagnitudeData.CorrelationLayers[depthCellIndex];
                            depthCell.CM1 = correlationLayer.Beam1Correlation ?? 0;
                            depthCell.CM2 = correlationLayer.Beam2Correlation ?? 0;
                            depthCell.CM3 = correlationLayer.Beam3Correlation ?? 0;
                            depthCell.CM4 = correlationLayer.Beam4Correlation ?? 0;
                        }
                    }

                    if (EchoIntensityData != null)
                    {
                        if (EchoIntensityData.EchoIntensityLayers.Count == VelocityData.VelocityLayers.Count)
                        {
                            var echoIntensityLayer = EchoIntensityData.EchoIntensityLayers[depthCellIndex];
                            depthCell.EI1 = echoIntensityLayer.Beam1EchoIntensity ?? 0;
                            depthCell.EI2 = echoIntensityLayer.Beam2EchoIntensity ?? 0;
                            depthCell.EI3 = echoIntensityLayer.Beam3EchoIntensity ?? 0;
                            depthCell.EI4 = echoIntensityLayer.Beam4EchoIntensity ?? 0;
                        }
                    }

                    if (PercentGoodData != null)
                    {
                        if (PercentGoodData.PercentGoodLayers.Count == VelocityData.VelocityLayers.Count)
                        {
                            var percentGoodLayer = PercentGoodData.PercentGoodLayers[depthCellIndex];
                            depthCell.PG1 = percentGoodLayer.Beam1PercentGood ?? 0;
                            depthCell.PG2 = percentGoodLayer.Beam2PercentGood ?? 0;
                            depthCell.PG3 = percentGoodLayer.Beam3PercentGood ?? 0;
                            depthCell.PG4 = percentGoodLayer.Beam4PercentGood ?? 0;
                        }
                    }


                    depthCells.Add(depthCell);
                }
            }

            // The section is always labelled earth coordinates, as its velocities are east-west,
            // north-south, up-down and error, looking down, at depth 0, no matter what the leader
            // reports.
            var section = new NavViewCore.Observations.AdcpProfileSection
            {
                RecordingTime = TimeStampUtc,
                CoordinateSystem = NavViewCore.Observations.CoordinateSystemType.Earth,
                Orientation = NavViewCore.Observations.Orientation.DownFacing,
                Depth = 0,
                Heading = Leader.AverageHeading.DecimalDegrees,
                Pitch = Leader.AveragePitch.DecimalDegrees,
                Roll = Leader.AverageRoll.DecimalDegrees,
                DepthCells = depthCells
            };

            return section;
        }

        #endregion

        /// <summary>
        /// The first read runs the conversion, and later reads return the same instance, which is
        /// null when there were no layers.
        /// </summary>
        public NavViewCore.Observations.AdcpProfileSection AdcpProfileSection => lazyVelocityProfileSection.Value;

    }
}
