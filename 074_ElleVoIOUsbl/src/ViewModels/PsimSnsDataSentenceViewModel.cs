using System;
using System.ComponentModel;
using ElleVo.Common;
using ElleVo.Common.Extensions;
using ElleVo.Common.Helpers;
using ElleVo.Common.Time;
using ElleVo.IO.Usbl.DataSentences;
using ElleVo.NavViewCore.Observations;
using ElleVo.NavViewCore.Observations.ViewModels;

namespace ElleVo.IO.Usbl.ViewModels
{
    /// <summary>
    ///     A class for PSIMSNS view models
    /// </summary>
    [DisplayName("PSIMSNS")]
    public class PsimSnsDataSentenceViewModel : DataSentenceViewModel
    {
        #region Constructors

        /// <summary>
        ///     The PSIMSNS view model class constructor
        /// </summary>
        public PsimSnsDataSentenceViewModel(
            PsimSnsDataSentence psimSnsDataSentence):base(psimSnsDataSentence)
        {
          
        } 

        #endregion // Constructors

        #region Update

        /// <summary>
        /// Updates the specified data sentence.
        /// </summary>
        /// <param name="dataSentence">The data sentence.</param>
        public override void Update(DataSentence dataSentence)
        {
            // Update can receive any DataSentence; the cast gives null for other sentence types,
            // and those are ignored so the last PSIMSNS sentence stays shown.
            var sentence = dataSentence as PsimSnsDataSentence;
            if (sentence != null)
            {
                // Every getter reads through the typed property below, so each one reflects this
                // sentence the next time it is read.
                DataSentence = sentence;
            }
        }
        #endregion
        #region Publics

        #region SentenceLabel

        /// <summary>
        ///     The sentence label
        /// </summary>
        [Browsable(false)]
        public override string Name
        {
            get { return "PSIMSNS"; }
        }

        #endregion // SentenceLabel

        /// <summary>
        /// Cast again on each read. The getters assume the held sentence is a PsimSnsDataSentence
        /// and would throw NullReferenceException on any other type; Update only ever assigns this
        /// type.
        /// </summary>
        PsimSnsDataSentence PsimSnsDataSentence
        {
            get { return DataSentence as PsimSnsDataSentence; }
        }


        #region TimeStamp

        /// <summary>
        /// Gets the time stamp.
        /// </summary>
        ///
        /// <value>
        /// The time stamp.
        /// </value>
        [Category("Data")]
        [DisplayName("Timestamp")]
        public String TimeStamp
        {
            // The system clock time is converted to UTC before formatting, but MessageTime below
            // is formatted without that conversion.
            get { return PsimSnsDataSentence.ActualSystemTime.UtcFromSystem().ToTimeUserString(); }
        }

        #endregion // TimeStamp

        #region MessageTime

        /// <summary>
        /// Gets the message time.
        /// </summary>
        ///
        /// <value> The message time. </value>
        [Category("Data")]
        [DisplayName("Message Time")]
        public String MessageTime
        {
            // Formatted as carried by the sentence; the sentence's own UTC flag is shown
            // separately under Is Utc.
            get { return PsimSnsDataSentence.MessageTime.ToTimeUserString(); }
        }

        #endregion // MessageTime

        #region PosItem

        /// <summary>
        /// Gets the pos item.
        /// </summary>
        ///
        /// <value>
        /// The pos item.
        /// </value>
        [Category("Data")]
        [DisplayName("Pos Item")]
        [Description("The position item to which the sentence is associated")]
        public String PosItem
        {
            // The sentence Id is shown under the Pos Item label.
            get { return PsimSnsDataSentence.Id.ToString(); }
        }

        #endregion // PosItem

        #region Tranceiver

        /// <summary>
        /// Spelt as on the PsimSnsDataSentence member it reads; DisplayName fixes the label users
        /// see.
        /// </summary>
        [Category("Data")]
        [DisplayName("Tranceiver")]
        public String Tranceiver
        {
            get { return PsimSnsDataSentence.Tranceiver.ToString(); }
        }

        #endregion // Tranceiver

        #region Transducer

