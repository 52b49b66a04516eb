/*
 * Shows the most recent PSIMGPS sentence as read-only, formatted string properties; the attributes
 * group, label or hide each one when the properties are displayed. Update replaces the held
 * sentence only when the incoming one is a PsimGpsDataSentence. Every getter reads through a
 * private cast of the base DataSentence, so each read reflects the latest accepted sentence. North
 * and East pick geographic or metric formatting from the sentence's IsGeographic flag.
 */
using System.ComponentModel;
using ElleVo.Common.Time;
using ElleVo.IO.Usbl.DataSentences;
using ElleVo.NavViewCore.Observations.ViewModels;
using ElleVo.Common.Helpers;
using ElleVo.Common.Units;

namespace ElleVo.IO.Usbl.ViewModels
{
    [DisplayName("PSIMGPS")]
    public class PsimGpsDataSentenceViewModel : DataSentenceViewModel
    {
        /// <summary>
        /// The sentence becomes the initially held DataSentence, and null goes to the base as the
        /// second argument.
        /// </summary>
        public PsimGpsDataSentenceViewModel(PsimGpsDataSentence dataSentence)
            : base(dataSentence, null)
        {
        }

        #region overrides

        public override void Update(NavViewCore.Observations.DataSentence dataSentence)
        {
            // Sentences of any other type, and null, fall through both checks, so the view keeps
            // showing the last PSIMGPS values.
            if (dataSentence is PsimGpsDataSentence)
            {
                var localdataSentence = dataSentence as PsimGpsDataSentence;
                if (localdataSentence != null)
                {
                    DataSentence = localdataSentence;
                }
            }
        }

        #endregion

        #region properties

        [Browsable(false)]
        public override string Name
        {
            get { return "PSIMGPS"; }
        }

        /// <summary>
        /// Re-casts the base DataSentence on every read and yields null if the base holds something
        /// else.
        /// </summary>
        private PsimGpsDataSentence PsimGpsDataSentence
        {
            get { return DataSentence as PsimGpsDataSentence; }
        }

        [Category("Time")]
        [DisplayName("Timestamp")]
        public string TimeStamp
        {
            // Converts the sentence's system time to UTC through TimeController, while MessageTime
            // below formats the UTC time carried in the message itself.
            get { return TimeController.UtcFromSystem(PsimGpsDataSentence.ActualSystemTime).ToTimeUserString(); }
        }

        [Category("Time")]
        [DisplayName("Message Time")]
        public string MessageTime
        {
            get { return PsimGpsDataSentence.MessageUtc.ToTimeUserString(); }
        }

        [Category("Time")]
        [DisplayName("Latency")]
        public string Latency
        {
            get { return PsimGpsDataSentence.Latency.ToAgeSecondsString(); }
        }

        [Category("Data")]
        [DisplayName("North")]
        [Description("North field value")]
        public string North
        {
            get
            {
                // With no PSIMGPS sentence held, the placeholder "--" is shown instead of a value.
                if (PsimGpsDataSentence == null)
                    return "--";

                // With IsGeographic set, NorthField is read as a latitude; otherwise it is a
                // distance, so 25.5 becomes Length.FromMetres(25.5).
                return PsimGpsDataSentence.IsGeographic
                    ? new Latitude(PsimGpsDataSentence.NorthField).ToString()
                    : Length.FromMetres(PsimGpsDataSentence.NorthField).ToString();
            }
        }

        [Category("Data")]
        [DisplayName("East")]
        [Description("East field value")]
        public string East
        {
            get
            {
                if (PsimGpsDataSentence == null)
                    return "--";

                // Mirrors North, using Longitude for geographic sentences.
                return PsimGpsDataSentence.IsGeographic
                    ? new Longitude(PsimGpsDataSentence.EastField).ToString()
                    : Length.FromMetres(PsimGpsDataSentence.EastField).ToString();
            }
        }

        #endregion
    }
}
