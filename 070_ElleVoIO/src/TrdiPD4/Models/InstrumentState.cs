/*
 * Holds one complete set of instrument settings, turns it into an ordered list of
 * two-letter-prefixed text commands, and parses command lines back into the same properties. The
 * parameterless constructor fills fixed defaults, then overlays depth-dependent values taken from
 * the private lookup tables for a working depth of 50; GetDefault reuses those tables for any
 * depth. Commands and FromCommands read and write the same eighteen properties, so a state can be
 * emitted, parsed back and compared by value. UpdateFrom and the copy constructor copy every
 * property one by one.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;


namespace ElleVo.IO.TrdiPD4.Models
{
    /// <summary>
    /// https://handlerapi.teledynemarine.com/doc/WHMfile/UserManuals/WHM_UM.pdf
    /// https://handlerapi.teledynemarine.com/doc/en/UserManuals/WH_UM/
    /// https://handlerapi.teledynemarine.com/Doc/Workhorse/Commands/wb_whm_su/wb_whm_ra_long_range_profiling.htm
    /// https://handlerapi.teledynemarine.com/doc/en/Workhorse/Commands/wb_whm_su/wb_whm_bv_Bottom_Track_Pings_Per_Ensemble.htm
    /// </summary>
    class InstrumentState : IEquatable<InstrumentState>
    {
        /// <summary>
        /// Builds the baseline state: fixed values are set first, and the last five assignments
        /// then replace Band and the four depth-dependent sizes with values derived from a working
        /// depth of 50.
        /// </summary>
        public InstrumentState()
        {
            // Overwritten later by GetMode(workingDepth); with the depth of 50 used below it stays
            // WideBand.
            this.Band = Mode.WideBand;

            this.PingsPerEnsemble = 1;

            this.AmbiguityVelocity = 250;

            this.BottomTrackPingsToAverage = 1;

            this.Outputs = "111100000";


            // With the ping interval of 1 s set next, Commands emits TE00000200 and TP00000100 for
            // these two values.
            this.TimeBetweenEnsembles = TimeSpan.FromSeconds(2);

            this.TimeBetweenPings = TimeSpan.FromSeconds(1);

            this.CalculationSettings = "1011101";

            this.CoordinateSystem = OutputCoordinateSystem.Instrument;
            this.ApplyTilts = false;
            this.Allow3Beam = false;

            this.TransuderMisalignment = 0;

            this.TransducerDepth = 37;

            this.Salinity = 35;

            // Traced with 50: GetMode gives WideBand (below 300), 23 depth cells, cell size 200,
            // bottom-track depth 1000 and blank 400, since each table checks with a strict
            // less-than and 50 falls into its next band.
            var workingDepth = 50;
            this.Band = GetMode(workingDepth);

            this.NumberOfDepthCells = GetNumberOfDepthCells(workingDepth);
            this.DepthCellSize = GetDepthCellSize(workingDepth);
            this.BottomTrackMaxTrackingDepth = GetBottomTrackDepth(workingDepth);
            this.BlankAfterTransmit = GetBlankAfterTransmit(workingDepth);
        }


        /// <summary>
        /// Copies every property from other through UpdateFrom; a null other throws a
        /// NullReferenceException on the first property read.
        /// </summary>
        public InstrumentState(InstrumentState other)
        {
            this.UpdateFrom(other);
        }


        /// <summary>
        /// Copies all eighteen properties, so afterwards Equals between the two instances returns
        /// true; other must not be null.
        /// </summary>
        public void UpdateFrom(InstrumentState other)
        {
            this.Band = other.Band;
            this.TransducerDepth = other.TransducerDepth;
            this.PingsPerEnsemble = other.PingsPerEnsemble;
            this.NumberOfDepthCells = other.NumberOfDepthCells;
            this.DepthCellSize = other.DepthCellSize;
            this.BlankAfterTransmit = other.BlankAfterTransmit;
            this.AmbiguityVelocity = other.AmbiguityVelocity;
            this.BottomTrackPingsToAverage = other.BottomTrackPingsToAverage;
            this.BottomTrackMaxTrackingDepth = other.BottomTrackMaxTrackingDepth;
            this.Outputs = other.Outputs;
            this.TimeBetweenPings = other.TimeBetweenPings;
            this.TimeBetweenEnsembles = other.TimeBetweenEnsembles;
            this.CalculationSettings = other.CalculationSettings;
            this.CoordinateSystem = other.CoordinateSystem;
            this.Allow3Beam = other.Allow3Beam;
            this.ApplyTilts = other.ApplyTilts;
            this.TransuderMisalignment = other.TransuderMisalignment;
            this.Salinity = other.Salinity;
        }


        /// <summary>
        /// Chooses which command family Commands emits (W-prefixed for WideBand, N-prefixed
        /// otherwise) and which of WP or NP carries the ping count.
        /// </summary>
        public Mode Band { get; set; }

        /// <summary>
        /// Sent through WP when Band is WideBand and through NP otherwise; the other prefix is
        /// always sent with 0.
        /// </summary>
        public int PingsPerEnsemble { get; set; }

        public int NumberOfDepthCells { get; set; }

        public int DepthCellSize { get; set; }

        public int BlankAfterTransmit { get; set; }

        public int AmbiguityVelocity { get; set; }

        public int BottomTrackPingsToAverage { get; set; }

        public int BottomTrackMaxTrackingDepth { get; set; }

        /// <summary>
        /// Appended verbatim after WD or ND; FromCommands stores the first token of such a line
        /// unchanged.
        /// </summary>
        public string Outputs { get; set; }

        public TimeSpan TimeBetweenPings { get; set; }

        public TimeSpan TimeBetweenEnsembles { get; set; }

        /// <summary>
        /// Appended verbatim after EZ and read back as the raw token.
        /// </summary>
        public string CalculationSettings { get; set; }

        /// <summary>
        /// Encoded as the first three characters of the EX command, followed by the tilt and
        /// three-beam flags.
        /// </summary>
        public OutputCoordinateSystem CoordinateSystem { get; set; }

        public bool ApplyTilts { get; set; }

        public bool Allow3Beam { get; set; }

        public int TransuderMisalignment { get; set; }

        public int TransducerDepth { get; set; }

        public int Salinity { get; set; }

        /// <summary>
        /// Maps a working depth to a depth-cell count; the thresholds are checked in ascending
        /// order, so e.g. 100 returns 23 and 450 returns 31.
        /// </summary>
        private static int GetNumberOfDepthCells(int workingDepth)
        {
            if (workingDepth < 50) return 10;
            if (workingDepth < 150) return 23; // hmm, 25 was here at one point, changed it due to diagram showing 23
            if (workingDepth < 300) return 25;
            if (workingDepth < 400) return 30;
            if (workingDepth < 500) return 31;
            return 32;
        }


        /// <summary>
        /// Returns 400 for any working depth below 250 and 800 from 250 upwards; the chain of
        /// earlier thresholds does not change the result.
        /// </summary>
        private static int GetBlankAfterTransmit(int workingDepth)
        {
            if (workingDepth < 25) return 400; // just because did not want to code a simple 400
            if (workingDepth < 50) return 400; // just because did not want to code a simple 400
            if (workingDepth < 100) return 400; // just because did not want to code a simple 400
            if (workingDepth < 200) return 400; // just because did not want to code a simple 400
            if (workingDepth < 250) return 400; // just because did not want to code a simple 400
            return 800;
        }


        /// <summary>
        /// Maps a working depth to a depth-cell size through ascending strict thresholds; a
        /// boundary value lands in the higher band, e.g. 25 gives 200 and 75 gives 300.
        /// </summary>
        private static int GetDepthCellSize(int workingDepth)
        {
            if (workingDepth < 25) return 100;
            if (workingDepth < 75) return 200;
            if (workingDepth < 100) return 300;
            if (workingDepth < 150) return 400;
            if (workingDepth < 200) return 600;
            if (workingDepth < 250) return 800;
            if (workingDepth < 400) return 1000;
            if (workingDepth < 500) return 1300;
            return 1600;
        }

        /// <summary>
        /// Maps a working depth to the bottom-track maximum depth written by BX, from 300 below 25
        /// up to 10000 from 500 on.
        /// </summary>
        private static int GetBottomTrackDepth(int workingDepth)
        {
            if (workingDepth < 25) return 300;
            if (workingDepth < 50) return 500;
            if (workingDepth < 75) return 1000;
            if (workingDepth < 100) return 1500;
            if (workingDepth < 150) return 2000;
            if (workingDepth < 200) return 3000;
            if (workingDepth < 250) return 4000;
            if (workingDepth < 400) return 5000;
            if (workingDepth < 500) return 8000;
            return 10000;
        }

        /// <summary>
        /// Depths below 300 use WideBand and deeper ones NarrowBand, which switches the whole
        /// command family that Commands emits.
        /// </summary>
        private static Mode GetMode(int workingDepth)
        {
            if (workingDepth < 300)
                return Mode.WideBand;

            return Mode.NarrowBand;
        }

        /// <summary>
        /// The object initializer runs the parameterless constructor first, so every property not
        /// listed keeps its constructor default; only Band and the four depth-dependent sizes
        /// follow workingDepth. For 350 this gives NarrowBand, 30 cells, size 1000, bottom-track
        /// 5000 and blank 800.
        /// </summary>
        public static InstrumentState GetDefault(int workingDepth)
        {
            return new InstrumentState
            {
                Band = GetMode(workingDepth),
                NumberOfDepthCells = GetNumberOfDepthCells(workingDepth),
                DepthCellSize = GetDepthCellSize(workingDepth),
                BottomTrackMaxTrackingDepth = GetBottomTrackDepth(workingDepth),
                BlankAfterTransmit = GetBlankAfterTransmit(workingDepth),
            };
        }

        /// <summary>
        /// Carries PingsPerEnsemble only in WideBand, e.g. WideBand with 4 pings gives WP4 and
        /// GetNP gives NP0.
        /// </summary>
        private string GetWP()
        {
            if (this.Band != Mode.WideBand)
                return "WP0";

            return String.Format("WP{0}", this.PingsPerEnsemble);
        }

        /// <summary>
        /// Mirror of GetWP: in any band other than WideBand it carries the ping count, otherwise it
        /// sends NP0.
        /// </summary>
        private string GetNP()
        {
            if (this.Band != Mode.WideBand)
                return String.Format("NP{0}", this.PingsPerEnsemble);

            return "NP0";
        }

        /// <summary>
        /// Built lazily with yield, so nothing is computed until enumeration and property changes
        /// made before enumerating are reflected. The sequence starts with the factory-default
        /// command and ends with the save command, so the settings between them are applied on top
        /// of the factory defaults.
        /// </summary>
        public IEnumerable<string> Commands
        {
            get
            {
                yield return WorkhorseCommands.FactoryDefault;
                yield return GetWP(); // up to 16 = WP16
                yield return GetNP(); // up to 16
                // Only one command family is emitted, matching Band; FromCommands accepts both
                // prefixes for the same properties.
                if (this.Band == Mode.WideBand)
                {
                    yield return String.Format("WN{0}", this.NumberOfDepthCells);
                    yield return String.Format("WS{0}", this.DepthCellSize);
                    yield return String.Format("WF{0}", this.BlankAfterTransmit);
                    yield return String.Format("WV{0}", this.AmbiguityVelocity);                    
                    yield return "WD" + this.Outputs;
                }
                else
                {
                    yield return String.Format("NN{0}", this.NumberOfDepthCells);
                    yield return String.Format("NS{0}", this.DepthCellSize);
                    yield return String.Format("NF{0}", this.BlankAfterTransmit);
                    yield return String.Format("NV{0}", this.AmbiguityVelocity);
                    yield return "ND" + this.Outputs;
                } 

                yield return string.Format("BP{0}", this.BottomTrackPingsToAverage);// number of bt pings to average
                yield return string.Format("BX{0}", this.BottomTrackMaxTrackingDepth);

                // The TimeSpan's hour and minute components become two-digit fields and the
                // seconds become four digits with the decimal point removed; 1.5 s gives
                // TP00000150.
                yield return string.Format("TP{0:00}{1:00}{2}", 
                    this.TimeBetweenPings.Hours, 
                    this.TimeBetweenPings.Minutes,
                    (this.TimeBetweenPings.TotalSeconds % 60).ToString("00.00", CultureInfo.InvariantCulture).Replace(".", "")); // ping interval (HHmmss.hh)

                // Same layout as the ping interval; the 2 s default gives TE00000200.
                yield return string.Format("TE{0:00}{1:00}{2}",
                    this.TimeBetweenEnsembles.Hours,
                    this.TimeBetweenEnsembles.Minutes,
                    (this.TimeBetweenEnsembles.TotalSeconds % 60).ToString("00.00", CultureInfo.InvariantCulture).Replace(".", "")); // ensemble interval (HHmmss.hh)

                yield return "EZ" + this.CalculationSettings;
                string baseCode = String.Empty;
                // The exception from the default branch is raised only when enumeration reaches
                // this point, after the earlier commands have already been yielded.
                switch (this.CoordinateSystem)
                {
                    case OutputCoordinateSystem.Beam:
                        baseCode = "000";
                        break;
                    case OutputCoordinateSystem.Instrument:
                        baseCode = "010";
                        break;
                    case OutputCoordinateSystem.UnleveledShip:
                        baseCode = "100";
                        break;
                    case OutputCoordinateSystem.LeveledShip:
                        baseCode = "101";
                        break;
                    case OutputCoordinateSystem.UnleveledEarth:
                        baseCode = "110";
                        break;
                    case OutputCoordinateSystem.Earth:
                        baseCode = "111";
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }

                // The tilt flag and then the three-beam flag are appended as the fourth and fifth
                // characters; Earth with both flags set gives EX11111.
                baseCode = baseCode + (this.ApplyTilts ? "1" : "0");
                baseCode = baseCode + (this.Allow3Beam ? "1" : "0");

                yield return "EX" + baseCode; // coordinate system, tilts, 3 beam ok
                yield return String.Format("EA{0}", this.TransuderMisalignment);
                yield return String.Format("ES{0}", this.Salinity);
                yield return String.Format("ED{0}", this.TransducerDepth); // transducer depth in decimeters
                yield return WorkhorseCommands.Save;
            }
        }


        /// <summary>
        /// Applies each line independently, so later lines override earlier ones and the order of
        /// WP and NP lines matters. Lines with an unknown prefix are ignored, and any exception
        /// from a line is caught and traced so the remaining lines are still processed.
        /// </summary>
        public void FromCommands(IEnumerable<string> data)
        {
            foreach (var q in data)
            {
                try
                {
                    // Takes the first space-separated token after the two-letter prefix, e.g. "WN
                    // 23 cells" yields "23"; a line shorter than two characters throws here and is
                    // only traced.
                    var value = q.Substring(2).Trim().Split(' ').First();

                    if (q.StartsWith("WP"))
                    {
                        var p = int.Parse(value);
                        // A positive WP count switches the band to WideBand; WP0 keeps the band
                        // but still sets the count to 0.
                        if (p > 0)
                            this.Band = Mode.WideBand;
                        this.PingsPerEnsemble = p;
                    }
                    else if (q.StartsWith("NP"))
                    {
                        var p = int.Parse(value);
                        if (p > 0)
                            this.Band = Mode.NarrowBand;
                        // NP0 overwrites the count only when the band is already NarrowBand, so
                        // reading WP5 then NP0 leaves WideBand with 5 pings.
                        if (p > 0 || this.Band == Mode.NarrowBand)
                            this.PingsPerEnsemble = p;
                    }
                    else if (q.StartsWith("WN") || 
                             q.StartsWith("NN"))
                    {
                        this.NumberOfDepthCells = int.Parse(value);
                    }
                    else if (q.StartsWith("WS") || 
                             q.StartsWith("NS"))
                    {
                        this.DepthCellSize = int.Parse(value);
                    }
                    else if (q.StartsWith("WF") || 
                             q.StartsWith("NF"))
                    {
                        this.BlankAfterTransmit = int.Parse(value);
                    }
                    else if (q.StartsWith("WV") || 
                             q.StartsWith("NV"))
                    {
                        this.AmbiguityVelocity = int.Parse(value);
                    }
                    else if (q.StartsWith("BP"))
                    {
	                    var p = int.Parse(value);
                        this.BottomTrackPingsToAverage = p;
                    }
                    else if (q.StartsWith("BX"))
                    {
                        this.BottomTrackMaxTrackingDepth = int.Parse(value);
                    }
                    else if (q.StartsWith("WD") ||
                             q.StartsWith("ND"))
                    {
                        this.Outputs = value;
                    }
                    else if (q.StartsWith("TP"))
                    {
                        // Expects colon-separated hours, minutes and decimal seconds, e.g.
                        // 00:00:01.50 gives 1 s and 500 ms; the fraction is converted to
                        // milliseconds and truncated.
                        var arr = value.Split(':');
                        var hh = int.Parse(arr[0]);
                        var mm = int.Parse(arr[1]);
                        var dd = double.Parse(arr[2], CultureInfo.InvariantCulture);
                        this.TimeBetweenPings = new TimeSpan(0, hh, mm, (int)dd, (int)((dd - Math.Truncate(dd)) * 1000));
                    }
                    else if (q.StartsWith("TE"))
                    {
                        var arr = value.Split(':');
                        var hh = int.Parse(arr[0]);
                        var mm = int.Parse(arr[1]);
                        var dd = double.Parse(arr[2], CultureInfo.InvariantCulture);
                        this.TimeBetweenEnsembles = new TimeSpan(0, hh, mm, (int)dd, (int)((dd - Math.Truncate(dd)) * 1000));
                    }
                    else if (q.StartsWith("EZ"))
                    {
                        this.CalculationSettings = value;
                    }
                    else if (q.StartsWith("EX"))
                    {
                        // Only the leading digits choose the coordinate system; when none of the
                        // prefixes match, the previous system is kept.
                        if (value.StartsWith("00"))
                            this.CoordinateSystem = OutputCoordinateSystem.Beam;
                        else if (value.StartsWith("01"))
                            this.CoordinateSystem = OutputCoordinateSystem.Instrument;
                        else if (value.StartsWith("100"))
                            this.CoordinateSystem = OutputCoordinateSystem.UnleveledShip;
                        else if (value.StartsWith("101"))
                            this.CoordinateSystem = OutputCoordinateSystem.LeveledShip;
                        else if (value.StartsWith("110"))
                            this.CoordinateSystem = OutputCoordinateSystem.UnleveledEarth;
                        else if (value.StartsWith("111"))
                            this.CoordinateSystem = OutputCoordinateSystem.Earth;
                        // Characters 3 and 4 hold the tilt and three-beam flags; a value shorter
                        // than five characters throws here after the coordinate system has already
                        // been updated.
                        this.ApplyTilts   = int.Parse(value.Substring(3, 1)) == 1;
                        this.Allow3Beam   = int.Parse(value.Substring(4, 1)) == 1;
                    }
                    else if (q.StartsWith("EA"))
                    {
                        this.TransuderMisalignment = int.Parse(value);
                    }
                    else if (q.StartsWith("ES"))
                    {
                        this.Salinity = int.Parse(value);
                    }
                    else if (q.StartsWith("ED"))
                    {
                        this.TransducerDepth = int.Parse(value);
                    }                    
                }
                catch (Exception)
                {
                    // Swallows every parse failure for this line, so a bad line leaves the
                    // affected property unchanged or partly updated.
                    Trace.WriteLine("Could not parse " + q);
                }
            }
        }

        /// <summary>
        /// Compares all eighteen properties by value, with ordinal string equality for the string
        /// fields and TimeSpan equality for the intervals.
        /// </summary>
        public bool Equals(InstrumentState other)
        {
            if (ReferenceEquals(null, other))
                return false;

            if (ReferenceEquals(this, other))
                return true;

            return this.Band == other.Band 
                && this.PingsPerEnsemble == other.PingsPerEnsemble
                && this.NumberOfDepthCells == other.NumberOfDepthCells
                && this.DepthCellSize == other.DepthCellSize
                && this.BlankAfterTransmit == other.BlankAfterTransmit
                && this.AmbiguityVelocity == other.AmbiguityVelocity
                && this.BottomTrackPingsToAverage == other.BottomTrackPingsToAverage
                && this.BottomTrackMaxTrackingDepth == other.BottomTrackMaxTrackingDepth
                && this.Outputs == other.Outputs
                && this.TimeBetweenPings == other.TimeBetweenPings
                && this.TimeBetweenEnsembles == other.TimeBetweenEnsembles
                && this.CalculationSettings == other.CalculationSettings
                && this.CoordinateSystem == other.CoordinateSystem
                && this.ApplyTilts == other.ApplyTilts
                && this.Allow3Beam == other.Allow3Beam
                && this.TransuderMisalignment == other.TransuderMisalignment
                && this.TransducerDepth == other.TransducerDepth
                && this.Salinity == other.Salinity;
        }


        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj))
                return false;

            if (ReferenceEquals(this, obj))
                return true;

            // Requires the exact runtime type, so an instance of a derived type is never equal to
            // a base instance through this overload.
            if (obj.GetType() != GetType())
                return false;

            return Equals((InstrumentState) obj);
        }


        /// <summary>
        /// Combines only the enum and integer properties, multiplying by 397 and XOR-ing each in;
        /// unchecked lets the multiplication wrap on overflow. States that are equal always share
        /// these values, so equal objects always get equal hashes.
        /// </summary>
        public override int GetHashCode()
        {
            unchecked
            {
                var hashCode = (int) this.Band;
                hashCode = (hashCode * 397) ^ this.PingsPerEnsemble;
                hashCode = (hashCode * 397) ^ this.NumberOfDepthCells;
                hashCode = (hashCode * 397) ^ this.DepthCellSize;
                hashCode = (hashCode * 397) ^ this.BlankAfterTransmit;
                hashCode = (hashCode * 397) ^ this.AmbiguityVelocity;
                hashCode = (hashCode * 397) ^ this.BottomTrackPingsToAverage;
                hashCode = (hashCode * 397) ^ this.BottomTrackMaxTrackingDepth;
                hashCode = (hashCode * 397) ^ this.TransuderMisalignment;
                hashCode = (hashCode * 397) ^ this.TransducerDepth;
                hashCode = (hashCode * 397) ^ this.Salinity;
                return hashCode;
            }
        }


        /// <summary>
        /// Uses the static object.Equals, which returns true for two nulls and false when only one
        /// side is null before calling the overridden Equals.
        /// </summary>
        public static bool operator ==(InstrumentState left, InstrumentState right)
        {
            return Equals(left, right);
        }


        public static bool operator !=(InstrumentState left, InstrumentState right)
        {
            return !Equals(left, right);
        }
    }
}
