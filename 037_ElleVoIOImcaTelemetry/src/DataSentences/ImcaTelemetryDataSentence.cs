/*
 * Parses one comma-split IMCA telemetry sentence into typed survey values and turns them into
 * observations for publishing. The field-array constructor first resets the values through
 * InitializeMembers to invalid, unspecified or empty defaults. It then reads the message-type
 * letters, descriptor and time from fixed positions, and walks the letters in order, each letter
 * consuming a fixed-width block of the fields that follow. Values a block cannot parse keep their
 * defaults, so the Create*Observation methods, which also check the CanPublish flags, return null
 * for them. The Has*Changed methods and UpdateMessageField compare or merge two parsed sentences,
 * and the static helpers classify or label a raw sentence before it is parsed.
 */
using System;
using System.Globalization;

using ElleVo.Common.Time;
using ElleVo.Common.Units;
using ElleVo.IO.ImcaTelemetry.Models;
using ElleVo.IO.ImcaTelemetry.ViewModels;
using ElleVo.NavViewCore.Observations;
using ElleVo.NavViewCore.Observations.ViewModels;

namespace ElleVo.IO.ImcaTelemetry.DataSentences
{
    /// <summary>
    /// An ImcaMessage can be formatted as:
    ///     ddHHMMSS.SSS = message time in day, hours, minutes, seconds and milliseconds.
    ///     ?ANC,004,HHMMSS.SS, ddHHMMSS.SSS, MessageType, ... where the ? designator is designated by the
    ///         transponder manufacturer and the 3-digit field is the number of sentences contained
    ///         in the body of the message (not including the timing sentences and possibly
    ///         not counting instances where there are empty fields - can't truly tell).
    ///     $IMTEL,HHMMSS.SS, ddHHMMSS.SSS, MessageType, ... 
    ///
    /// </summary>
    public class ImcaTelemetryDataSentence : NmeaSentence
    {
        /// <summary>
        /// UTC date-time built from the sentence's time of day; it stays DateTime.MinValue when
        /// only the TimeSpan constructor runs.
        /// </summary>
        DateTime   thisMessageDateTime;

        /// <summary>
        /// These publish flags default to true in InitializeMembers; the Create*Observation methods
        /// read them through their properties.
        /// </summary>
        bool       canPublishPositionData;
        bool       canPublishHeadingData;
        bool       canPublishElevationData;
        bool       canPublishAttitudeData;
        bool       canPublishTowTensionData;

        /// <summary>
        /// Produces an instance with every parsed value at its invalid or empty default; the
        /// field-array constructor chains here first so those defaults remain for anything the
        /// sentence leaves out.
        /// </summary>
        public ImcaTelemetryDataSentence( TimeSpan systemTime )
        : base( systemTime )
        {
            InitializeMembers();
        }

