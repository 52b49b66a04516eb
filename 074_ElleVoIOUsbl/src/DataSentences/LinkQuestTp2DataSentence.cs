using System;
using ElleVo.Common.Units;
using ElleVo.IO.Usbl.Models;
using ElleVo.IO.Usbl.ViewModels;
using ElleVo.NavViewCore.Observations.ViewModels;

namespace ElleVo.IO.Usbl.DataSentences
{
    // $PTLTP2, 003, 09/22/19 01:20:02, 185.738,15.0,130.3,0.666
    // $PTLTP2, 003, 09/22/19 01:20:04, 184.592,15.0,130.3,0.666
    // $PTLTP2, 003, 09/22/19 01:20:06, 184.196,15.0,130.4,0.666
    // $PTLTP2, 003, 09/22/19 01:20:08, 183.819,15.1,130.4,0.666
    // $PTLTP2, 003, 09/22/19 01:20:10, 183.834,15.1,130.5,0.665
    // $PTLTP2, 003, 09/22/19 01:20:12, 183.735,15.1,130.5,0.665
    // $PTLTP2, 003, 09/22/19 01:20:14, 183.621,15.1,130.5,0.666
    // $PTLTP2, 003, 09/22/19 01:20:18, 184.177,15.1,130.5,0.666
    internal class LinkQuestTp2DataSentence : UsblDataSentence
    {
        #region Nested type: TP2Fields

        /// <summary>
        /// These are field positions in the comma-split sentence. Index 0 is the target number,
        /// because the "$PTLTP2" tag is expected to be removed before this array is built.
        /// </summary>
        public enum Tp2Fields
        {
            TargetNum = 0,
            Time = 1,
            ShipHdg = 2,
            TargetBearing = 3,
            SlantRange = 4,
            XOffset = 5,
            YOffset = 6,
            ZOffset = 7,
            MaxLength = 8
        }

        #endregion

        public LinkQuestTp2DataSentence(TimeSpan systemTime) : base(systemTime)
        {
        }

        public LinkQuestTp2DataSentence(TimeSpan systemTime, string[] split) : base(systemTime)
        {
            UsblData = new UsblData();

            // Check the correct number of parts
            if (split.Length < (int) Tp2Fields.MaxLength)
            {
                throw new ArgumentOutOfRangeException();
            }

            try
            {
                // Target Number
                Id = split[(int)Tp2Fields.TargetNum];
                // The space is added as a separator so that the time field can be split into
                // h:m:s. This assumes the date part has already been split away, since any other
                // count of parts is rejected.
                var splitter = new[] { '/', ':', ' '};
                
                var times = split[(int)Tp2Fields.Time].Split(splitter);

                if (times.Length != 3)
                {
                    throw new ArgumentOutOfRangeException();
                }

                MessageTime = new TimeSpan(int.Parse(times[0]), int.Parse(times[1]), int.Parse(times[2]));

                UsblData.VesselHeading = new Angle(split[(int) Tp2Fields.ShipHdg]);
                TargetBearing = new Angle(split[(int)Tp2Fields.TargetBearing]);
                SlantRange = new Length(split[(int)Tp2Fields.SlantRange], UsblData.LengthUnit);

                // A bad offset field gives NaN for that axis only instead of aborting the whole
                // sentence.
                UsblData.UsblDataX = double.TryParse(split[(int) Tp2Fields.XOffset], out var x)
                    ? x
                    : double.NaN;
                UsblData.UsblDataY = double.TryParse(split[(int) Tp2Fields.YOffset], out var y)
                    ? y
                    : double.NaN;
                UsblData.UsblDataZ = double.TryParse(split[(int) Tp2Fields.ZOffset], out var z)
                    ? z
                    : double.NaN;
            }
            catch
            {
                // Somethings not parsing
            }
        }

        #region "Properties"
        public Angle TargetBearing { get; set; }
        public Length SlantRange { get; set; }
        #endregion "Properties"

        #region "Overrides"

        public override DataSentenceViewModel ViewModel => new LinkQuestTp2DataSentenceViewModel(this);

        #endregion "Overrides"
    }
}
