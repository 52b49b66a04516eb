using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Units;
using ElleVo.NavViewCore.Observations;
using Force = ElleVo.Common.Units.Force;

namespace ElleVo.IO.ImcaTelemetry.Models
{
    /// <summary>
    /// Transmitted Telemetry Report.
    /// </summary>
    /// <remarks>
    /// <para>
    /// This class holds the values available to be reported and has methods to generate the report in PIMEX format.
    /// </para>
    /// <para>
    /// The class provides a set of properties with a 'Has' prefix which can be used to select subsets of the available
    /// data to transmit.
    /// Those properties may be simple or composite. A simple property generally corresponds to a specific PIMEX sentence
    /// type or to a data field in a PIMEX sentence.
    /// A composite property combines values from several simple properties for convenience.
    /// </para>
    /// <para>
    /// The class also provides a set of report generation methods. Each report generation method uses a set of 'Has'
    /// properties to determine whether the relevant report fields should be populated.
    /// </para>
    /// </remarks>    
    class TransmitReport
    {
        #region Position Data

        /// <summary>
        /// Gets the UTC time of day.
        /// </summary>
        /// <remarks>
        /// This property defaults to <see cref="TimeSpan.Zero"/>.
        /// </remarks>
        public TimeSpan UtcTimeOfDay { get; set; } = TimeSpan.Zero;

        /// <summary>
        /// Gets the geographic 2D position.
        /// </summary>
        /// <remarks>
        /// This property defaults to <see cref="Geographic2D.Invalid"/>.
        /// </remarks>
        public Geographic2D Geographic2D { get; set; } = Geographic2D.Invalid;

        /// <summary>
        /// Latitudes and longitudes are written to seven decimal places; an invalid coordinate
        /// becomes an empty field so the comma-separated layout keeps its width.
        /// </summary>
        static string FormatLatitudeValue(Latitude latitude)
        {
            return !latitude.IsValid ? string.Empty : FormattableString.Invariant($@"{latitude.DecimalDegrees:F7}");
        }

        /// <summary>
        /// Mirrors the latitude formatter so both halves of a position always carry the same
        /// precision and the same empty-field rule.
        /// </summary>
        static string FormatLongitudeValue(Longitude longitude)
        {
            return !longitude.IsValid ? string.Empty : FormattableString.Invariant($@"{longitude.DecimalDegrees:F7}");
        }

        /// <summary>
        /// Gets the height above the ellipsoid.
        /// </summary>
        /// <remarks>
        /// This property defaults to <see cref="Length.Invalid"/>.
        /// </remarks>
        public Length Height { get; set; } = Length.Invalid;

        /// <summary>
        /// Gets the estimated standard deviation of the geographic 2D position.
        /// </summary>
        /// <remarks>
        /// This property defaults to <see cref="Length.Invalid"/>.
        /// </remarks>
        public Length PositionStdDev { get; set; } = Length.Invalid;

        /// <summary>
        /// Gets the source from which the position is derived.
        /// </summary>
        public PositionSource PositionSource { get; set; }

        /// <summary>
        /// Gets the status of the position.
        /// </summary>
        public PositionStatus PositionStatus { get; set; }

        /// <summary>
        /// Returns true if the report contains position-related data.
        /// </summary>
        public bool HasPosition => Geographic2D.IsValid;

        #endregion Position Data

        #region Stationing Data

        /// <summary>
        /// Gets the line name.
        /// </summary>
        /// <remarks>
        /// This property defaults to <see cref="string.Empty"/>.
        /// </remarks>
        public string LineName { get; set; } = string.Empty;

        /// <summary>
        /// Gets the chainage.
        /// </summary>
        /// <remarks>
        /// This property defaults to <see cref="Length.Invalid"/>.
        /// </remarks>
        public Length Kp { get; set; } = Length.Invalid;

        /// <summary>
        /// Gets the cross-track distance.
        /// </summary>
        /// <remarks>
        /// This property defaults to <see cref="Length.Invalid"/>.
        /// </remarks>
        public Length Dcc { get; set; } = Length.Invalid;

