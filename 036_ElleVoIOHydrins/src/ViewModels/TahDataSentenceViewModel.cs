using System.ComponentModel;
using ElleVo.IO.Hydrins.DataSentences;
using ElleVo.NavViewCore.Observations;
using ElleVo.NavViewCore.Observations.ViewModels;

namespace ElleVo.IO.Hydrins.ViewModels
{
    [DisplayName("HYDRINS TAH")]
    internal class TahDataSentenceViewModel : NmeaDataSentenceViewModel
    {
        /// <summary>
        /// The \r\n pairs put each status letter on its own line in the grid's description panel.
        /// The same text is attached to the heading, roll, pitch and heave/surge/sway status rows.
        /// </summary>
        private const string TahStatusDescription = "Status:\r\nT = Valid\r\nE = Invalid\r\nI = Initializing";

        public TahDataSentenceViewModel(TahDataSentence tahDataSentence)
            : base(tahDataSentence)
        {
        }

        /// <summary>
        /// Keeps the current sentence when given null or a sentence of another type.
        /// </summary>
        public override void Update(DataSentence dataSentence)
        {
            var tahDataSentence = dataSentence as TahDataSentence;

            if (tahDataSentence == null)
            {
                return;
            }

            DataSentence = tahDataSentence;
        }

        [Browsable(false)]
        public override string Name => "HYDRINS TAH";

        /// <summary>
        /// Re-cast on each access; Update stores only TahDataSentence instances, so every value
        /// comes from the latest accepted sentence.
        /// </summary>
        private TahDataSentence TahDataSentence => DataSentence as TahDataSentence;

        [Category("Data")]
        [DisplayName("UTC Message Time")]
        public string UtcTimeOfDay => $"{TahDataSentence.UtcTimeOfDay:hh\\:mm\\:ss\\.fff}";

        [Category("Data")]
        [DisplayName("UTC Status")]
        public string UtcStatus => $"{TahDataSentence.UtcStatus}";

        /// <summary>
        /// Only the seconds and milliseconds parts are formatted, so a latency of 0.125 s shows as
        /// 00.125 s.
        /// </summary>
        [Category("Data")]
        [DisplayName("INS Latency")]
        public string InsLatency => $"{TahDataSentence.InsLatency:ss\\.fff} s";

        /// <summary>
        /// Heading, heading rate, roll and pitch all go through their own ToString with the same
        /// format string, while the heave, surge and sway values use the numeric pattern below.
        /// </summary>
        [Category("Data")]
        [DisplayName("Heading")]
        public string Heading => TahDataSentence.Heading.ToString("  d.ddd") + "°";

        [Category("Data")]
        [DisplayName("Heading Status")]
        [Description(TahStatusDescription)]
        public string HeadingStatus => $"{TahDataSentence.HeadingStatus}";

        [Category("Data")]
        [DisplayName("Heading Rate (°/m)")]
        public string HeadingRate => TahDataSentence.HeadingRate.ToString("  d.ddd") + " °/min";

        [Category("Data")]
        [DisplayName("Roll")]
        public string Roll => TahDataSentence.Roll.ToString("  d.ddd") + "°";

        [Category("Data")]
        [DisplayName("Roll Status")]
        [Description(TahStatusDescription)]
        public string RollStatus => $"{TahDataSentence.RollStatus}";

        [Category("Data")]
        [DisplayName("Pitch")]
        public string Pitch => TahDataSentence.Pitch.ToString("  d.ddd") + "°";

        [Category("Data")]
        [DisplayName("Pitch Status")]
        [Description(TahStatusDescription)]
        public string PitchStatus => $"{TahDataSentence.PitchStatus}";

        /// <summary>
        /// The pattern gives two literal spaces, at least one integer digit and three decimals, so
        /// 1.5 shows as "  1.500m".
        /// </summary>
        [Category("Data")]
        [DisplayName("Heave Primary")]
        public string HeavePrimary => $"{TahDataSentence.HeavePrimary:  0.000}m";

        [Category("Data")]
        [DisplayName("Heave Speed")]
        public string HeaveSpeed => $"{TahDataSentence.HeaveSpeed:  0.000} m/s";

        [Category("Data")]
        [DisplayName("Heave Chosen")]
        public string HeaveChosen => $"{TahDataSentence.HeaveChosen:  0.000}m";

        [Category("Data")]
        [DisplayName("Surge")]
        public string Surge => $"{TahDataSentence.Surge:  0.000}m";

        [Category("Data")]
        [DisplayName("Surge Speed")]
        public string SurgeSpeed => $"{TahDataSentence.SurgeSpeed:  0.000} m/s";

        [Category("Data")]
        [DisplayName("Sway")]
        public string Sway => $"{TahDataSentence.Sway:  0.000}m";

        [Category("Data")]
        [DisplayName("Sway Speed")]
        public string SwaySpeed => $"{TahDataSentence.SwaySpeed:  0.000} m/s";

        [Category("Data")]
        [DisplayName("Heave/Surge/Sway Status")]
        [Description(TahStatusDescription)]
        public string HeaveStatus => $"{TahDataSentence.HeaveStatus}";
    }
}
