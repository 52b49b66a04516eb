/*
 * Shows an NMEA VTG sentence in a property grid as strings in the Data category: true and magnetic
 * track made good, speed over ground and fix quality. Angles use ToDisplayAngleString and speed
 * uses ToSpeedDisplayString, so their formatting lives in those extension methods. Update accepts
 * only NmeaVtg sentences into the base DataSentence, and the private accessor casts it back on
 * each read.
 */
namespace ElleVo.NavViewCore.Observations.ViewModels
{
    using System.ComponentModel;
    using ElleVo.NavViewCore.Observations.DataSentences;

    [DisplayName("NMEA VTG")]
    public class NmeaVtgViewModel : NmeaDataSentenceViewModel
    { 
        const string FixQualityDescription = 
             "Fix quality:\r\n" +
             "0 = invalid\r\n" +
             "1 = GPS fix (SPS)\r\n" +
             "2 = DGPS fix\r\n" +
             "3 = PPS fix\r\n" +
             "4 = Real Time Kinematic\r\n" +
             "5 = Float RTK\r\n" +
             "6 = Estimated\r\n" +
             "7 = Manual input mode\r\n" +
             "8 = Simulation mode";
        /// <summary>
        /// Initializes a new instance of the <see cref="NmeaVtgViewModel"/> class.
        /// </summary>
        /// <param name="nmeaVtg">The NMEA VTG datasentence.</param>
        public NmeaVtgViewModel(NmeaVtg nmeaVtg)
            : base(nmeaVtg)
        { 
        }

        /// <summary>
        /// Updates the view model with observed values
        /// </summary>
        /// <param name="dataSentence">The data sentence.</param>
        public override void Update(DataSentence dataSentence)
        {
            // Sentences of other types, and null, are ignored, so the view keeps its last VTG
            // data.
            var obs = dataSentence as NmeaVtg;
            if (obs != null)
            {
                this.DataSentence = obs;
            }
        }

        /// <summary>
        /// Gets the name of the data sentence.
        /// </summary>
        /// <value>
        /// The name.
        /// </value>
        [Browsable(false)]
        public override string Name
        {
            get { return "NMEA VTG"; }
        }

        private NmeaVtg NmeaVtg
        {
            get
            {
                return this.DataSentence as NmeaVtg;
            }
        }

        [Category("Data")]
        [DisplayName("Track Made Good (True)")]
        public string TrackMadeGoodTrue
        {
            // Both track rows share the same angle formatting, so true and magnetic values read
            // alike.
            get { return NmeaVtg.TrackMadeGoodTrue.ToDisplayAngleString(); }
        }

        [Category("Data")]
        [DisplayName("Track Made Good (Magnetic)")]
        public string TrackMadeGoodMagnetic
        {
            get { return NmeaVtg.TrackMadeGoodMagnetic.ToDisplayAngleString(); }
        }

        [Category("Data")]
        [DisplayName("Speed Over Ground")]
        public string SpeedOverGround
        {
            // The row is labelled Speed Over Ground but reads the sentence's GroundSpeed,
            // formatted by ToSpeedDisplayString.
            get { return NmeaVtg.GroundSpeed.ToSpeedDisplayString(); }
        }

        [Category("Data")]
        [DisplayName("Fix Quality")]
        [Description(
            "Fix quality:\r\n" +
            "0 = invalid\r\n" +
            "1 = GPS fix (SPS)\r\n" +
            "2 = DGPS fix\r\n" +
            "3 = PPS fix\r\n" +
            "4 = Real Time Kinematic\r\n" +
            "5 = Float RTK\r\n" +
            "6 = Estimated\r\n" +
            "7 = Manual input mode\r\n" +
            "8 = Simulation mode")]
        public string FixQuality
        {
            // The fix quality is shown as a raw code converted with ToString. The Description
            // attribute on this property lists what each code means, so the grid can show that
            // text next to the value.
            get { return NmeaVtg.FixQuality.ToString(); }
        }
    }
}
