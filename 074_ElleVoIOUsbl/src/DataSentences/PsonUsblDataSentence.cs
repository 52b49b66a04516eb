/*
 * Parses a comma-split PSONUSBL sentence into a metre-based UsblData. The constructor checks the
 * field count and tag, then reads an hhmmss time, the beacon index as Id and an orientation
 * letter. After that it reads the position, the vessel pitch, roll and heading in degrees, and a
 * one-sigma accuracy. Unlike the PSIMSSB parser, an unknown orientation rejects the sentence, and
 * numbers are parsed without AllowThousands.
 */
using System;
using System.Globalization;
using ElleVo.Common.Units;
using ElleVo.NavViewCore.Observations;
using ElleVo.NavViewCore.Observations.ViewModels;

namespace ElleVo.IO.Usbl.DataSentences
{
    /// <summary>
    /// $PSONUSBL,,1,H,,,-0.682,-0.004,0.460,-0.027,,*3E
    /// </summary>
    [DataSentenceDescriptor("PSONUSBL")]
    class PsonUsblDataSentence : UsblDataSentence, IHaveExpectedAccuracy
    {
        /// <summary>
        /// Positions in the split sentence; ExpectedLength, one past CheckSum at 11, is the minimum
        /// field count.
        /// </summary>
        private enum Field
        {
            Id = 0,
            Time = 1,
            BeaconIndex = 2,
            CoordinateFrameOrientation = 3,
            XCoordinate = 4,
            YCoordinate = 5,
            Depth = 6,
            Pitch = 7,
            Roll = 8,
            Heading = 9,
            OneSigma = 10,
            CheckSum = 11,
            ExpectedLength = 12
        }
        public PsonUsblDataSentence(TimeSpan systemTime, string[] split) : base(systemTime)
        {
            UsblData = new Models.UsblData{LengthUnit = LengthUnit.Meter};
            // The sample splits into exactly 12 fields, 0 to 11, so it passes this check.
            if (split.Length < (int)Field.ExpectedLength)
            {
                throw new ArgumentException("PSONUSBL missing expected fields");
            }

            if (!split[(int)Field.Id].EndsWith("PSONUSBL"))
            {
                throw new ArgumentException("Not a PSONUSBL telegram");
            }

            // The sample's time field is empty, so MessageTime stays TimeSpan.Zero; a value like
            // 060100.013 would give 6 h 1 min 0 s 13 ms.
            if (split[(int)Field.Time].Length > 5)
            {
                var hours = Int32.Parse(split[(int)Field.Time].Substring(0, 2));
                var minutes = Int32.Parse(split[(int)Field.Time].Substring(2, 2));
                var secondsComponent = double.Parse(split[(int)Field.Time].Substring(4), CultureInfo.InvariantCulture);
                var seconds = (int)secondsComponent;
                var milliseconds = (int)((secondsComponent - seconds) * 1000);
                MessageTime = new TimeSpan(0, hours, minutes, seconds, milliseconds);
            }

            // The beacon index, 1 in the sample, becomes the Id that UsblDataSentence.Equals
            // compares.
            Id = split[(int)Field.BeaconIndex];

            // Only H and N are accepted; a blank or any other letter throws ArgumentException, so
            // no partial sentence is produced.
            switch (split[(int)Field.CoordinateFrameOrientation])
            {
                case "H":
                    UsblData.UsblbOrientation = Models.UsblData.UsblbOrientations.Bow;
                    break;
                case "N":
                    UsblData.UsblbOrientation = Models.UsblData.UsblbOrientations.PsonTrueNorth;
                    break;
                default:
                    throw new ArgumentException("Invalid coordinate frame orientation");
            }

            // In the sample, X and Y are blank and stay unassigned, while depth reads -0.682.
            if (double.TryParse(split[(int)Field.XCoordinate], NumberStyles.Float, CultureInfo.InvariantCulture, out var doubleValue))
            {
                UsblData.UsblDataX = doubleValue;
            }
            if (double.TryParse(split[(int)Field.YCoordinate], NumberStyles.Float, CultureInfo.InvariantCulture, out doubleValue))
            {
                UsblData.UsblDataY = doubleValue;
            }
            if (double.TryParse(split[(int)Field.Depth], NumberStyles.Float, CultureInfo.InvariantCulture, out doubleValue))
            {
                UsblData.UsblDataZ = doubleValue;
            }
            // Pitch, roll and heading are taken as degrees; the sample gives -0.004, 0.460 and
            // -0.027.
            if (double.TryParse(split[(int)Field.Pitch], NumberStyles.Float, CultureInfo.InvariantCulture, out doubleValue))
            {
                UsblData.VesselPitch = Angle.FromDegrees(doubleValue);
            }
            if (double.TryParse(split[(int)Field.Roll], NumberStyles.Float, CultureInfo.InvariantCulture, out doubleValue))
            {
                UsblData.VesselRoll = Angle.FromDegrees(doubleValue);
            }
            if (double.TryParse(split[(int)Field.Heading], NumberStyles.Float, CultureInfo.InvariantCulture, out doubleValue))
            {
                UsblData.VesselHeading = Angle.FromDegrees(doubleValue);
            }
            // The sample's one-sigma field is empty, so UsblDataAccuracy is not assigned.
            if (double.TryParse(split[(int)Field.OneSigma], NumberStyles.Float, CultureInfo.InvariantCulture, out doubleValue))
            {
                UsblData.UsblDataAccuracy = doubleValue; 
            }
        }

        public Length Depth { get; protected set; }
        public Length ExpectedAccuracy => UsblData.ExpectedAccuracy;

        public bool IsValid => UsblData.X.IsValid && UsblData.Y.IsValid && UsblData.Z.IsValid;

        public override DataSentenceViewModel ViewModel => new ViewModels.PsonUsblDataSentenceViewModel(this);
    }
}