        /// <summary>
        /// Returns true if the report contains stationing-related data.
        /// </summary>
        public bool HasStationing => Kp.IsValid && Dcc.IsValid;

        #endregion Stationing Data

        #region Heading Data

        /// <summary>
        /// Gets the heading.
        /// </summary>
        /// <remarks>
        /// This property defaults to <see cref="Angle.Invalid"/>.
        /// </remarks>
        public Angle Heading { get; set; } = Angle.Invalid;

        /// <summary>
        /// Returns true if the report contains heading-related data.
        /// </summary>
        public bool HasHeading => Heading.IsValid;

        #endregion Heading Data

        #region Attitude Data

        /// <summary>
        /// Gets the pitch of the streamer head or similar body.
        /// </summary>
        /// <remarks>
        /// This property defaults to <see cref="Angle.Invalid"/>.
        /// </remarks>
        public Angle Pitch { get; set; } = Angle.Invalid;

        /// <summary>
        /// Gets the roll of the streamer head or similar body.
        /// </summary>
        /// <remarks>
        /// This property defaults to <see cref="Angle.Invalid"/>.
        /// </remarks>
        public Angle Roll { get; set; } = Angle.Invalid;

        /// <summary>
        /// Returns true if the report contains attitude-related data.
        /// </summary>
        public bool HasAttitude => Pitch.IsValid && Roll.IsValid;

        #endregion Attitude Data

        #region Bathymetry Data

        /// <summary>
        /// Gets the vertical distance between the body and sea-bed.
        /// </summary>
        /// <remarks>
        /// This property defaults to <see cref="ElleVo.Common.Units.Length.Invalid"/>.
        /// </remarks>
        public Length BathyDepth { get; set; } = Length.Invalid;

        /// <summary>
        /// Gets the vertical distance between the body and the water surface.
        /// </summary>
        /// <remarks>
        /// This property defaults to <see cref="ElleVo.Common.Units.Length.Invalid"/>.
        /// </remarks>
        public Length BathyAltitude { get; set; } = Length.Invalid;

        /// <summary>
        /// Returns true if the report contains bathymetry-related data.
        /// </summary>
        public bool HasBathy => BathyDepth.IsValid || BathyAltitude.IsValid;

        #endregion Bathymetry Data

        #region Burial Data

        /// <summary>
        /// Gets the burial depth.
        /// </summary>
        /// <remarks>
        /// This property defaults to <see cref="ElleVo.Common.Units.Length.Invalid"/>.
        /// </remarks>
        public Length Burial { get; set; } = Length.Invalid;

        /// <summary>
        /// Returns true if the report contains burial-related data.
        /// </summary>
        public bool HasBurial => Burial.IsValid;

        #endregion Burial Data

        #region Acoustic Navigation Data

        /// <summary>
        /// Gets the beacon ID.
        /// </summary>
        public string BeaconId { get; set; } = string.Empty;

        /// <summary>
        /// Gets the number of LBL ranges used in the solution.
        /// </summary>
        public int LblNumberOfRanges { get; set; }

        /// <summary>
        /// Gets the estimated standard deviation of the residual range errors.
        /// </summary>
        /// <remarks>
        /// This property defaults to <see cref="ElleVo.Common.Units.Length.Invalid"/>.
        /// </remarks>
        public Length AcousticStdDev { get; set; } = Length.Invalid;

        /// <summary>
        /// Gets the residual computed using the best-fit position estimate.
        /// </summary>
        /// <remarks>
        /// This property defaults to <see cref="ElleVo.Common.Units.Length.Invalid"/>.
        /// </remarks>
        public Length AcousticRms { get; set; } = Length.Invalid;

        /// <summary>
        /// Returns true if the report contains acoustic navigation-related data.
        /// </summary>
        public bool HasAcoustics => !string.IsNullOrWhiteSpace(BeaconId);

        #endregion Acoustic Navigation Data

        #region Towline Data

        /// <summary>
        /// Gets the tension in the towline.
        /// </summary>
        /// <remarks>
        /// This property defaults to <see cref="ElleVo.Common.Units.Force.Invalid"/>.
        /// </remarks>
        public Force Tension { get; set; } = Force.Invalid;

