/*
 * Parses the comma-split fields of one D-prefixed sentence into a depth in metres, a backscatter
 * level and a bottom slope in degrees. Trailing fields may be missing: depth needs three fields,
 * backscatter four and bottom slope six.
 */
using System;
using System.Globalization;

using ElleVo.Common.Units;
using ElleVo.NavViewCore.Observations;
using ElleVo.NavViewCore.Observations.ViewModels;

using Angle = ElleVo.Common.Units.Angle;


namespace ElleVo.IO.Kongsberg.Simrad.Ping.Models
{
    internal class PingMessage : DataSentence
    {
        public PingMessage(TimeSpan systemTime)
            : base(systemTime)
        {
            
        }

        public PingMessage(TimeSpan systemTime, string[] split) 
            : this(systemTime)
        {
            if(split.Length < 3)
                throw new ArgumentOutOfRangeException();
            if(!split[0].StartsWith("D")) 
                throw new ArgumentException("Unexpected message");
            
            // A field that fails to parse leaves its property at the default value rather than
            // throwing. Parsing uses the invariant culture.
            if (double.TryParse(split[2], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out var depth))
                Depth = Length.FromMetres(depth);
            
            // For example, the fields "D1,t,12.3,-25.0,1,2.5" give a depth of 12.3 m, a
            // backscatter of -25.0 and a slope of 2.5°. If the sentence stops after "12.3",
            // backscatter stays NaN and slope stays at its default.
            if(split.Length < 4) return;
            
            if (double.TryParse(split[3], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out var backscatter))
                Backscatter = backscatter;
            
            if(split.Length < 6) return;
 
            if (double.TryParse(split[5], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out var bottomSlope))
               BottomSlope = Angle.FromDegrees(bottomSlope);
        }


        public Length Depth { get; private set; }
        /// <summary>
        /// NaN marks a missing or unparsable backscatter; Depth and BottomSlope have no such marker
        /// and stay at their default values.
        /// </summary>
        public double Backscatter { get; private set; } = double.NaN;
        public Angle BottomSlope { get; private set; }
        
        /// <summary>
        /// Positions of the fields in the split sentence; the ordinals match the indices read above
        /// (Depth 2, Backscatter 3, BottomSlope 5).
        /// </summary>
        private enum Field
        {
            TalkerId,       // Talker ID
            TimeOfDay,      // Time of day
            Depth,          // Depth
            Backscatter,    // Backscatter level
            TransducerNumber,// Transducer number
            BottomSlope,    // Bottom slope angle
            Frequency,      // Frequency used
            Draft,          // Draft
            SVP             // SVP correction used
        }

        /// <summary>
        /// Each read of this property creates a new view model over this message.
        /// </summary>
        public override DataSentenceViewModel ViewModel => new ViewModels.PingMessageViewModel(this);
    }
}
