/*
 * Keeps the text shown for the DVL in either bottom-track or water-column mode, tracked by one
 * flag. Update(InsState) picks the mode and the filter text from the INS state; the log sentence
 * overloads fill the velocity, current and raw readings; the algorithm-status overload builds a
 * status string from the flag set that matches the mode. Because the mode decides which sentence
 * sets ValidityTime and which status bits are read, calling Update(InsState) before the other
 * overloads keeps the shown values consistent with the current source.
 */
using ElleVo.Common.Time;
using ElleVo.Common.ViewModel;
using ElleVo.IO.IxBlueIns.DataSentences;
using ElleVo.IO.IxBlueIns.Models;

namespace ElleVo.IO.IxBlueIns.ViewModels
{
    public class DvlViewModel : BindableObject
    {
        /// <summary>
        /// Single source for both mode properties: true means bottom track and false means water
        /// column, so the two modes can never both be set.
        /// </summary>
        private bool isBottomTrack;

        private string filter;
        private string status;
        /// <summary>
        /// Bottom-track velocity fields, filled by the IxSeaLogDataDataSentence overload.
        /// </summary>
        private string longitudinalVelocity;
        private string transverseVelocity;
        private string verticalVelocity;
        private string headingMisalignment;

        /// <summary>
        /// Raw log fields, filled by the IxSeaRawLogDataSentence overload regardless of mode.
        /// </summary>
        private string soundVelocity;
        private string measuredVelocity;
        private string altitude;

        /// <summary>
        /// Water-column fields, filled only by the IxSeaLogWaterDataDataSentence overload.
        /// </summary>
        private string waterLongitudinalVelocity;
        private string waterTransverseVelocity;
        private string waterVerticalVelocity;
        private string eastCurrent;
        private string eastCurrentSigma;
        private string northCurrent;
        private string northCurrentSigma;
        private string validityTime;

        /// <summary>
        /// Starts in bottom-track mode until Update(InsState) reports another source.
        /// </summary>
        public DvlViewModel()
        {
            IsBottomTrack = true;
        }

        public bool IsBottomTrack
        {
            get => isBottomTrack;
            set
            {
                // Only true is acted on; assigning false is ignored, so the mode changes only when
                // the other property is set to true. Both notifications are raised because
                // IsWaterColumn is derived from the same field.
                if (value)
                {
                    isBottomTrack = true;
                    NotifyOfPropertyChange(nameof(IsBottomTrack));
                    NotifyOfPropertyChange(nameof(IsWaterColumn));
                }
            }
        }

        /// <summary>
        /// Mirror of IsBottomTrack, computed as its negation rather than stored.
        /// </summary>
        public bool IsWaterColumn
        {
            get => !isBottomTrack;
            set
            {
                // Assigning true switches to water column; false is ignored, as in IsBottomTrack.
                if (value)
                {
                    isBottomTrack = false;
                    NotifyOfPropertyChange(nameof(IsBottomTrack));
                    NotifyOfPropertyChange(nameof(IsWaterColumn));
                }
            }
        }

        public string Filter
        {
            get => filter;
            set
            {
                // Same check-then-notify pattern as every string property here: an unchanged value
                // raises no event.
                if (filter != value)
                {
                    filter = value;
                    NotifyOfPropertyChange(nameof(Filter));
                }
            }
        }

        public string Status
        {
            get => status;
            set
            {
                if (status != value)
                {
                    status = value;
                    NotifyOfPropertyChange(nameof(Status));
                }
            }
        }

        public string LongitudinalVelocity
        {
            get => longitudinalVelocity;
            set
            {
                if (longitudinalVelocity != value)
                {
                    longitudinalVelocity = value;
                    NotifyOfPropertyChange(nameof(LongitudinalVelocity));
                }
            }
        }

        public string TransverseVelocity
        {
            get => transverseVelocity;
            set
            {
                if (transverseVelocity != value)
                {
                    transverseVelocity = value;
                    NotifyOfPropertyChange(nameof(TransverseVelocity));
                }
            }
        }

        public string VerticalVelocity
        {
            get => verticalVelocity;
            set
            {
                if (verticalVelocity != value)
                {
                    verticalVelocity = value;
                    NotifyOfPropertyChange(nameof(VerticalVelocity));
                }
            }
        }