        /// <summary>
        /// Reads split[1] as the message-type letters, split[2] as the descriptor and split[3] as
        /// the time, with data blocks starting at index 4. Fewer than four fields, or a non-numeric
        /// hour, minute or second in a time field longer than five characters, throws to the caller
        /// because those steps run outside the try blocks. Once block parsing starts, failures are
        /// swallowed and parsing either skips a value or stops.
        /// </summary>
        public ImcaTelemetryDataSentence( TimeSpan systemTime, string[] split ) : this( systemTime )
        {
            // Index of the next unread field; each letter advances it by its block width so the
            // next letter starts where the previous block ended.
            int read = 0;

            // Check the number of fields parsed from the raw sentence string.
            //
            if ( split.Length < 4 ) { throw new ArgumentOutOfRangeException(); }

            // Get the data.
            //
            Descriptor   = split[2];
            MessageTypes = split[1];

            // Six or more characters are read as HHMMSS with an optional fraction, so "123456.50"
            // gives 12 h, 34 min, 56 s and 500 ms; shorter or empty text leaves the time at zero.
            if ( split[3].Length > 5 )
            {
                int hours = int.Parse( split[3].Substring( 0, 2 ) );
                int minutes = int.Parse( split[3].Substring( 2, 2 ) );

                // Invariant culture keeps "." as the decimal separator whatever the system locale;
                // whole seconds and milliseconds are split apart because the TimeSpan constructor
                // takes them separately.
                double seconds = double.Parse( split[3].Substring( 4 ), CultureInfo.InvariantCulture );
                int uptoSecs = (int)seconds;

                double fractionalSecs = seconds - uptoSecs;
                // The cast truncates, so digits below a millisecond are dropped rather than
                // rounded.
                int millisecs = (int) (fractionalSecs * 1000.0);

                ImcaMessageTime = new TimeSpan( 0, hours, minutes, uptoSecs, millisecs );
            }
            else
            {
                ImcaMessageTime = TimeSpan.FromSeconds( 0 );
            }

            // ThisMessageTime and HasMessageTimeChanged use this date-time rather than the bare
            // time of day.
            thisMessageDateTime = TimeController.UtcDateTimeFromUtcTimeOfDay( ImcaMessageTime );

            read = 4;

            //
            // Get the data in the same order as indicated by the message types.
            //
            double dValue = 0;
            double dValue2 = 0;
            int iValue = 0;

            // An ArgumentOutOfRangeException from a block's field-count check lands in the outer
            // catch, ending parsing with whatever earlier blocks already set.
            try
            {
                // Letter order decides field order: with "PH", P reads split[4] through split[9],
                // leaving read at 10, and H then reads split[10], leaving read at 11.
                foreach ( char ch in MessageTypes )
                {
                    switch ( ch )
                    {
                        case 'P':
                            // The P block is six fields: latitude, longitude, height, position
                            // standard deviation, source code and status code.
                            if ( split.Length < read + 6 ) { throw new ArgumentOutOfRangeException(); }
                            try
                            {
                                // Latitude and longitude are set only as a pair; if either is
                                // empty or unparsable both stay invalid.
                                if ( split[read].Length > 0 && double.TryParse( split[read], NumberStyles.Float, CultureInfo.InvariantCulture, out dValue ) &&
                                     split[read+1].Length > 0 && double.TryParse( split[read+1], NumberStyles.Float, CultureInfo.InvariantCulture, out dValue2 ) )
                                {
                                    Latitude = Latitude.FromDegrees( dValue );
                                    Longitude = Longitude.FromDegrees( dValue2 );
                                }

                                if ( split[read+2].Length > 0 && double.TryParse( split[read+2], NumberStyles.Float, CultureInfo.InvariantCulture, out dValue ) )
                                {
                                    // Height, like the other length fields here, is taken in
                                    // metres.
                                    Height = Length.FromMetres( dValue );
                                }

                                if ( split[read+3].Length > 0 && double.TryParse( split[read+3], NumberStyles.Float, CultureInfo.InvariantCulture, out dValue ) )
                                {
                                    PositionStdDev = Length.FromMetres( dValue );
                                }

                                if ( split[read+4].Length > 0 && int.TryParse( split[read+4], out iValue ) )
                                {
                                    // Any integer is cast, including values outside the enum's
                                    // named members; PositionSourceToString maps those to
                                    // "Unspecified".
                                    PositionSource = ( PositionSource )iValue;
                                }

                                if ( split[read+5].Length > 0 && int.TryParse( split[read+5], out iValue ) )
                                {
                                    PositionStatus = ( PositionStatus )iValue;
                                }
                            }
                            catch { } // Do nothing - some devices mess up the sentence format.
                            // read advances after the inner catch, so a block that fails partway
                            // still consumes its full width and later blocks stay aligned.
                            read += 6;
                            break;
                        case 'K':
                            // The K block is line name, Kp and Dcc; an empty line name becomes
                            // "N/A" rather than staying empty.
                            if ( split.Length < read + 3 ) { throw new ArgumentOutOfRangeException(); }
                            try
                            {   
                                LineName = split[read].Length > 0 ? split[read] : "N/A";
                                if ( split[read+1].Length > 0 && double.TryParse( split[read+1], NumberStyles.Float, CultureInfo.InvariantCulture, out dValue ) )
                                {
                                    Kp = Length.FromMetres( dValue );
                                }

                                if ( split[read+2].Length > 0 && double.TryParse( split[read+2], NumberStyles.Float, CultureInfo.InvariantCulture, out dValue ) )
                                {
                                    Dcc = Length.FromMetres( dValue );
                                }
                            }
                            catch { } // Do nothing - some devices mess up the sentence format.
                            read += 3;
                            break;
                        case 'H':
                            // The H block is a single heading field in degrees.
                            if ( split.Length < read + 1 ) { throw new ArgumentOutOfRangeException(); }
                            try
                            {   
                                if ( split[read].Length > 0 && double.TryParse( split[read], NumberStyles.Float, CultureInfo.InvariantCulture, out dValue ) )
                                {
                                    Heading = Angle.FromDegrees( dValue );
                                }
                            }
                            catch { } // Do nothing - some devices mess up the sentence format.
                            read++;
                            break;
                        case 'R':
                            // The R block is pitch then roll; each is set on its own, but
                            // CreatePitchRollObservation needs both valid.
                            if ( split.Length < read + 2 ) { throw new ArgumentOutOfRangeException(); }
                            try
                            {
                                if ( split[read].Length > 0 && double.TryParse( split[read], NumberStyles.Float, CultureInfo.InvariantCulture, out dValue ) )
                                {
                                    Pitch = Angle.FromDegrees( dValue );
                                }

                                if ( split[read+1].Length > 0 && double.TryParse( split[read+1], NumberStyles.Float, CultureInfo.InvariantCulture, out dValue ) )
                                {
                                    Roll = Angle.FromDegrees( dValue );
                                }
                            }
                            catch { } // Do nothing - some devices mess up the sentence format.
                            read += 2;
                            break;
                        case 'D':
                            // The D block is depth then altitude, which feed the bathy depth and
                            // bathy altitude observations.
                            if ( split.Length < read + 2 ) { throw new ArgumentOutOfRangeException(); }
                            try
                            {
                                if ( split[read].Length > 0 && double.TryParse( split[read], NumberStyles.Float, CultureInfo.InvariantCulture, out dValue ) )
                                {
                                    Depth = Length.FromMetres( dValue );
                                }

                                if ( split[read+1].Length > 0 && double.TryParse( split[read+1], NumberStyles.Float, CultureInfo.InvariantCulture, out dValue ) )
                                {
                                    Altitude = Length.FromMetres( dValue );
                                }
                            }
                            catch { } // Do nothing - some devices mess up the sentence format.
                            read += 2;
                            break;
                        case 'B':
                            // The B block is a single burial depth field.
                            if ( split.Length < read + 1 ) { throw new ArgumentOutOfRangeException(); }
                            try
                            {   
                                if ( split[read].Length > 0 && double.TryParse( split[read], NumberStyles.Float, CultureInfo.InvariantCulture, out dValue ) )
                                {
                                    BurialDepth = Length.FromMetres( dValue );
                                }
                            }
                            catch { } // Do nothing - some devices mess up the sentence format.
                            read++;
                            break;
                        case 'A':
                            // The A block is beacon id, number of ranges, standard deviation and
                            // RMS; an empty id becomes "N/A".
                            if ( split.Length < read + 4 ) { throw new ArgumentOutOfRangeException(); }
                            try
                            {   
                                AcousticBeaconId = split[read].Length > 0 ? split[read] : "N/A";
                                if ( split[read+1].Length > 0 && int.TryParse( split[read+1], out iValue ) )
                                {
                                    AcousticNumberOfRanges = iValue;
                                }

                                if ( split[read+2].Length > 0 && double.TryParse( split[read+2], NumberStyles.Float, CultureInfo.InvariantCulture, out dValue ) )
                                {
                                    AcousticStdDev = Length.FromMetres( dValue );
                                }

                                if ( split[read+3].Length > 0 && double.TryParse( split[read+3], NumberStyles.Float, CultureInfo.InvariantCulture, out dValue ) )
                                {
                                    AcousticRms = Length.FromMetres( dValue );
                                }
                            }
                            catch { } // Do nothing - some devices mess up the sentence format.
                            read += 4;
                            break;
                        case 'T':
                            if ( split.Length < read + 1 ) { throw new ArgumentOutOfRangeException(); }
                            try
                            {
                                if ( split[read].Length > 0 && double.TryParse( split[read], NumberStyles.Float, CultureInfo.InvariantCulture, out dValue ) )
                                {
                                    // The parsed number is taken as kilonewtons.
                                    TowTension = Force.FromKiloNewton( dValue );
                                }
                            }
                            catch { } // Do nothing - some devices mess up the sentence format.
                            read++;
                            break;
                        case 'M':
                            // The M block is a purpose code followed by the message text; empty
                            // text becomes "Empty".
                            if ( split.Length < read + 2 ) { throw new ArgumentOutOfRangeException(); }
                            try
                            {
                                // Account for the case where this field is present and empty.
                                if ( split[read].Length > 0 && int.TryParse( split[read], out iValue ) )
                                {
                                    MessagePurpose = ( MessagePurpose )iValue;
                                }
                                Message = split[read+1].Length > 0 ? split[read+1] : "Empty";
                                // Stamping MessageTime is what makes HasMessageField true, so a
                                // message block in a sentence timed at 00:00:00 still reads as
                                // having no message.
                                MessageTime = ImcaMessageTime;
                            }
                            catch { } // Do nothing - some devices mess up the sentence format.
                            read += 2;
                            break;
                        case 'X':
                            // The X block is a count n followed by n strings: "2,a,b" stores
                            // ["a","b"] and advances read by 3, while a count of zero or less
                            // stores an empty array and advances by 1.
                            if ( split.Length < read + 2 ) { throw new ArgumentOutOfRangeException(); }
                            try
                            {
                                if ( split[read].Length > 0 && int.TryParse( split[read], out iValue ) )
                                {
                                    var result = new System.Collections.Generic.List<string>();
                                    for ( int i = 1; i <= iValue; i++ )
                                    {
                                        // If the count exceeds the fields left, this indexing
                                        // throws and the catch below returns, so
                                        // AuxiliaryDataStrings keeps its previous value.
                                        string data = split[read+i];
                                        result.Add( data );
                                    }

                                    // InitializeMembers does not set AuxiliaryDataStrings, so it
                                    // stays null unless an X block completes.
                                    AuxiliaryDataStrings = result.ToArray();
                                    read += 1 + result.Count;
                                }
                                else
                                {
                                    // Parsing stops at an X block whose count is empty or
                                    // unparsable; any letters after X are ignored.
                                    return; // field indicating the no. string length is empty - don't know how to process aux data!
                                }
                            }
                            catch
                            {
                                return;
                            }
                            // A successful X block advances read past the count and its
                            // auxiliary fields.
                            break;
                        // Unknown letters consume no fields, so the next letter reads from the
                        // same position.
                        default:
                            break;
                    }
                }
            }
            catch { } // Do nothing - some devices mess up the sentence format.
        }

