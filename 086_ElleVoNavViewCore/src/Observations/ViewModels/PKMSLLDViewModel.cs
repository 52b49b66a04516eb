/*
 * Lays out a parsed PKMSLLD sentence for the property grid: the vehicle's class and id, the POSIX
 * and UTC message times, and a "Position" category with latitude, longitude, depth, their standard
 * deviations and the measurement source. Each property reads DataSentence from the
 * DataSentenceViewModel base on every get. Numeric and position values go through ToString, and
 * the source string is passed on unchanged.
 */
using System.ComponentModel;


using ElleVo.NavViewCore.Observations.DataSentences;

namespace ElleVo.NavViewCore.Observations.ViewModels
{
    [DisplayName("PKMSLLD")]
    public class PKMSLLDViewModel : DataSentenceViewModel<PKMSLLD>
    {
        public PKMSLLDViewModel(PKMSLLD pkmslld)
            : base(pkmslld)
        {
        }

        private const string auvClass = "Class: H for HUGIN/MUNIN AUV";
        /// <summary>
        /// The verbatim string keeps its line breaks, so the grid's description pane lists each
        /// source code on its own line.
        /// </summary>
        private const string measurementSource = @"Type/source of measurement: 
SG (Subsea raw GPS position), 
SI (Subsea INS), 
TR (Topside raw GPS+HiPAP) or 
TF (Topside filtered GPS+HiPAP) 
TP (Topside predicted)";

        [Browsable(false)]
        public override string Name => "PKMSLLD";

        [Category("AUV")]
        [DisplayName("Class")]
        [Description(auvClass)]
        public string Class => DataSentence.Class;

        [Category("AUV")]
        [DisplayName("Id")]
        public int Id => DataSentence.Id;

        [Category("Data")]
        [DisplayName("POSIX")]
        public double Posix => DataSentence.PosixTime;

        [Category("Data")]
        [DisplayName("UTC Time")]
        public string UtcTimeOfDay => DataSentence.MessageUtc.ToString();

        /// <summary>
        /// Latitude and Longitude carry no DisplayName, so the grid labels them with their property
        /// names.
        /// </summary>
        [Category("Position")]
        public string Latitude => DataSentence.Latitude.ToString();

        [Category("Position")]
        public string Longitude => DataSentence.Longitude.ToString();

        [Category("Position")]
        [DisplayName("Depth")]
        public string Depth => DataSentence.Depth.ToString();

        /// <summary>
        /// The three σ rows show the standard deviation of latitude, longitude and depth, each
        /// through plain ToString.
        /// </summary>
        [Category("Position")]
        [DisplayName("Latitude σ")]
        public string LatitudeStdDev => DataSentence.LatitudeStdDev.ToString();

        [Category("Position")]
        [DisplayName("Longitude σ")]
        public string LongitudeStdDev => DataSentence.LongitudeStdDev.ToString();

        [Category("Position")]
        [DisplayName("Depth σ")]
        public string DepthStdDev => DataSentence.DepthStdDev.ToString();

        /// <summary>
        /// Exposed as PositionStatus but labelled "Measurement Source" in the grid; the sentence's
        /// string is returned as it is.
        /// </summary>
        [Category("Position")]
        [Description(measurementSource)]
        [DisplayName("Measurement Source")]
        public string PositionStatus => DataSentence.MeasurementSource;
    }

}
