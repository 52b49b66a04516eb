/*
 * Presents an RTCM2 observation's header fields as read-only properties grouped under the "Header
 * Data" category, each with a display name. Create chooses the concrete view model from the
 * telegram type: a type 3 telegram gets a subclass that also exposes X, Y and Z coordinates. Every
 * property reads through Obs, so values always reflect the wrapped telegram.
 */
using System.ComponentModel;
using ElleVo.NavViewCore.Observations;
using ElleVo.NavViewCore.Observations.ViewModels;

namespace ElleVo.NavViewCore.RTCM.RTCM2.ObservationViewModels
{
    [DisplayName("RTCM2")]
    public class Rtcm2TelegramObservationViewModel : ObservationViewModel
    {
        /// <summary>
        /// Tests the telegram's runtime type. RTCM2MessageType3 gets the coordinate-bearing
        /// subclass, and every other telegram type gets this base view model.
        /// </summary>
        public static Rtcm2TelegramObservationViewModel Create(RTCM2Observation observation)
        {
            if (observation.RTCM2Telegram is RTCM2MessageType3)
            {
                return new Rtcm2TelegramMessage3ViewModel(observation);
            }
            else
            {
                return new Rtcm2TelegramObservationViewModel(observation);
            }
        }

        public Rtcm2TelegramObservationViewModel(RTCM2Observation observation) : base(observation)
        {
        }
        /// <summary>
        /// Casts the base class's observation back to RTCM2Observation. Both constructors accept
        /// only RTCM2Observation, and every header property dereferences this value.
        /// </summary>
        protected RTCM2Observation Obs => observation as RTCM2Observation;

        [Category("Header Data")]
        [DisplayName("RTCM2 Message Type")]
        public int MessageType => Obs.RTCM2Telegram.Header1.MessageType;

        [Category("Header Data")]
        [DisplayName("Station ID")]
        public int StationId => Obs.RTCM2Telegram.Header1.StationID;

        [Category("Header Data")]
        [DisplayName("Modified Z-Count")]
        public double ModifiedZCount => Obs.RTCM2Telegram.Header2.ModifiedZCountSeconds;

        [Category("Header Data")]
        [DisplayName("Sequence Number")]
        public int SequenceNumber => Obs.RTCM2Telegram.Header2.SequenceNumber;

        [Category("Header Data")]
        [DisplayName("Number of Words")]
        public int NumberOfWords => Obs.RTCM2Telegram.Header2.NumberOfDataWords;

        [Category("Header Data")]
        [DisplayName("Station Health")]
        public string StationHealth => Obs.RTCM2Telegram.Header2.Health.ToString();
    }

    /// <summary>
    /// Type 3 Observation View Model 
    /// </summary>
    public class Rtcm2TelegramMessage3ViewModel : Rtcm2TelegramObservationViewModel
    {
        public Rtcm2TelegramMessage3ViewModel(RTCM2Observation obs) : base(obs)
        {
        }
        /// <summary>
        /// This cast is null unless the telegram is RTCM2MessageType3. Create only builds this
        /// class for type 3, but the public constructor does not check, so a direct caller must
        /// pass a type 3 telegram.
        /// </summary>
        RTCM2MessageType3 message => Obs.RTCM2Telegram as RTCM2MessageType3;

        public Common.Units.Length XCoordinate => message.XCoordinate;
        public Common.Units.Length YCoordinate => message.YCoordinate;
        public Common.Units.Length ZCoordinate => message.ZCoordinate;
    }
}
