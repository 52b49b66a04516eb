/*
 * Shows an NMEA RMC sentence as string rows in a property grid: UTC time and date, latitude and
 * longitude, the validity flag, speed, track made good and magnetic variation. With no access
 * modifier the class is internal to its assembly. Update replaces the base DataSentence only with
 * another NmeaRmc. The private accessor casts it back on each read, so all rows describe the same
 * sentence.
 */
namespace ElleVo.NavViewCore.Observations.ViewModels
{
    using System;
    using System.ComponentModel;
    using ElleVo.Common.Time;

    /// <summary>
    /// ViewModel for NMEA RMC messages.
    /// </summary>
    [DisplayName("NMEA RMC")]
    class NmeaRmcViewModel : NmeaDataSentenceViewModel
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="NmeaRmcViewModel"/> class.
        /// </summary>
        /// <param name="nmeaRmc">The NMEA RMC datasentence.</param>
        public NmeaRmcViewModel(NmeaRmc nmeaRmc)
            : base(nmeaRmc)
        {
        }

        /// <summary>
        /// Updates the view model with observed values
        /// </summary>
        /// <param name="dataSentence">The data sentence.</param>
        public override void Update(DataSentence dataSentence)
        {
            // Non-RMC sentences and null are ignored, leaving the previous data displayed.
            var obs = dataSentence as NmeaRmc;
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
            get { return "NMEA RMC"; }
        }

        private NmeaRmc NmeaRmc
        {
            get { return this.DataSentence as NmeaRmc; }
        }

        [Category("Data")]
        [DisplayName("UTC Time of Day")]
        public string UtcTimeOfDay
        {
            get { return this.NmeaRmc.UtcTimeOfDay.ToString(); }
        }

        [Category("Data")]
        [DisplayName("UTC Date")]
        public string UtcDate
        {
            // The date is formatted by ToDateUserString, which is told through DateTimeKind.Utc
            // that the value is UTC.
            get { return this.NmeaRmc.UtcDate.ToDateUserString(DateTimeKind.Utc); }
        }

        [Category("Data")]
        [DisplayName("Latitude")]
        public string Latitude
        {
            // Latitude and longitude come from the sentence's Geographic2D value and use its own
            // ToString format.
            get { return this.NmeaRmc.Geographic2D.Lat.ToString(); }
        }

        [Category("Data")]
        [DisplayName("Longitude")]
        public string Longitude
        {
            get { return this.NmeaRmc.Geographic2D.Lon.ToString(); }
        }

        [Category("Data")]
        [DisplayName("Valid")]
        public string Valid
        {
            get { return this.NmeaRmc.IsValid.ToString(); }
        }

        [Category("Data")]
        [DisplayName("Speed Over Ground")]
        public string SpeedOverGround
        {
            // Speed over ground and magnetic variation are shown with their types' default
            // ToString, with no unit-specific formatting in this class.
            get { return this.NmeaRmc.SpeedOverGround.ToString(); }
        }

        [Category("Data")]
        [DisplayName("Track Made Good")]
        [Description("True")]
        public string TrackMadeGood
        {
            // The Description attribute labels this single track value as the true track.
            get { return this.NmeaRmc.TrackMadeGood.ToString(); }
        }

        [Category("Data")]
        [DisplayName("Magnetic Variation")]
        public string MagneticVariation
        {
            get { return this.NmeaRmc.MagneticVariation.ToString(); }
        }
    }
}
