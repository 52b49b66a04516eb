/*
 * Turns a PKMSWPT waypoint sentence into read-only property rows for time, AUV identity, origin
 * and destination positions, and cross-track offset. Each getter reads the current DataSentence of
 * the base view model on demand.
 */
using System.ComponentModel;
using ElleVo.Common.Helpers;
using ElleVo.Geodetics;
using ElleVo.MathEx;
using ElleVo.NavViewCore.Observations.DataSentences;

namespace ElleVo.NavViewCore.Observations.ViewModels
{
    [DisplayName("PKMSWPT")]
    public class PKMSWPTViewModel : DataSentenceViewModel<PKMSWPT>
    {
        private const string auvClass = "Class: H for HUGIN/MUNIN AUV";

        public PKMSWPTViewModel(PKMSWPT pkmslld)
            : base(pkmslld) { }
        #region NMEA Sentence Properties
        /// <summary>
        /// Browsable(false) keeps Name from showing up as a row.
        /// </summary>
        [Browsable(false)]
        public override string Name => "PKMSWPT";

        [Category("Data")]
        [DisplayName("POSIX")]
        public double Posix => DataSentence.PosixTime;

        [Category("Data")]
        [DisplayName("UTC time")]
        public string UtcTimeOfDay => DataSentence.MessageUtc.ToString();

        [Category("AUV")]
        [DisplayName("Class")]
        [Description("Class: H for HUGIN/MUNIN AUV")]
        public string Class => DataSentence.Class;

        /// <summary>
        /// After Id come the waypoint rows. The origin Latitude and Longitude use their property
        /// names as labels, and the destination pair is given the same labels through DisplayName,
        /// so only the Origin or Destination category tells these rows apart.
        /// </summary>
        [Category("AUV")]
        [DisplayName("Id")]
        public int Id => DataSentence.Id;

        /// <summary>
        /// Gets the latitude of the origin wayPoint
        /// </summary>
        [Category("Origin")]
        public string Latitude => DataSentence.OriginLatitude.ToString();

        /// <summary>
        /// Gets the longitude of the origin wayPoint
        /// </summary>
        [Category("Origin")]
        public string Longitude => DataSentence.OriginLongitude.ToString();

        /// <summary>
        /// Gets the latitude of the destination wayPoint
        /// </summary>
        [Category("Destination")]
        [DisplayName("Latitude")]
        public string DestinationLatitude => DataSentence.DestinationLatitude.ToString();

        /// <summary>
        /// Gets the longitude of the destination wayPoint
        /// </summary>
        [Category("Destination")]
        [DisplayName("Longitude")]
        public string DestinationLongitude => DataSentence.DestinationLongitude.ToString();

        /// <summary>
        /// The offset is shown as ToString text and is the last row in the Destination group.
        /// </summary>
        [Category("Destination")]
        [DisplayName("Cross track offset")]
        public string CrossTrackOffset => DataSentence.CrossTrackOffset.ToString();
        #endregion
    }
}
