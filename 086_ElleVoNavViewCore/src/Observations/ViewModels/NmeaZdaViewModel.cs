namespace ElleVo.NavViewCore.Observations.ViewModels
{
    using System;
    using System.ComponentModel;
    using ElleVo.Common.Time;

    /// <summary>
    /// ViewModel for NMEA ZDA messages.
    /// </summary>
    [DisplayName("NMEA ZDA")]
    public class NmeaZdaViewModel : NmeaDataSentenceViewModel
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="NmeaZdaViewModel"/> class.
        /// </summary>
        /// <param name="nmeaZda">The NMEA ZDA datasentence.</param>
        public NmeaZdaViewModel(NmeaZda nmeaZda)
            : base(nmeaZda)
        {
        }

        /// <summary>
        /// Updates the view model with observed values
        /// </summary>
        /// <param name="dataSentence">The data sentence.</param>
        public override void Update(DataSentence dataSentence)
        {
            // Sentences of other types are ignored; the time rows keep the last ZDA values.
            var obs = dataSentence as NmeaZda;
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
            get { return "NMEA ZDA"; }
        }

        private NmeaZda NmeaZda
        {
            get { return this.DataSentence as NmeaZda; }
        }

        [Category("Data")]
        [DisplayName("UTC Time of Day")]
        public string UtcTimeOfDay
        {
            // Both rows derive from the one MessageUtc value, so date and time always come from
            // the same sentence.
            get { return this.NmeaZda.MessageUtc.TimeOfDay.ToString(); }
        }

        [Category("Data")]
        [DisplayName("UTC Date")]
        public string UtcDate
        {
            // Formatted as UTC so the date is not shifted into local time.
            get { return this.NmeaZda.MessageUtc.ToDateUserString(DateTimeKind.Utc); }
        }
    }
}
