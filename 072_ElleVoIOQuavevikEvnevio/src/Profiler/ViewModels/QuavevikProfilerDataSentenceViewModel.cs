/*
 * Wraps a Quavevik profiler sentence so views that read System.ComponentModel attributes can list
 * its fields as grouped, described text. The base class holds the sentence in DataSentence, which
 * the constructor and Update fill. Each property reads it through the private typed accessor and
 * builds a string on every get, adding unit suffixes or rounding where a raw number would be
 * unclear. Nothing is cached, so a replaced sentence is reflected on the next read.
 */
using System.ComponentModel;
using System.ComponentModel.Composition;

using Caliburn.Micro;
using ElleVo.Common.Helpers;
using ElleVo.NavViewCore.Observations;
using ElleVo.NavViewCore.Observations.ViewModels;

namespace ElleVo.IO.QuavevikEvnevio.Profiler.ViewModels
{
    [DisplayName("Quavevik Profiler")]
    internal class QuavevikProfilerDataSentenceViewModel : DataSentenceViewModel
    {
        /// <summary>
        /// The base constructor stores the sentence in DataSentence, which every getter below
        /// reads.
        /// </summary>
        public QuavevikProfilerDataSentenceViewModel(QuavevikProfilerDataSentence quavevikProfilerDataSentence) : base(quavevikProfilerDataSentence)
        {
        }

        /// <summary>
        /// Only a profiler sentence replaces the current one; any other type, or null, fails the
        /// pattern test and the previous values stay shown.
        /// </summary>
        public override void Update(DataSentence dataSentence)
        {
            if (dataSentence is QuavevikProfilerDataSentence quavevikProfilerDataSentence)
            {
                DataSentence = quavevikProfilerDataSentence;
            }
        }


        /// <summary>
        /// Hidden from attribute-driven views but still readable from code.
        /// </summary>
        [Browsable(false)]
        public override string Name { get { return "Quavevik Profiler"; } }

        /// <summary>
        /// The as cast returns null if DataSentence holds another type, so the getters below depend
        /// on it always being a profiler sentence.
        /// </summary>
        private QuavevikProfilerDataSentence QuavevikProfilerDataSentence
        {
            get { return DataSentence as QuavevikProfilerDataSentence; }
        }


        [Category("System")]
        [DisplayName("UTCTime")]
        [Description("NavView data epoch in UTC")]
        public string UtcTime
        {
            get { return QuavevikProfilerDataSentence.UtcTime.ToString(); }
        }

        [Category("Data")]
        [DisplayName("SlotNumber")]
        [Description("SK slot number")]
        public string SlotNumber
        {
            get { return QuavevikProfilerDataSentence.SlotNumber.ToString(); }
        }

        [Category("Data")]
        [DisplayName("DataFormat")]
        [Description("Data type")]
        public string DataFormat
        {
            get { return QuavevikProfilerDataSentence.EvnevioFormat.ToString(); }
        }

        [Category("Data")]
        [DisplayName("HorizontalPosition")]
        [Description("Horizontal offset of head")]
        public string HorizontalPosition
        {
            get { return QuavevikProfilerDataSentence.HorizontalPosition.ToString(); }
        }

        [Category("Data")]
        [DisplayName("VerticalPosition")]
        [Description("Vertical offset of head")]
        public string VerticalPosition
        {
            get { return QuavevikProfilerDataSentence.VerticalPosition.ToString(); }
        }

        [Category("Data")]
        [DisplayName("LongitudinalPosition")]
        [Description("Longitudinal offset of head")]
        public string LongitudinalPosition
        {
            get { return QuavevikProfilerDataSentence.LongitudinalPosition.ToString(); }
        }

        [Category("Data")]
        [DisplayName("RotationalPosition")]
        [Description("Rotational offset of head")]
        public string RotationalPosition
        {
            // Angles are shown in gradians, with the unit appended and no space, so 100 becomes
            // "100grads".
            get { return QuavevikProfilerDataSentence.RotationalPosition.Gradians.ToString() + "grads"; }
        }

        [Category("Data")]
        [DisplayName("EchoRangeTimeCorr")]
        [Description("Echo range time correction")]
        public string EchoRangeTimeCorr
        {
            // TotalSeconds times one million gives microseconds, and "0." rounds to a whole number
            // with no decimal point: 0.0000123 s gives 12.3 and shows "12us".
            get { return (QuavevikProfilerDataSentence.EchoRangeTimeCorr.TotalSeconds * 1000000.0).ToString("0.") + "us"; }
        }

        [Category("Data")]
        [DisplayName("NumberOfProfilerSamples")]
        [Description("Number of profile samples in scan")]
        public string NumberOfProfilerSamples
        {
            get { return QuavevikProfilerDataSentence.NumberOfProfilerSamples.ToString(); }
        }

        [Category("Data")]
        [DisplayName("ScanStartAngle")]
        [Description("Scan start angle")]
        public string ScanStartAngle
        {
            get { return QuavevikProfilerDataSentence.ScanStartAngle.Gradians.ToString() + "grads"; }
        }

        [Category("Data")]
        [DisplayName("ScanStepSize")]
        [Description("Scan step size")]
        public string ScanStepSize
        {
            get { return QuavevikProfilerDataSentence.ScanStepSize.Gradians.ToString() + "grads"; }
        }

        [Category("Data")]
        [DisplayName("VelocityOfSound")]
        [Description("Velocity of sound")]
        public string VelocityOfSound
        {
            get { return QuavevikProfilerDataSentence.VelocityOfSound.ToString(); }
        }

        [Category("Data")]
        [DisplayName("StartOfScanTimeOfDay")]
        [Description("Scan start date/time")]
        public string StartOfScanTimeOfDay
        {
            // The backslashes make the colons and point literal characters in the custom format;
            // ff gives two fractional digits, hundredths of a second.
            get { return QuavevikProfilerDataSentence.StartOfScanTimeOfDay.ToString("hh\\:mm\\:ss\\.ff"); }
        }

        [Category("Data")]
        [DisplayName("ScanDuration")]
        [Description("Scan duration")]
        public string ScanDuration
        {
            // TotalMilliseconds counts the whole span, and "0." rounds it to a whole number:
            // 1.2344 s shows "1234ms".
            get { return QuavevikProfilerDataSentence.ScanDuration.TotalMilliseconds.ToString("0.") + "ms"; }
        }

        [Category("Data")]
        [DisplayName("ProfilerOrientation")]
        [Description("Profiler orientation")]
        public string ProfilerOrientation
        {
            // Enum ToString returns the member name, such as "Upright"; a value with no named
            // member shows as its number instead.
            get { return QuavevikProfilerDataSentence.ProfilerOrientation.ToString(); }
        }

        [Category("Data")]
        [DisplayName("ProfilerDataType")]
        [Description("Profiler data type")]
        public string ProfilerDataType
        {
            get { return QuavevikProfilerDataSentence.ProfilerDataType.ToString(); }
        }

        [Category("Data")]
        [DisplayName("ProfilerPingTimeMode")]
        [Description("Profiler ping time includes ping times or not")]
        public string ProfilerPingTimeMode
        {
            // Shows "ExcludesPingTime" or "IncludesPingTime" through the same enum name lookup.
            get { return QuavevikProfilerDataSentence.ProfilerPingTimeMode.ToString(); }
        }

    }
}