        /// <summary>
        /// Only the field-array constructor sets this value.
        /// </summary>
        public DateTime         ThisMessageTime     { get { return thisMessageDateTime; } }

        /// <summary>
        /// The setter compares before assigning, which gives the same result as a plain assignment;
        /// the four flags below work the same way.
        /// </summary>
        public bool CanPublishPositionData 
        { 
            get { return canPublishPositionData; } 
            set 
            { 
                if ( value != canPublishPositionData )
                {
                    canPublishPositionData = value;
                }
            }
        }

        public bool CanPublishHeadingData
        {
            get { return canPublishHeadingData; }
            set
            {
                if ( value != canPublishHeadingData )
                {
                    canPublishHeadingData = value;
                }
            }
        }

        public bool CanPublishElevationData
        {
            get { return canPublishElevationData; }
            set
            {
                if ( value != canPublishElevationData )
                {
                    canPublishElevationData = value;
                }
            }
        }

        public bool CanPublishAttitudeData
        {
            get { return canPublishAttitudeData; }
            set
            {
                if ( value != canPublishAttitudeData )
                {
                    canPublishAttitudeData = value;
                }
            }
        }

        public bool CanPublishTowTensionData
        {
            get { return canPublishTowTensionData; }
            set
            {
                if ( value != canPublishTowTensionData )
                {
                    canPublishTowTensionData = value;
                }
            }
        }

