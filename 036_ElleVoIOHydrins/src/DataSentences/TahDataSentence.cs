/*
 * Decodes one comma-split attitude and motion sentence whose header ends in "OCT" into typed
 * angles, lengths, speeds and per-field status codes, and turns the valid groups into
 * observations. The two-argument constructor runs Decode straight away, so a built instance is
 * either fully filled or the constructor has thrown. ToObservations reads the decoded values and
 * status fields, keeps the observation it builds for each group in a property, and returns them as
 * a list. MessageUtc rebuilds a full UTC date from the decoded time of day whenever it is read.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

using ElleVo.Common.Time;
using ElleVo.Common.Units;
using ElleVo.IO.Hydrins.ViewModels;
using ElleVo.NavViewCore.Observations;
using ElleVo.NavViewCore.Observations.ViewModels;
using static ElleVo.Common.Units.Angle;
using static ElleVo.Common.Units.AngularVelocity;
using static ElleVo.Common.Units.Length;

namespace ElleVo.IO.Hydrins.DataSentences
{
   [DataSentenceDescriptor("--OCT")]
   class TahDataSentence : NmeaSentence, IMessageUtc
   {
      /// <summary>
      /// ProtocolVersion starts at 0 and is overwritten by Decode when the sentence is parsed.
      /// </summary>
      public TahDataSentence(TimeSpan systemTime) : base(systemTime)
      {
         ProtocolVersion = 0;
      }

      /// <summary>
      /// Any parse failure in Decode (too few fields, wrong header, bad number) escapes from this
      /// constructor as an exception.
      /// </summary>
      public TahDataSentence(TimeSpan systemTime, string[] split) : this(systemTime)
      {
         Decode(split);
      }

      public DateTime MessageUtc
      {
         get { return TimeController.UtcDateTimeFromUtcTimeOfDay(UtcTimeOfDay); }
      }

      public int ProtocolVersion { get; set; }
      public TimeSpan UtcTimeOfDay { get; set; }
      public TahStatus UtcStatus { get; set; }
      public TimeSpan InsLatency { get; set; }
      public Angle Heading { get; set; }
      public TahStatus HeadingStatus { get; set; }
      /// <summary>
      /// Each *IsValid property is true only for the 'T' status code; 'I' and 'E' both count as not
      /// valid.
      /// </summary>
      public bool HeadingIsValid
      {
         get { return HeadingStatus == TahStatus.Valid; }
      }

      public Angle Roll { get; set; }
      public TahStatus RollStatus { get; set; }
      public bool RollIsValid
      {
         get { return RollStatus == TahStatus.Valid; }
      }

      public Angle Pitch { get; set; }
      public TahStatus PitchStatus { get; set; }
      public bool PitchIsValid
      {
         get { return PitchStatus == TahStatus.Valid; }
      }

      public Length HeavePrimary { get; set; }
      public TahStatus HeaveStatus { get; set; }
      /// <summary>
      /// One status field covers primary heave, chosen heave, surge and sway, so this single flag
      /// gates all four.
      /// </summary>
      public bool HveSrgSwyIsValid
      {
         get { return HeaveStatus == TahStatus.Valid; }
      }

      public Length HeaveChosen { get; set; }
      public Length Surge { get; set; }
      public Length Sway { get; set; }
      public Speed HeaveSpeed { get; set; }
      public Speed SurgeSpeed { get; set; }
      public Speed SwaySpeed { get; set; }
      public Angle HeadingRate { get; set; }

      /// <summary>
      /// Each value is the zero-based index of a field in the split array; NumberOfFields is the
      /// minimum array length Decode accepts.
      /// </summary>
      enum TahFields
      {
         Header = 0,
         ProtVers = 1,
         Time = 2,
         TimeStatus = 3,
         InsLatency = 4,
         Hdg = 5,
         HdgStatus = 6,
         Roll = 7,
         RollStatus = 8,
         Pitch = 9,
         PitchStatus = 10,
         HvePrimary = 11,
         HvePrimaryStatus = 12,
         HveChosen = 13,
         Surge = 14,
         Sway = 15,
         HveSpd = 16,
         SurgeSpd = 17,
         SwaySpd = 18,
         HdgRate = 19,
         NumberOfFields = 20
      }

      public override DataSentenceViewModel ViewModel
      {
         // A new view model wrapping this sentence is built on every read.
         get { return new TahDataSentenceViewModel(this); }
      }

      void Decode(string[] split)
      {
         // With fewer than 20 fields, some index below would be out of range, so the array is
         // rejected here before any value is parsed.
         if (split.Length < (int)TahFields.NumberOfFields)
         {
            throw new ArgumentOutOfRangeException();
         }
         else if (!split[(int)TahFields.Header].EndsWith("OCT"))
         {
            // check for proper header
            throw new ArgumentException();
         }
         ProtocolVersion = int.Parse(split[(int)TahFields.ProtVers], CultureInfo.InvariantCulture);
         // The time field is only read when it has more than five characters; otherwise
         // UtcTimeOfDay keeps its default of zero. It is read as hhmmss plus optional fractional
         // seconds: "123045.5" gives hours 12, minutes 30, osec 45.5, sec 45 and millis 500.
         if (split[(int)TahFields.Time].Length > 5)
         {
            int hhmm1 = int.Parse(split[(int)TahFields.Time].Substring(0, 2), CultureInfo.InvariantCulture);
            int hhmm2 = int.Parse(split[(int)TahFields.Time].Substring(2, 2), CultureInfo.InvariantCulture);
            double osec = double.Parse(split[(int)TahFields.Time].Substring(4), CultureInfo.InvariantCulture);
            int sec = (int)osec;
            int millis = (int)((osec - sec) * 1000d);
            UtcTimeOfDay = new TimeSpan(0, hhmm1, hhmm2, sec, millis);
         }
         UtcStatus = GetStatus(split[(int)TahFields.TimeStatus]);
         // The latency field is taken as a number of milliseconds.
         InsLatency = TimeSpan.FromMilliseconds(double.Parse(split[(int)TahFields.InsLatency], CultureInfo.InvariantCulture));

         // Angles are parsed as degrees, heave, surge and sway as metres, and the three speeds as
         // metres per second, all with the invariant culture so a '.' decimal point is expected.
         Heading = FromDegrees(double.Parse(split[(int)TahFields.Hdg], CultureInfo.InvariantCulture));
         HeadingStatus = GetStatus(split[(int)TahFields.HdgStatus]);

         Roll = FromDegrees(double.Parse(split[(int)TahFields.Roll], CultureInfo.InvariantCulture));
         RollStatus = GetStatus(split[(int)TahFields.RollStatus]);

         Pitch = FromDegrees(double.Parse(split[(int)TahFields.Pitch], CultureInfo.InvariantCulture));
         PitchStatus = GetStatus(split[(int)TahFields.PitchStatus]);

         HeavePrimary = FromMetres(double.Parse(split[(int)TahFields.HvePrimary], CultureInfo.InvariantCulture));
         HeaveStatus = GetStatus(split[(int)TahFields.HvePrimaryStatus]);

         HeaveChosen = FromMetres(double.Parse(split[(int)TahFields.HveChosen], CultureInfo.InvariantCulture));
         Surge = FromMetres(double.Parse(split[(int)TahFields.Surge], CultureInfo.InvariantCulture));
         Sway = FromMetres(double.Parse(split[(int)TahFields.Sway], CultureInfo.InvariantCulture));

         HeaveSpeed = Speed.FromMetersPerSecond(double.Parse(split[(int)TahFields.HveSpd], CultureInfo.InvariantCulture));
         SurgeSpeed = Speed.FromMetersPerSecond(double.Parse(split[(int)TahFields.SurgeSpd], CultureInfo.InvariantCulture));
         SwaySpeed = Speed.FromMetersPerSecond(double.Parse(split[(int)TahFields.SwaySpd], CultureInfo.InvariantCulture));

         // The rate field is parsed as degrees and stored as an Angle.
         HeadingRate = FromDegrees(double.Parse(split[(int)TahFields.HdgRate], CultureInfo.InvariantCulture));
      }

      /// <summary>
      /// Only the first character of the field is looked at, so "T" and "TX" both give Valid. An
      /// empty field gives Invalid, and so does "E" or any other letter. Unknown is never returned
      /// here.
      /// </summary>
      TahStatus GetStatus(string status)
      {
         if (status.Length < 1)
         {
            return TahStatus.Invalid;
         }
         switch (status.Substring(0, 1))
         {
            case "T": return TahStatus.Valid;
            case "I": return TahStatus.Initializing;
            case "E":
            default: return TahStatus.Invalid;
         }
      }
      /// <summary>
      /// Each member's value is the character code of its status letter.
      /// </summary>
      public enum TahStatus
      {
         Valid = 'T',
         Invalid = 'E',
         Initializing = 'I',
         Unknown = 'U'
      }
      /// <summary>
      /// These properties stay null until ToObservations finds the matching group valid.
      /// </summary>
      public HeadingObservation HeadingObservation { get; private set; }
      public PitchRollObservation PitchRollObservation { get; private set; }
      public HeaveObservation PrimaryHeaveObservation { get; private set; }
      public HeaveObservation ChosenHeaveObservation { get; private set; }
      public SurgeSwayObservation SurgeSwayObservation { get; private set; }
      public LinearVelocityObservation LinearVelocityObservation { get; private set; }

      public override List<Observation> ToObservations()
      {
         List<Observation> list = new List<Observation>();

         // Every observation is stamped with ActualSystemTime, not with the UTC time decoded from
         // the sentence.
         if (HeadingStatus == TahStatus.Valid)
         {
            HeadingObservation = new HeadingObservation(ActualSystemTime, Heading);
            list.Add(HeadingObservation);
         }

         // Pitch and roll are emitted only when both statuses are Valid. Pitch has its sign
         // flipped before use, so a decoded pitch of 2° becomes -2°.
         if (PitchStatus == TahStatus.Valid && RollStatus == TahStatus.Valid)
         {
            PitchRollObservation = new PitchRollObservation(ActualSystemTime, Pitch * -1, Roll);
            list.Add(PitchRollObservation);
         }

         if (HveSrgSwyIsValid)
         {
            PrimaryHeaveObservation = new HeaveObservation(ActualSystemTime, HeavePrimary);
            list.Add(PrimaryHeaveObservation);

            ChosenHeaveObservation = new HeaveObservation(ActualSystemTime, HeaveChosen);
            list.Add(ChosenHeaveObservation);

            // Sway goes through Inverse() before it is stored in the surge/sway observation.
            SurgeSwayObservation = new SurgeSwayObservation(ActualSystemTime, Surge, Sway.Inverse());
            list.Add(SurgeSwayObservation);
         }

         // Velocity is built only when all three speeds report IsValid. It uses the vessel frame,
         // with the arguments in the order sway (through Inverse()), surge, heave.
         if (HeaveSpeed.IsValid && SurgeSpeed.IsValid && SwaySpeed.IsValid)
         {
            LinearVelocityObservation = new LinearVelocityObservation(ActualSystemTime,
                                                                      ReferenceFrame.Vessel,
                                                                      SwaySpeed.Inverse(),
                                                                      SurgeSpeed,
                                                                      HeaveSpeed);
            list.Add(LinearVelocityObservation);
         }

         // A sentence with no valid group returns null instead of an empty list, so callers must
         // check for null.
         return (list.Count > 0) ? list : null;
      }
   }
}