        public string HeadingMisalignment
        {
            get => headingMisalignment;
            set
            {
                if (headingMisalignment != value)
                {
                    headingMisalignment = value;
                    NotifyOfPropertyChange(nameof(HeadingMisalignment));
                }
            }
        }

        public string SoundVelocity
        {
            get => soundVelocity;
            set
            {
                if (soundVelocity != value)
                {
                    soundVelocity = value;
                    NotifyOfPropertyChange(nameof(SoundVelocity));
                }
            }
        }

        public string MeasuredVelocity
        {
            get => measuredVelocity;
            set
            {
                if (measuredVelocity != value)
                {
                    measuredVelocity = value;
                    NotifyOfPropertyChange(nameof(MeasuredVelocity));
                }
            }
        }

        public string Altitude
        {
            get => altitude;
            set
            {
                if (altitude != value)
                {
                    altitude = value;
                    NotifyOfPropertyChange(nameof(Altitude));
                }
            }
        }

        public string WaterLongitudinalVelocity
        {
            get => waterLongitudinalVelocity;
            set
            {
                if (waterLongitudinalVelocity != value)
                {
                    waterLongitudinalVelocity = value;
                    NotifyOfPropertyChange(nameof(WaterLongitudinalVelocity));
                }
            }
        }

        public string WaterTransverseVelocity
        {
            get => waterTransverseVelocity;
            set
            {
                if (waterTransverseVelocity != value)
                {
                    waterTransverseVelocity = value;
                    NotifyOfPropertyChange(nameof(WaterTransverseVelocity));
                }
            }
        }

        public string WaterVerticalVelocity
        {
            get => waterVerticalVelocity;
            set
            {
                if (waterVerticalVelocity != value)
                {
                    waterVerticalVelocity = value;
                    NotifyOfPropertyChange(nameof(WaterVerticalVelocity));
                }
            }
        }

        public string EastCurrent
        {
            get => eastCurrent;
            set
            {
                if (eastCurrent != value)
                {
                    eastCurrent = value;
                    NotifyOfPropertyChange(nameof(EastCurrent));
                }
            }
        }

        public string EastCurrentSigma
        {
            get => eastCurrentSigma;
            set
            {
                if (eastCurrentSigma != value)
                {
                    eastCurrentSigma = value;
                    NotifyOfPropertyChange(nameof(EastCurrentSigma));
                }
            }
        }

        public string NorthCurrent
        {
            get => northCurrent;
            set
            {
                if (northCurrent != value)
                {
                    northCurrent = value;
                    NotifyOfPropertyChange(nameof(NorthCurrent));
                }
            }
        }

        public string NorthCurrentSigma
        {
            get => northCurrentSigma;
            set
            {
                if (northCurrentSigma != value)
                {
                    northCurrentSigma = value;
                    NotifyOfPropertyChange(nameof(NorthCurrentSigma));
                }
            }
        }

        /// <summary>
        /// Shared by both modes; which sentence writes it depends on the mode flag at the time of
        /// the update, so it shows the validity time of the active source.
        /// </summary>
        public string ValidityTime
        {
            get => validityTime;
            set
            {
                if (validityTime != value)
                {
                    validityTime = value;
                    NotifyOfPropertyChange(nameof(ValidityTime));
                }
            }
        }

        public void Update(InsState state)
        {
            // The source drives both the mode flag and which filter sentence supplies the Filter
            // text.
            var dvlSource = state.GetDvlSource();

            // Sources other than Bottom and WaterColumn fall through both branches, leaving the
            // mode and Filter as they were.
            if (dvlSource == DvlSource.Bottom)
            {
                IsBottomTrack = true;

                var filter = state.BottomTrackFilterSentence;

                // A null filter sentence leaves the previous Filter text, which after a mode
                // switch may still be the other mode's filter.
                if (filter != null)
                    Filter = filter.Filter.ToString();
            }
            else if (dvlSource == DvlSource.WaterColumn)
            {
                // Setting IsWaterColumn true also raises IsBottomTrack's notification, so views
                // bound to either mode update.
                IsWaterColumn = true;

                // In water-column mode the filter text comes from the water-track filter sentence
                // rather than the bottom-track one.
                var filter = state.WaterTrackFilterSentence;
                if (filter != null)
                    Filter = filter.Filter.ToString();
            }
        }