        /// <summary>
        /// These three flags are auto-properties but also default to true through
        /// InitializeMembers.
        /// </summary>
        public bool CanPublishBathyDepthData { get; set; }

        public bool CanPublishBathyAltitudeData { get; set; }

        public bool CanPublishBurialData { get; set; }

        /// <summary>
        /// Setters are protected, so values change only through parsing, InitializeMembers,
        /// UpdateMessageField or subclasses.
        /// </summary>
        public string            MessageTypes        { get; protected set; }
        public string            Descriptor          { get; protected set; }
        public TimeSpan          ImcaMessageTime     { get; protected set; }

        public Latitude          Latitude            { get; protected set; }
        public Longitude         Longitude           { get; protected set; }
        public Length            Height              { get; protected set; }
        public Length            PositionStdDev      { get; protected set; }
        public PositionSource    PositionSource      { get; protected set; }
        public PositionStatus    PositionStatus      { get; protected set; }

        public string            LineName            { get; protected set; }
        public Length            Kp                  { get; protected set; }
        public Length            Dcc                 { get; protected set; }
        public Angle             Heading             { get; protected set; }
        public Angle             Pitch               { get; protected set; }
        public Angle             Roll                { get; protected set; }
        public Length            Depth               { get; protected set; }
        public Length            Altitude            { get; protected set; }
        public Length            BurialDepth         { get; protected set; }

