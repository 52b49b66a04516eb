using ElleVo.IO.TotalStation;
using ElleVo.NavViewCore.Observations;
using ElleVo.NavViewCore.Observations.ViewModels;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace ElleVo.IO.TotalStation
{
    /// <summary>
    /// Holds one Topcon ES105 sentence whose fields carry the lever arm components directly; the
    /// angles and slope distance are derived from them afterwards.
    /// </summary>
    public class TopconES105TotalStationDataSentence : DataSentence
    {
        #region Construction

        // - - - - - - - - - - - - - - - - - - - - - - - - - - 

        /// <summary>
        /// Specific class constructor
        /// </summary>
        public TopconES105TotalStationDataSentence(TimeSpan systemTime) : base(systemTime)
        {
            // Initialize observed values
            this.Code = string.Empty;
            // Components start invalid so Decode reports success only when all three fields parsed
            // in this sentence.
            this.LeverArmX = Common.Units.Length.Invalid;
            this.LeverArmY = Common.Units.Length.Invalid;
            this.LeverArmZ = Common.Units.Length.Invalid;
        }

        #endregion

        #region Public properties

        // - - - - - - - - - - - - - - - - - - - - - - - - - - 

        /// <summary>
        /// Gets the measurement point code
        /// </summary>
        public string Code { get; private set; }

        /// <summary>
        /// Gets the X component of the lever arm, in the frame of the platform
        /// </summary>
        public Common.Units.Length LeverArmX { get; private set; }

        /// <summary>
        /// Gets the Y component of the lever arm, in the frame of the platform
        /// </summary>
        public Common.Units.Length LeverArmY { get; private set; }

        /// <summary>
        /// Gets the Z component of the lever arm, in the frame of the platform
        /// </summary>
        public Common.Units.Length LeverArmZ { get; private set; }

        public override DataSentenceViewModel ViewModel
        {
            get => new ViewModels.TopconES105DataSentenceViewModel(this);
        }

        #endregion

        #region Decoding

        // - - - - - - - - - - - - - - - - - - - - - - - - - - 

        /// <summary>
        /// Decodes Topcon ES105 data sentence fields
        /// </summary>
        /// <param name="split">The data sentence</param>
        public bool Decode(string[] split, byte[] data, Common.Units.AngleUoMCode angleUoMCode, Common.Units.LengthUnit distanceUnit)
        {
            var rtn = false;

            try
            {
                // The first fragment becomes the raw data; later fragments are appended so Data
                // keeps the whole received byte stream.
                if (base.Data == null)
                {
                    base.Data = data;
                }
                else
                {
                    // Append the new data to the existing data
                    base.Data = base.Data.Concat(data).ToArray();
                }
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine($"Topcon ES105 raw data copy failed: {ex.Message}");
            }

            try
            {
                // Only sentences whose first field contains "Ed" are decoded; any other sentence
                // leaves the components invalid and returns false.
                if (split.Length > 2 && split[0].Contains("Ed"))
                {
                    double result;

                    // Field 6 goes to X and field 5 to Y, so the two components are stored swapped
                    // relative to their position in the sentence.
                    if (double.TryParse(split[6], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out result))
                    {
                        this.LeverArmX = new Common.Units.Length(result, distanceUnit);
                    }

                    if (double.TryParse(split[5], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out result))
                    {
                        this.LeverArmY = new Common.Units.Length(result, distanceUnit);
                    }

                    if (double.TryParse(split[7], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out result))
                    {
                        this.LeverArmZ = new Common.Units.Length(result, distanceUnit);
                    }

                    // A field that fails to parse keeps its Invalid value, so any missing
                    // component makes the whole sentence fail.
                    if (this.LeverArmX.IsValid && this.LeverArmY.IsValid && this.LeverArmZ.IsValid)
                    {
                        rtn = true;
                    }

                    // Use a default measurement point code
                    this.Code = "R1";
                }
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine($"Topcon ES105 data decode failed: {ex.Message}");
            }

            return rtn;
        }

        /// <summary>
        /// Gets the total station observation for the current data sentence
        /// </summary>
        /// <returns>The total station observation</returns>
        public NavViewCore.Observations.TotalStationObservation GetTotalStationObservation()
        {
            // Compute the angles and slope distance from the lever arm components
            var horizAngle = Common.Units.Angle.Bearing(this.LeverArmX, this.LeverArmY);
            // Y and X are passed in the opposite order from the Bearing call just above.
            var slopeDistance = Common.Units.Length.SlopeDistance(this.LeverArmY, this.LeverArmX, this.LeverArmZ);
            // The ratio is the cosine of the zenith angle: Z of 1 over a slope distance of 2 gives
            // 0.5, which Acos turns into 60 degrees.
            var ratio = this.LeverArmZ.Divide(slopeDistance);

            // If the slope distance is zero, the ratio is not a finite number and the vertical
            // angle cannot be a real value.
            var vertAngle = Common.Units.Angle.FromRadians(Math.Acos(ratio.Value));

            // Create the total station observation
            var obs = new NavViewCore.Observations.TotalStationObservation(this.ActualSystemTime, this.Code, slopeDistance,
                Common.Units.Length.Empty, vertAngle, Common.Units.Angle.Empty, horizAngle, Common.Units.Angle.Empty);

            return obs;
        }

        /// <summary>
        /// Gets the lever arm observation for the current data sentence
        /// </summary>
        /// <returns>The lever arm observation</returns>
        public NavViewCore.Observations.LeverArmObservation GetLeverArmObservation()
        {
            // Create the lever arm observation
            var obs = new NavViewCore.Observations.LeverArmObservation(this.ActualSystemTime, this.LeverArmX, this.LeverArmY, this.LeverArmZ, default, default, default);

            return obs;
        }

        /// <summary>
        /// Observations are published by the decode strategy through its data sources, so this list
        /// stays empty.
        /// </summary>
        public override List<NavViewCore.Observations.Observation> ToObservations()
        {
            return new List<NavViewCore.Observations.Observation>();
        }

        #endregion
    }
}
