/*
 * Turns a split QA sentence into a quality record: message time, valid cell count, error, status
 * and quality codes, and four values each of amplitude, correlation and figure of merit. The
 * constructor rejects any header not ending in QA, then reads each value by its QAFields position
 * through QAHelpers. The codes stay as raw text. The message time is the parsed date plus the time
 * of day. The record produces no observations and no encoded sentence.
 */
using ElleVo.Common.Units;
using ElleVo.NavViewCore.Observations;
using ElleVo.NavViewCore.Observations.ViewModels;
using System;
using System.Collections.Generic;

namespace ElleVo.IO.NortekNmea.DataSentences
{
    public class NmeaQA : NmeaSentence, IMessageUtc
    {
        public NmeaQA(TimeSpan systemTime)
            : base(systemTime)
        {
        }

        public NmeaQA(TimeSpan systemTime, string[] split)
            : this(systemTime)
        {
            // A header with a different suffix throws ArgumentException before any field is
            // parsed.
            if (!split[0].EndsWith("QA"))
            {
                throw new ArgumentException();
            }
            DateTime dt = QAHelpers.GetDate(split, QAFields.Date);
            TimeSpan sp = QAHelpers.GetTimeOfDay(split, QAFields.Time);
            // Date and time are separate fields, so the time-of-day span is added to the date. If
            // the date parses to midnight, adding 12:30:00 gives 12:30 on that day.
            this.MessageUtc = dt + sp;
            this.ValidCells = QAHelpers.GetInt(split, QAFields.ValidCells);
            this.ErrorCode = QAHelpers.GetString(split, QAFields.ErrorCode);
            this.StatusCode = QAHelpers.GetString(split, QAFields.StatusCode);
            this.QualityStatus = QAHelpers.GetString(split, QAFields.QualityStatus);
            // Amplitudes, correlations and figures of merit are read in field order 1 to 4. Each
            // goes through CommonHelpers.GetDouble.
            this.Amplitude1 = QAHelpers.GetDouble(split, QAFields.Amp1);
            this.Amplitude2 = QAHelpers.GetDouble(split, QAFields.Amp2);
            this.Amplitude3 = QAHelpers.GetDouble(split, QAFields.Amp3);
            this.Amplitude4 = QAHelpers.GetDouble(split, QAFields.Amp4);
            this.Correlation1 = QAHelpers.GetDouble(split, QAFields.Cor1);
            this.Correlation2 = QAHelpers.GetDouble(split, QAFields.Cor2);
            this.Correlation3 = QAHelpers.GetDouble(split, QAFields.Cor3);
            this.Correlation4 = QAHelpers.GetDouble(split, QAFields.Cor4);
            this.Fom1 = QAHelpers.GetDouble(split, QAFields.FOM1);
            this.Fom2 = QAHelpers.GetDouble(split, QAFields.FOM2);
            this.Fom3 = QAHelpers.GetDouble(split, QAFields.FOM3);
            this.Fom4 = QAHelpers.GetDouble(split, QAFields.FOM4);
        }
        public int ValidCells { get; }
        public string ErrorCode { get; }
        public string StatusCode { get; }
        public string QualityStatus { get; }
        public double Amplitude1 { get; }
        public double Amplitude2 { get; }
        public double Amplitude3 { get; }
        public double Amplitude4 { get; }
        public double Correlation1 { get; }
        public double Correlation2 { get; }
        public double Correlation3 { get; }
        public double Correlation4 { get; }
        public double Fom1 { get; }
        public double Fom2 { get; }
        public double Fom3 { get; }
        public double Fom4 { get; }
        /// <summary>
        /// Each read of this property builds a new view model around this record.
        /// </summary>
        public override DataSentenceViewModel ViewModel => new ViewModels.NmeaQAViewModel(this);

        public override string CodeSentence()
        {
            return string.Empty;
        }

        public override List<Observation> ToObservations()
        {
            return new List<Observation>();
        }

        /// <summary>
        /// Matches only on the header suffix, the same test the constructor applies.
        /// </summary>
        public static bool ThisIsMe(string header)
        {
            return header.EndsWith("QA");
        }

        public DateTime MessageUtc { get; }
    }
}
