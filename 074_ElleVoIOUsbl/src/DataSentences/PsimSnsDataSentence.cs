/*
 * Decodes a PSIMSNS sentence of at least 14 fields, each located through the Field enum index. It
 * yields the vessel's roll, pitch, heave and heading, plus transceiver, transducer, tag, flag bits
 * and time age. Empty fields are skipped and keep their defaults, but a non-empty field that does
 * not parse throws out of the constructor. ToObservations then turns the vessel values held in
 * UsblData into heading, pitch/roll and heave observations, keeping each one in a property as well
 * as in the returned list.
 */
namespace ElleVo.IO.Usbl.DataSentences
{
    using NavViewCore.Observations;
    using NavViewCore.Observations.ViewModels;

    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;

    using ElleVo.Common.Units;
    using ElleVo.IO.Usbl.Models;
    using ElleVo.IO.Usbl.ViewModels;

    [DataSentenceDescriptor("PSIMSNS")]
    public class PsimSnsDataSentence : UsblDataSentence
    {
        public enum FixedOrMobile
        {
            Fixed = 0,
            Mobile = 1
        }

        public enum PositioningType
        {
            NoPositioning = 0,
            SSBL = 1,
            LBL = 2,
            Special = 3
        }

        public enum DeskewType
        {
            Off = 0,
            Vessel, 
            Transponder 
        }

        /// <summary>
        /// Each member is the index of its field in the split array. MaxLength, 14, is the minimum
        /// field count the constructor accepts, so index 13 is the last field guaranteed to be
        /// present.
        /// </summary>
        enum Field
        {
            Id = 0,
            Time = 1,
            PosItem = 2,
            Transceiver = 3,
            Transducer = 4,
            Roll = 5,
            Pitch = 6,
            Heave = 7,
            Heading = 8,
            Tag = 9,
            Parameters = 10,
            TimeAge = 11,
            Spare1 = 12,
            MasterSlave = 13,
            MaxLength = 14
        } 

        public PsimSnsDataSentence(TimeSpan systemTime, string[] split) : base(systemTime)
        {
            UsblData = new UsblData();
            if (split.Length < (int)Field.MaxLength)
            {
                throw new ArgumentOutOfRangeException();
            }

            if (!split[(int)Field.Id].EndsWith("SNS"))
            {
                throw new ArgumentException();
            }

            // The time is hhmmss with an optional fraction, so "101520.75" gives 10:15:20 and 750
            // ms, with the fraction truncated. Fields of five characters or fewer leave
            // MessageTime unset.
            if (split[(int)Field.Time].Length > 5)
            {
                int hours = int.Parse(split[(int)Field.Time].Substring(0, 2));
                int mins = int.Parse(split[(int)Field.Time].Substring(2, 2));
                double secs = double.Parse(split[(int)Field.Time].Substring(4), CultureInfo.InvariantCulture);
                int sec = (int)secs;
                int ms = (int)((secs - sec) * 1000);
                MessageTime = new TimeSpan(0, hours, mins, sec, ms);
            }

            // The Id comes from the position-item field (index 2), not the sentence header;
            // IsAnLbpSns compares against this value.
            Id = split[(int)Field.PosItem];
            
            if (!String.IsNullOrEmpty(split[(int)Field.Transceiver]))
            {
                // Transceiver, transducer and tag use int.Parse with the current culture, while
                // the angle, heave and time-age fields use the invariant culture.
                Tranceiver = int.Parse(split[(int)Field.Transceiver]);
            }

            if (!String.IsNullOrEmpty(split[(int)Field.Transducer]))
            {
                Transducer = int.Parse(split[(int)Field.Transducer]);
            }

           if (!String.IsNullOrEmpty(split[(int)Field.Roll]))
            {
                UsblData.VesselRoll = new Angle(double.Parse(split[(int)Field.Roll], CultureInfo.InvariantCulture), AngleUnit.Degree);
            }

           if (!String.IsNullOrEmpty(split[(int)Field.Pitch]))
            {
                UsblData.VesselPitch = new Angle(double.Parse(split[(int)Field.Pitch], CultureInfo.InvariantCulture), AngleUnit.Degree);
            }

           if (!String.IsNullOrEmpty(split[(int)Field.Heave]))
            {
                UsblData.VesselHeave = new Length(double.Parse(split[(int)Field.Heave], CultureInfo.InvariantCulture));
            }

           if (!String.IsNullOrEmpty(split[(int)Field.Heading]))
            {
                UsblData.VesselHeading = new Angle(double.Parse(split[(int)Field.Heading], CultureInfo.InvariantCulture), AngleUnit.Degree);
            }

           if (!String.IsNullOrEmpty(split[(int)Field.Tag]))
            {
                Tag = int.Parse(split[(int)Field.Tag]);
            }
            
            if (!String.IsNullOrEmpty(split[(int)Field.Parameters]))
            {
                // The parameters field is hexadecimal, and only bits 5, 6 and 7 are read. For
                // example, "A0" is 160 = 1010 0000, giving IsTimeUtc true,
                // IsSoundVelocityProfileUsed false and IsTimeSynced true; the lower bits are
                // ignored.
                int hexParams = int.Parse(split[(int)Field.Parameters], NumberStyles.HexNumber);
                IsTimeUtc = ((hexParams >> 5)&1) == 1;
                IsSoundVelocityProfileUsed = ((hexParams >> 6)&1) == 1;
                IsTimeSynced = ((hexParams >> 7)&1) == 1;
            }

            if (!String.IsNullOrEmpty(split[(int)Field.TimeAge]))
            {
                // The time age is in seconds and may be fractional, so "1.5" gives 1.5 s.
                TimeAge = TimeSpan.FromSeconds(double.Parse(split[(int)Field.TimeAge], CultureInfo.InvariantCulture)); 
            }
        }