        /// <summary>
        /// Returns true if the report contains towline-related data.
        /// </summary>
        public bool HasTowTension => Tension.IsValid;

        #endregion Towline Data

        #region Message Data

        /// <summary>
        /// Gets the purpose of the transmitted message report.
        /// </summary>
        public MessagePurpose MessagePurpose { get; set; }

        /// <summary>
        /// Gets the message to transmit.
        /// </summary>
        /// <remarks>
        /// This property defaults to <see cref="string.Empty"/>.
        /// </remarks>
        public string Message { get; set; } = string.Empty;

        /// <summary>
        /// Returns true if the report contains message-related data.
        /// </summary>
        public bool HasMessage => !string.IsNullOrWhiteSpace(Message);

        #endregion Message Data

        #region Auxiliary Data

        /// <summary>
        /// Gets the telemetry report descriptor.
        /// </summary>
        /// <remarks>
        /// This property defaults to <see cref="string.Empty"/>.
        /// </remarks>
        public string Descriptor { get; set; } = string.Empty;

        /// <summary>
        /// Gets the unstructured auxiliary tagged data.
        /// </summary>
        List<string> aux => null;

        /// <summary>
        /// Returns true if the report contains generic auxiliary data.
        /// </summary>
        public bool HasAuxiliary => aux != null && aux.Any();

        #endregion Auxiliary Data

        #region Anchor Spread Data

        /// <summary>
        /// Gets the active anchor spread data.
        /// </summary>
        public IReadOnlyList<AnchorData> ActiveAnchorSpread { get; set; }

        /// <summary>
        /// Gets the proposed anchor spread data.
        /// </summary>
        public IReadOnlyList<AnchorData> ProposedAnchorSpread { get; set; }

        /// <summary>
        /// Returns true if the report contains active anchor spread data.
        /// </summary>
        public bool HasActiveAnchorSpread => ActiveAnchorSpread != null && ActiveAnchorSpread.Any();

        /// <summary>
        /// Returns true if the report contains proposed anchor spread data.
        /// </summary>
        public bool HasProposedAnchorSpread => ProposedAnchorSpread != null && ProposedAnchorSpread.Any();

        /// <summary>
        /// One anchor becomes four fields: id, latitude, longitude and the numeric status. For
        /// example, id 3 at 57.1234567, 1.7654321 with status 2 gives "3,57.1234567,1.7654321,2".
        /// An invalid coordinate leaves its field empty, but the commas stay.
        /// </summary>
        static string FormatAnchorData(AnchorData anchor)
        {
            return
                $"{anchor.Id}," +
                $"{FormatLatitudeValue(anchor.Latitude)}," +
                $"{FormatLongitudeValue(anchor.Longitude)}," +
                $"{(int)anchor.Status}";
        }

        #endregion Anchor Spread Data

        #region Output

        /// <summary>
        /// The time is written as hours, minutes, seconds and milliseconds with a literal dot. For
        /// example, 13:05:09.250 becomes "130509.250". The days component of the TimeSpan is not
        /// part of this format.
        /// </summary>
        string FormatTimeOfDay => $@"{UtcTimeOfDay:hhmmss\.fff}";
        string FormatLatitude => FormatLatitudeValue(Geographic2D.Lat);
        string FormatLongitude => FormatLongitudeValue(Geographic2D.Lon);
        /// <summary>
        /// Lengths are written in metres to three decimals, which is millimetre resolution. An
        /// invalid value becomes an empty field rather than removing the field.
        /// </summary>
        string FormatHeight => !Height.IsValid ? string.Empty : FormattableString.Invariant($@"{Height.Metres:F3}");
        string FormatPositionStdDev => !PositionStdDev.IsValid ? string.Empty : FormattableString.Invariant($@"{PositionStdDev.Metres:F3}");
        /// <summary>
        /// Enums are sent as their underlying integer values, so reordering or renumbering
        /// PositionSource or PositionStatus changes what goes on the wire.
        /// </summary>
        string FormatPositionSource => $@"{(int)PositionSource}";
        string FormatPositionStatus => $@"{(int)PositionStatus}";
        /// <summary>
        /// The position block is always six fields in a fixed order. Optional parts are left empty
        /// rather than dropped, so receivers can parse the fields by position.
        /// </summary>
        string FormatPosition => FormatLatitude + @"," + FormatLongitude + @"," + FormatHeight + @"," + FormatPositionStdDev + @"," + FormatPositionSource + @"," + FormatPositionStatus;