        /// <summary>
        /// Gets the transducer.
        /// </summary>
        ///
        /// <value> The transducer. </value>
        [Category("Data")]
        [DisplayName("Transducer")]
        public String Transducer
        {
            get { return PsimSnsDataSentence.Transducer.ToString(); }
        }

        #endregion // Transducer
        #region Roll

        /// <summary>
        /// Gets the roll.
        /// </summary>
        ///
        /// <value> The roll. </value>
        [Category("Data")]
        [DisplayName("Roll")]
        public String Roll
        {
            get
            {
                // Vessel angles here are shown with plain ToString, so they are neither normalized
                // nor formatted like the PSONUSBL view's angles.
                return PsimSnsDataSentence.UsblData.VesselRoll.ToString();
            }
        }

        #endregion // Roll

        #region Pitch

        /// <summary>
        /// Gets the pitch.
        /// </summary>
        ///
        /// <value> The pitch. </value>
        [Category("Data")]
        [DisplayName("Pitch")]
        public String Pitch
        {
            get
            {
                return PsimSnsDataSentence.UsblData.VesselPitch.ToString();
            }
        }

        #endregion // Pitch

        #region Heave

        /// <summary>
        /// Gets the heave.
        /// </summary>
        ///
        /// <value> The heave. </value>
        [Category("Data")]
        [DisplayName("Heave")]
        public String Heave
        {
            // Heave is also shown with plain ToString, not ToDistanceString.
            get { return PsimSnsDataSentence.UsblData.VesselHeave.ToString(); }
        }

        #endregion // Heave

        #region Heading

        /// <summary>
        /// Gets the heading.
        /// </summary>
        ///
        /// <value> The heading. </value>
        [Category("Data")]
        [DisplayName("Heading")]
        public String Heading
        {
            get
            {
                // Heading is not passed through NormalizePositive here, unlike the PSONUSBL view,
                // so it shows as received.
                return PsimSnsDataSentence.UsblData.VesselHeading.ToString();
            }
        }

        #endregion // Heading

        [Category("Data")]
        [DisplayName("Tag")]
        public string Tag
        {
            get { return PsimSnsDataSentence.Tag.ToString(); }
        }
        #region IsTimeUtc

        /// <summary>
        /// Gets a value indicating whether this instance is UTC.
        /// </summary>
        ///
        /// <value>
        /// true if this instance is UTC, false if not.
        /// </value>
        [Category("Data")]
        [DisplayName("Is Utc")]
        public string IsTimeUtc
        {
            get { return PsimSnsDataSentence.IsTimeUtc.ToString(); }
        }

        #endregion // IsTimeUtc

        #region IsSoundVelocityProfileUsed

        /// <summary>
        /// Gets a value indicating whether a sound velocity profile is used.
        /// </summary>
        ///
        /// <value>
        /// true if a sound velocity profile is used, false if not.
        /// </value>
        [Category("Data")]
        [DisplayName("Is SVP Used")]
        public string IsSoundVelocityProfileUsed
        {
            get { return PsimSnsDataSentence.IsSoundVelocityProfileUsed.ToString(); }
        }

        #endregion // IsSoundVelocityProfileUsed

        #region Synced

        /// <summary>
        /// Gets a value indicating whether this instance is time synced.
        /// </summary>
        ///
        /// <value>
        /// true if this instance is time synced, false if not.
        /// </value>
        [Category("Data")]
        [DisplayName("Is Time Synced")]
        public string IsTimeSynced
        {
            get { return PsimSnsDataSentence.IsTimeSynced.ToString(); }
        }

        #endregion // Synced

        #region TimeAge

        /// <summary>
        /// Gets the time age.
        /// </summary>
        ///
        /// <value>
        /// The time age.
        /// </value>
        [Category("Data")]
        [DisplayName("Time Age")]
        public String TimeAge
        {
            // TimeAge uses ToAgeString, not the ToAgeSecondsString used for latency in the PSIMSSB
            // and PSONUSBL views.
            get { return (PsimSnsDataSentence.TimeAge).ToAgeString(); }
        }

        #endregion // TimeAge

        #endregion // Publics
    }
}