        public void Update(IxSeaLogDataDataSentence logDs)
        {
            if (logDs == null)
            {
                return;
            }

            LongitudinalVelocity = logDs.LongitudinalVelocity.ToString();
            TransverseVelocity = logDs.TransverseVelocity.ToString();
            VerticalVelocity = logDs.VerticalVelocity.ToString();
            HeadingMisalignment = logDs.HeadingMisalignment.ToString();

            // ValidityTime comes from this sentence only in bottom-track mode; the velocities
            // above are refreshed regardless of mode.
            if (IsBottomTrack)
                ValidityTime = logDs.ValidityTime.ToTimeUserString();
        }

        /// <summary>
        /// Raw log readings are shown in both modes, with no mode check.
        /// </summary>
        public void Update(IxSeaRawLogDataSentence logDs)
        {
            if (logDs == null)
            {
                return;
            }

            SoundVelocity = logDs.SoundVelocity.ToString();
            MeasuredVelocity = logDs.MeasuredVelocity.ToString();
            Altitude = logDs.Altitude.ToString();
        }

        /// <summary>
        /// Fills the water-track velocities, the current speeds and their sigmas; null input is
        /// ignored, as in the other overloads.
        /// </summary>
        public void Update(IxSeaLogWaterDataDataSentence logDs)
        {
            if (logDs == null)
            {
                return;
            }

            WaterLongitudinalVelocity = logDs.LongitudinalVelocity.ToString();
            WaterTransverseVelocity = logDs.TransverseVelocity.ToString();
            WaterVerticalVelocity = logDs.VerticalVelocity.ToString();
            EastCurrent = logDs.EastCurrentSpeed.ToString();
            EastCurrentSigma = logDs.SigmaEastCurrentSpeed.ToString();
            NorthCurrent = logDs.NorthCurrentSpeed.ToString();
            NorthCurrentSigma = logDs.SigmaNorthCurrentSpeed.ToString();

            // Mirror of the bottom-track overload: ValidityTime comes from here only in
            // water-column mode.
            if (IsWaterColumn)
                ValidityTime = logDs.ValidityTime.ToTimeUserString();
        }

        public void Update(AlgorithmStatusDataSentence algSentence)
        {
            if (algSentence == null)
            {
                return;
            }

            // Bottom track reads the LSB LOG_* flags and water column the MSB WATERTRACK_* flags;
            // IsWaterColumn is the negation of IsBottomTrack, so one branch always runs. With
            // LOG_RECEIVED and LOG_VALID set the text is "DVL Received Valid".
            var algStatus = string.Empty;
            if (IsBottomTrack)
            {
                if (algSentence.LsbStatus.HasFlag(AlgorithmStatusDataSentence.LsbBits.LOG_WAITING))
                    algStatus += "DVL Waiting";

                if (algSentence.LsbStatus.HasFlag(AlgorithmStatusDataSentence.LsbBits.LOG_RECEIVED))
                    algStatus += "DVL Received";

                if (algSentence.LsbStatus.HasFlag(AlgorithmStatusDataSentence.LsbBits.LOG_VALID))
                    algStatus += " Valid";

                if (algSentence.LsbStatus.HasFlag(AlgorithmStatusDataSentence.LsbBits.LOG_REJECTED))
                    algStatus += " Rejected";
            }
            else if (IsWaterColumn)
            {
                // The water-track flags sit in the MSB word, unlike the LOG_* flags in the LSB
                // word, so switching modes changes which half of the status is read.
                if (algSentence.MsbStatus.HasFlag(AlgorithmStatusDataSentence.MsbBits.WATERTRACK_WAITING))
                    algStatus += "DVL Water Track Waiting";

                if (algSentence.MsbStatus.HasFlag(AlgorithmStatusDataSentence.MsbBits.WATERTRACK_RECEIVED))
                    algStatus += "DVL Water Track Received";

                if (algSentence.MsbStatus.HasFlag(AlgorithmStatusDataSentence.MsbBits.WATERTRACK_VALID))
                    algStatus += " Valid";

                if (algSentence.MsbStatus.HasFlag(AlgorithmStatusDataSentence.MsbBits.WATERTRACK_REJECTED))
                    algStatus += " Rejected";
            }

            // Status is replaced on every non-null sentence, becoming empty when none of the
            // mode's flags are set; the change check in its setter suppresses the event when the
            // text repeats.
            Status = algStatus;
        }
    }
}
