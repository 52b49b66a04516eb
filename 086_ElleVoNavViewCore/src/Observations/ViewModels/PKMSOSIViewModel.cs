/*
 * Lays out a parsed PKMSOSI sentence for the property grid. It shows the POSIX and UTC times under
 * "Data". Under "AUV" it shows the vehicle's class and id, ship name, distances to bow, stern,
 * port and starboard, and optional information. Each property reads DataSentence from the
 * DataSentenceViewModel base on every get. Distances go through ToString, and the text fields are
 * passed on unchanged.
 */
using System.ComponentModel;


using ElleVo.NavViewCore.Observations.DataSentences;

namespace ElleVo.NavViewCore.Observations.ViewModels
{
    internal class PKMSOSIViewModel : DataSentenceViewModel<PKMSOSI>
    {
        public PKMSOSIViewModel(PKMSOSI value)
            : base(value)
        {
        }


        private const string auvClass = "Class: H for HUGIN/MUNIN AUV";

        [Browsable(false)]
        public override string Name => "PKMSOSI";

        [Category("Data")]
        [DisplayName("POSIX")]
        public double Posix => DataSentence.PosixTime;

        [Category("AUV")]
        [DisplayName("Class")]
        [Description(auvClass)]
        public string Class => DataSentence.Class;

        [Category("AUV")]
        [DisplayName("Id")]
        public int Id => DataSentence.Id;

        [Category("Data")]
        [DisplayName("UTC time")]
        public string UtcTimeOfDay => DataSentence.MessageUtc.ToString();

        /// <summary>
        /// Labelled "Ship name" in the grid and returns the sentence's ShipName string as it is.
        /// </summary>
        [Category("AUV")]
        [DisplayName("Ship name")]
        public string HuginOsVersion => DataSentence.ShipName;

        /// <summary>
        /// The four distances to bow, stern, port and starboard use their type's default ToString,
        /// with no unit added here.
        /// </summary>
        [Category("AUV")]
        [DisplayName("Distance to bow")]
        public string DistanceToBow => DataSentence.DistanceToBow.ToString();

        [Category("AUV")]
        [DisplayName("Distance to stern")]
        public string DistanceToStern => DataSentence.DistanceToStern.ToString();

        [Category("AUV")]
        [DisplayName("Distance to port")]
        public string DistanceToPort => DataSentence.DistanceToPort.ToString();

        [Category("AUV")]
        [DisplayName("Distance to starboard")]
        public string DistanceToStarboard => DataSentence.DistanceToStarboard.ToString();

        [Category("AUV")]
        [DisplayName("Optional infomration")]
        public string OptionalInformation => DataSentence.OptionalInformation;
    }
}
