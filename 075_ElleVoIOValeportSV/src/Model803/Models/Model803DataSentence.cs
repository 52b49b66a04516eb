using System;
using System.Globalization;
using ElleVo.IO.ValeportSV.Model803.ViewModels;
using ElleVo.NavViewCore.Observations;
using ElleVo.NavViewCore.Observations.ViewModels;

namespace ElleVo.IO.ValeportSV.Model803.Models
{
    /// <summary>
    /// Data sentence decoded from a measurement.
    /// </summary>
    public class Model803DataSentence : DataSentence
    {
        /// <summary>
        /// Constructs a data sentence.
        /// </summary>
        public Model803DataSentence(TimeSpan systemTime, string[] fields) : base(systemTime)
        {
            // Only the first two fields are read, so extra trailing fields are ignored rather than
            // rejected.
            if (fields.Length < 2)
            {
                throw new ArgumentException("Message too short");
            }

            // Parses with the invariant culture, so dot-decimal values read the same in any locale; a
            // non-numeric field throws FormatException.
            SpeedX = double.Parse(fields[0], CultureInfo.InvariantCulture);
            SpeedY = double.Parse(fields[1], CultureInfo.InvariantCulture);
        }

        /// <summary>The x component of the speed of sound in the SVP's body coordinate frame</summary>
        public double SpeedX { get; set; }

        /// <summary>The y component of the speed of sound in the SVP's body coordinate frame</summary>
        public double SpeedY { get; set; }

        /// <summary>
        /// Gets the view model.
        /// </summary>
        public override DataSentenceViewModel ViewModel => new Model803SentenceViewModel(this);
    }
}