        string FormatKp => !Kp.IsValid ? string.Empty : FormattableString.Invariant($@"{Kp.Metres:F3}");
        string FormatDcc => !Dcc.IsValid ? string.Empty : FormattableString.Invariant($@"{Dcc.Metres:F3}");
        /// <summary>
        /// LineName is written as-is, so a comma inside it would shift every field that follows it.
        /// </summary>
        string FormatStationing => LineName + @"," + FormatKp + @"," + FormatDcc;

        /// <summary>
        /// Angles are written in decimal degrees to two decimals.
        /// </summary>
        string FormatHeading => !Heading.IsValid ? string.Empty : FormattableString.Invariant($@"{Heading.DecimalDegrees:F2}");

        string FormatPitch => !Pitch.IsValid ? string.Empty : FormattableString.Invariant($@"{Pitch.DecimalDegrees:F2}");
        string FormatRoll => !Roll.IsValid ? string.Empty : FormattableString.Invariant($@"{Roll.DecimalDegrees:F2}");
        string FormatAttitude => FormatPitch + @"," + FormatRoll;

        string FormatBathyDepth => !BathyDepth.IsValid ? string.Empty : FormattableString.Invariant($@"{BathyDepth.Metres:F3}");
        string FormatBathyAltitude => !BathyAltitude.IsValid ? string.Empty : FormattableString.Invariant($@"{BathyAltitude.Metres:F3}");
        string FormatBathymetry => FormatBathyDepth + @"," + FormatBathyAltitude;

        string FormatBurial => !Burial.IsValid ? string.Empty : FormattableString.Invariant($@"{Burial.Metres:F3}");

        string FormatAcousticStdDev => !AcousticStdDev.IsValid ? string.Empty : FormattableString.Invariant($@"{AcousticStdDev.Metres:F3}");
        string FormatAcousticRms => !AcousticRms.IsValid ? string.Empty : FormattableString.Invariant($@"{AcousticRms.Metres:F3}");

        /// <summary>
        /// The range count is always written, even when zero, because it is a plain int with no
        /// invalid state.
        /// </summary>
        string FormatAcoustic => $@"{BeaconId},{LblNumberOfRanges},{FormatAcousticStdDev},{FormatAcousticRms}";

        /// <summary>
        /// Tension is sent in kilonewtons, not newtons.
        /// </summary>
        string FormatTension => !Tension.IsValid ? string.Empty : FormattableString.Invariant($@"{Tension.KiloNewtons:F3}");

        /// <summary>
        /// The message text is appended raw; any comma in it adds fields to the sentence.
        /// </summary>
        string FormatMessage => $@"{(int)MessagePurpose},{Message}";

        /// <summary>
        /// The item count comes first so a receiver knows how many trailing fields belong to the
        /// auxiliary block.
        /// </summary>
        string FormatAuxiliary => $@"{aux.Count}," + string.Join(@",", aux);

        /// <summary>
        /// Each letter flags a block that is present. The letters must be appended in the same
        /// order that FormatReport appends the blocks, because the identifier string is the only
        /// thing that tells a receiver which blocks follow. For example, position plus heading
        /// gives "PH".
        /// </summary>
        string FormatIdentifiers()
        {
            var sb = new StringBuilder();
            if (HasPosition) sb.Append(@"P");
            if (HasStationing) sb.Append(@"K");
            if (HasHeading) sb.Append(@"H");
            if (HasAttitude) sb.Append(@"R");
            if (HasBathy) sb.Append(@"D");
            if (HasBurial) sb.Append(@"B");
            if (HasAcoustics) sb.Append(@"A");
            if (HasTowTension) sb.Append(@"T");
            if (HasMessage) sb.Append(@"M");
            if (HasAuxiliary) sb.Append(@"X");
            return sb.ToString();
        }

