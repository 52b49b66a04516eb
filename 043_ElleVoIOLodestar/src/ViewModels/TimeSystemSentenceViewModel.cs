/*
 * Shows one time-system sentence as text: Lodestar time, UTC time, time since the last update, a
 * standard deviation, the time source, ZDA and one-PPS counts with their rejection counts, and a
 * filter reset count. Update swaps in the new sentence only when it is TimeSystemData and raises
 * no change notifications itself. Each getter formats one field of the current sentence on every
 * read, so nothing is cached between updates.
 */
using ElleVo.IO.Lodestar.Models;
using System.ComponentModel;
using Caliburn.Micro;
using ElleVo.Common;
using ElleVo.NavViewCore.Observations;
using ElleVo.NavViewCore.Observations.ViewModels;

namespace ElleVo.IO.Lodestar.ViewModels
{
    class TimeSystemSentenceViewModel : DataSentenceViewModel
    {
        public TimeSystemSentenceViewModel(TimeSystemData dataSentence) : base(dataSentence)
        {
        }

        public override void Update(DataSentence dataSentence)
        {
            var newObject = dataSentence as TimeSystemData;
            // A null result means another sentence type or null input, and the previous sentence
            // stays shown.
            if (newObject == null)
                return;

            DataSentence = newObject;
        }

        [Browsable(false)]
        public override string Name
        {
            get
            {
                return "Time System";
            }
        }

        private TimeSystemData TimeSystemData
        {
            // Only TimeSystemData is stored by the constructor and Update, so this cast succeeds
            // for sentences set through this class.
            get { return DataSentence as TimeSystemData; }
        }

        [Category("Time System")]
        [DisplayName("Time (LodeStar)")]
        public string SysTime
        {
            get
            {
                // Uses the same hundredths pattern as the other Lodestar time fields.
                return TimeSystemData.SonSystemTime.ToString(@"hh\:mm\:ss\.ff");
            }
        }


        [Category("Time System")]
        [DisplayName("UTC Time")]
        public string UtcTimeOfDay
        {
            get
            {
                // No pattern is given, so UtcTime's text follows its own default ToString and can
                // look different from the neighbouring time rows.
                return TimeSystemData.UtcTime.ToString();
            }
        }

        [Category("Time System")]
        [DisplayName("Time Since Update")]
        public string TimeSinceUpdate
        {
            get
            {
                // Uses the same pattern as the Lodestar time, so 1.239 seconds since update shows
                // as 00:00:01.23.
                return TimeSystemData.TimeSinceUpdate.ToString(@"hh\:mm\:ss\.ff");
            }
        }

        [Category("Time System")]
        [DisplayName("Std Dev")]
        public string StdDev
        {
            get
            {
                // The "0.00" format rounds to two decimals, so 0.1266 shows as 0.13 and 2.5 as
                // 2.50.
                return TimeSystemData.StdDev.ToString("0.00");
            }
        }

        [Category("Time System")]
        [DisplayName("Source")]
        public string Source
        {
            get
            {
                // Source is shown by its default ToString with no mapping here.
                return TimeSystemData.Source.ToString();
            }
        }

        [Category("Time System")]
        [DisplayName("Zda Count")]
        public string ZdaCount
        {
            get
            {
                return TimeSystemData.ZdaCount.ToString();
            }
        }

        [Category("Time System")]
        [DisplayName("Zda Rej Count")]
        public string ZdaRejCount
        {
            get
            {
                return TimeSystemData.ZdaRejCount.ToString();
            }
        }

        [Category("Time System")]
        [DisplayName("One PPS Count")]
        public string OnePpsCount
        {
            get
            {
                // Reads PpsCount; accepted and rejected counts are separate fields and neither is
                // derived from the other here.
                return TimeSystemData.PpsCount.ToString();
            }
        }

        [Category("Time System")]
        [DisplayName("One PPS Rej Count")]
        public string OnePpsRejCount
        {
            get
            {
                return TimeSystemData.PpsRejCount.ToString();
            }
        }

        [Category("Time System")]
        [DisplayName("Filt Reset Count")]
        public string FiltResetCount
        {
            get
            {
                // The filter reset count is shown as stored, with no formatting.
                return TimeSystemData.FiltResetCount.ToString();
            }
        }

    }
}