        public int Tranceiver { get; protected set; }
        public int Transducer { get; protected set; }
        public int Tag { get; protected set; }
        public bool IsTimeUtc { get; protected set; }
        public bool IsSoundVelocityProfileUsed { get; protected set; }
        public bool IsTimeSynced { get; protected set; }
        public TimeSpan TimeAge { get; protected set; }

        public override DataSentenceViewModel ViewModel => new PsimSnsDataSentenceViewModel(this);

        // Need this for SNS responses
        public bool IsAnLbpSns => (Id.Equals("Ve") ||
                                      Id.Equals("R1") ||
                                      Id.Equals("R2") ||
                                      Id.Equals("R3") ||
                                      Id.Equals("R4"));

        /// <summary>
        /// Processed values ready for export
        /// </summary>
        public HeadingObservation HeadingObservation { get; private set; }
        /// <summary>
        /// These observation properties stay null until ToObservations finds the matching value
        /// valid. Each call replaces only those whose inputs are valid.
        /// </summary>
        public PitchRollObservation PitchRollObservation { get; private set; }
        public HeaveObservation HeaveObservation { get; private set; }

        /// <summary>
        /// Export values ready for storage in the session log.
        /// </summary>
        /// <returns>Combined array of processed values</returns>
        public override List<Observation> ToObservations()
        {
            // These observations are built without sigma values, unlike the ones from the HRT
            // sentence.
            List<Observation> rv = new List<Observation>();

            // as this is an SNS sentence, pitch, roll and heading are reporting the mothership - not the target
            if (UsblData.VesselHeading.IsValid)
            {
                HeadingObservation = new HeadingObservation(ActualSystemTime, UsblData.VesselHeading);
                rv.Add(HeadingObservation);
            }

            // Pitch and roll are emitted as one observation, so both must be valid.
            if (UsblData.VesselPitch.IsValid && UsblData.VesselRoll.IsValid)
            {
                PitchRollObservation = new PitchRollObservation(ActualSystemTime, UsblData.VesselPitch, UsblData.VesselRoll);
                rv.Add(PitchRollObservation);
            }

            if (UsblData.VesselHeave.IsValid)
            {
                HeaveObservation = new HeaveObservation(ActualSystemTime, UsblData.VesselHeave);
                rv.Add(HeaveObservation);
            }

            // An empty result becomes null rather than an empty list, so callers must check for
            // null.
            return (rv.Count() > 0) ? rv : null;
        }
   }
}