        public string            AcousticBeaconId    { get; protected set; }
        public int               AcousticNumberOfRanges{ get; protected set; }
        public Length            AcousticStdDev      { get; protected set; }
        public Length            AcousticRms         { get; protected set; }

        public Force             TowTension          { get; protected set; }

        public string[]          AuxiliaryDataStrings { get; protected set; }

        public MessagePurpose    MessagePurpose      { get; protected set; }
        public string            Message             { get; protected set; }
        public TimeSpan          MessageTime         { get; protected set; }

        /// <summary>
        /// Each read builds a new view model around this instance; none is cached.
        /// </summary>
        public override DataSentenceViewModel ViewModel
        {
            get
            {
                return new ImcaTelemetryDataSentenceViewModel( this );
            }
        }

        /// <summary>
        /// Gives every parsed value an Invalid, Unspecified, empty or zero starting point so the
        /// Create methods can tell which fields the sentence lacked.
        /// </summary>
        void InitializeMembers()
        {
            MessageTypes = string.Empty;
            Descriptor = string.Empty;
            ImcaMessageTime = TimeSpan.FromSeconds( 0 );

            Latitude = Latitude.Invalid;
            Longitude = Longitude.Invalid;
            Height = Length.Invalid;
            PositionStdDev = Length.Invalid;
            PositionSource = PositionSource.Unspecified;
            PositionStatus = PositionStatus.Unspecified;

            LineName = string.Empty;
            Kp = Length.Invalid;
            Dcc = Length.Invalid;
            Heading = Angle.Invalid;
            Pitch = Angle.Invalid;
            Roll = Angle.Invalid;
            Depth = Length.Invalid;
            Altitude = Length.Invalid;
            BurialDepth = Length.Invalid;

            AcousticBeaconId = string.Empty;
            AcousticNumberOfRanges = 0;
            AcousticStdDev = Length.Invalid;
            AcousticRms = Length.Invalid;

            TowTension = Force.Invalid;
            
            MessagePurpose = MessagePurpose.Unspecified;
            Message = string.Empty;
            MessageTime = TimeSpan.FromSeconds( 0 );

            // MinValue marks that no time has been parsed until the field-array constructor
            // overwrites it.
            thisMessageDateTime = DateTime.MinValue;

            canPublishPositionData = true;
            canPublishHeadingData = true;
            canPublishElevationData = true;
            canPublishAttitudeData = true;
            canPublishTowTensionData = true;
            CanPublishBathyDepthData = true;
            CanPublishBathyAltitudeData = true;
            CanPublishBurialData = true;
        }