        /// <summary>
        /// Formats a telemetry report, or returns NULL.
        /// </summary>
        public string FormatReport()
        {
            var identifiers = FormatIdentifiers();
            // An empty identifier string means there is no telemetry block to send, so the anchor
            // spread reports are tried instead. A report that has telemetry never emits anchor
            // data in the same call.
            if (!string.IsNullOrEmpty(identifiers))
            {
                var sb = new StringBuilder(@"$4DTEL,");
                sb.Append(identifiers);
                sb.Append(@",");
                sb.Append(Descriptor);
                sb.Append(@",");
                // The descriptor and time are always sent, even when only one block is present.
                sb.Append(FormatTimeOfDay);

                // Every block below is added only when its Has flag is set, and in the same order
                // as the identifier letters.
                if (HasPosition)
                {
                    sb.Append(@",");
                    sb.Append(FormatPosition);
                }

                if (HasStationing)
                {
                    sb.Append(@",");
                    sb.Append(FormatStationing);
                }

                if (HasHeading)
                {
                    sb.Append(@",");
                    sb.Append(FormatHeading);
                }

                if (HasAttitude)
                {
                    sb.Append(@",");
                    sb.Append(FormatAttitude);
                }

                if (HasBathy)
                {
                    sb.Append(@",");
                    sb.Append(FormatBathymetry);
                }

                if (HasBurial)
                {
                    sb.Append(@",");
                    sb.Append(FormatBurial);
                }

                if (HasAcoustics)
                {
                    sb.Append(@",");
                    sb.Append(FormatAcoustic);
                }

                if (HasTowTension)
                {
                    sb.Append(@",");
                    sb.Append(FormatTension);
                }

                if (HasMessage)
                {
                    sb.Append(@",");
                    sb.Append(FormatMessage);
                }

                if (HasAuxiliary)
                {
                    sb.Append(@",");
                    sb.Append(FormatAuxiliary);
                }

                // NMEA framing needs the checksum to cover everything after the '$', and each
                // sentence must end with CR LF.
                return NmeaSentence.AppendChecksum(sb.ToString()) + "\r\n";
            }

            // Active spread takes priority over proposed; at most one anchor sentence is produced
            // per call.
            if (HasActiveAnchorSpread)
            {
                return NmeaSentence.AppendChecksum(FormatActiveAnchorSpreadReport()) + "\r\n";
            }

            if (HasProposedAnchorSpread)
            {
                return NmeaSentence.AppendChecksum(FormatProposedAnchorSpreadReport()) + "\r\n";
            }

            // Null, not an empty string, signals that there is nothing to transmit.
            return null;
        }

        /// <summary>
        /// Formats an anchor spread report, or returns NULL.
        /// </summary>
        public string FormatAnchorSpreadReport(IReadOnlyList<AnchorData> anchors, bool isActive)
        {
            // A null or empty list gives null, so callers never send an anchor sentence with zero
            // entries.
            if (anchors == null || anchors.Count == 0)
            {
                return null;
            }

            var sb = new StringBuilder(@"$4DANC,");
            sb.Append(Descriptor);
            sb.Append(@",");
            sb.Append(FormatTimeOfDay);
            // The flag is 1 for the active spread and 0 for the proposed spread. The anchor count
            // follows it, so receivers can size the repeated four-field anchor groups.
            sb.Append(@"," + (isActive ? @"1" : @"0") + @",");
            sb.Append(anchors.Count + @",");
            sb.Append(string.Join(@",", anchors.Select(FormatAnchorData)));
            return sb.ToString();
        }

        /// <summary>
        /// Formats an Active anchor spread report, or returns NULL.
        /// </summary>
        public string FormatActiveAnchorSpreadReport()
        {
            return FormatAnchorSpreadReport(ActiveAnchorSpread, true);
        }

        /// <summary>
        /// Formats a Proposed anchor spread report, or returns NULL.
        /// </summary>
        public string FormatProposedAnchorSpreadReport()
        {
            return FormatAnchorSpreadReport(ProposedAnchorSpread, false);
        }

        #endregion Output
    }
}