        /// <summary>
        /// Falls through to "Unspecified" for any code outside the listed members, such as a cast
        /// integer with no named value.
        /// </summary>
        public string PositionSourceToString()
        {
            switch ( PositionSource )
            {
                case PositionSource.Unspecified:
                    return "Unspecified";
                case PositionSource.GPS:
                    return "GPS";
                case PositionSource.DGPS:
                    return "DGPS";
                case PositionSource.RTK:
                    return "RTK";
                case PositionSource.USBL:
                    return "USBL";
                case PositionSource.LBL:
                    return "LBL";
            }
            return "Unspecified";
        }

        public string PositionStatusToString()
        {
            switch ( PositionStatus )
            {
                case PositionStatus.Unspecified:
                    return "Unspecified";
                case PositionStatus.Raw:
                    return "Raw";
                case PositionStatus.Filtered:
                    return "Filtered";
                case PositionStatus.Derived:
                    return "Derived";
            }
            return "Unspecified";
        }

        /// <summary>
        /// Maps the parsed purpose to display text, again falling back to "Unspecified" for unnamed
        /// codes.
        /// </summary>
        public string MessagePurposeToString()
        {
            switch ( MessagePurpose )
            {
                case Models.MessagePurpose.Unspecified:
                    return "Unspecified";
                case Models.MessagePurpose.Alarm:
                    return "Alarm";
                case Models.MessagePurpose.Warning:
                    return "Warning";
            }
            return "Unspecified";
        }

        /// <summary>
        /// Compares exactly and case-sensitively against the split[2] value, the same field
        /// GetDescription returns.
        /// </summary>
        public bool IsMessage( string description )
        {
            return description == Descriptor;
        }

        /// <summary>
        /// MessageTime stays zero unless an M block ran in a sentence with a non-zero time.
        /// </summary>
        public bool HasMessageField()
        {
            return MessageTime != TimeSpan.FromSeconds( 0 );
        }

        /// <summary>
        /// Copies purpose, text and time together only when the other sentence carries a message,
        /// so a sentence without one never clears this one's message.
        /// </summary>
        public void UpdateMessageField( ImcaTelemetryDataSentence messageSentence )
        {
            if ( messageSentence.HasMessageField() )
            {
                MessagePurpose = messageSentence.MessagePurpose;
                Message = messageSentence.Message;
                MessageTime = messageSentence.MessageTime;
            }
        }

        /// <summary>
        /// Reads the descriptor without full parsing; returns null when split[2] is missing, empty
        /// or whitespace.
        /// </summary>
        public static string GetDescription( string[] split )
        {
            if ( split.Length > 2 && !string.IsNullOrWhiteSpace( split[2] ) )
            {
                return split[2];
            }

            return null;
        }

        /// <summary>
        /// True only when this sentence is strictly later than other; equal times give false.
        /// </summary>
        public bool HasMessageTimeChanged( ImcaTelemetryDataSentence other )
        {
            return thisMessageDateTime.CompareTo( other.ThisMessageTime ) > 0;
        }

        /// <summary>
        /// A change in either coordinate counts as a change of position.
        /// </summary>
        public bool HasPositionChanged( ImcaTelemetryDataSentence other )
        {
            return Latitude != other.Latitude || Longitude != other.Longitude;
        }

        public bool HasElevationChanged( ImcaTelemetryDataSentence other )
        {
            return Height != other.Height;
        }

        public bool HasHeadingChanged( ImcaTelemetryDataSentence other )
        {
            return Heading != other.Heading;
        }

        public bool HasAttitudeChanged( ImcaTelemetryDataSentence other )
        {
            // A change in either pitch or roll counts as an attitude change.
            return Pitch != other.Pitch || Roll != other.Roll;
        }

        public bool HasTowTensionChanged( ImcaTelemetryDataSentence other )
        {
            return TowTension != other.TowTension;
        }

        public bool HasAltitudeChanged( ImcaTelemetryDataSentence other )
        {
            return Altitude != other.Altitude;
        }
        public bool HasDepthChanged( ImcaTelemetryDataSentence other )
        {
            return Depth != other.Depth;
        }

        public bool HasBurialChanged( ImcaTelemetryDataSentence other )
        {
            return BurialDepth != other.BurialDepth;
        }

        /// <summary>
        /// Each Create method returns null unless its publish flag is set and its value parsed, and
        /// stamps the observation with ActualSystemTime rather than the sentence's own time.
        /// </summary>
        public ElevationObservation CreateElevationObservation()
        {
            return ( CanPublishElevationData && Height.IsValid ) ? new ElevationObservation( this.ActualSystemTime, Height ) : null;
        }

        public HeadingObservation CreateHeadingObservation()
        {
            return ( CanPublishHeadingData && Heading.IsValid ) ? new HeadingObservation( this.ActualSystemTime, Heading ) : null;
        }

        public PitchRollObservation CreatePitchRollObservation()
        {
            // Both pitch and roll must be valid; one alone yields null.
            return ( CanPublishAttitudeData && Pitch.IsValid && Roll.IsValid ) ? new PitchRollObservation( this.ActualSystemTime, Pitch, Roll ) : null;
        }

        public ForceObservation CreateTowTensionObservation()
        {
            return ( CanPublishTowTensionData && TowTension.IsValid ) ? new ForceObservation( this.ActualSystemTime, TowTension ) : null;
        }

        public DistanceObservation CreateBurialObservation()
        {
            return ( CanPublishBurialData && BurialDepth.IsValid ) ? new DistanceObservation( ActualSystemTime, BurialDepth ) : null;
        }

        public DistanceObservation CreateBathyDepthObservation()
        {
            return ( CanPublishBathyDepthData && Depth.IsValid ) ? new DistanceObservation( ActualSystemTime, Depth ) : null;
        }

        public DistanceObservation CreateBathyAltitudeObservation()
        {
            return ( CanPublishBathyAltitudeData && Altitude.IsValid ) ? new DistanceObservation( ActualSystemTime, Altitude ) : null;
        }

        /// <summary>
        /// The sentence must be non-null with at least six characters, or the indexing and
        /// Substring(3, 3) throw. "$IMTEL" matches at index 3, and a one-character talker such as
        /// "$XTEL," matches at index 2.
        /// </summary>
        public static bool IsAnImcaMessage( string sentence )
        {
            // A standard IMCA message begins with '$' followed by the "talker" characters, followed by "TEL".
            //
            // For example:
            //  $IMTEL,...
            //  $INTEL,...
            //
            if ( ( sentence[0] == '$') &&
                 ( sentence.Substring( 3, 3 ).Equals( "TEL" ) || 
                   sentence.Substring( 2, 3 ).Equals( "TEL" ) ) )
            {
                return true;
            }

            // Manufacturer designated messages carry "ANC" after the '$' and the designator characters.
            //
            if ( ( sentence[0] == '$' ) && sentence.Substring( 3, 3 ).Equals( "ANC" ) )
            {
                return true;
            }

            // Not an IMCA/IMCA-like telemetry message.
            return false;
        }
    }
}
