/*
 * Decodes PASHR sentences and publishes heading, pitch-roll, heave, GPS fix quality and INS status
 * through five child data sources. Each sentence can optionally have its latency recomputed from
 * the time it carries. Decode builds a PashrDataSentence, publishes the observations whose
 * validity checks pass, notifies listeners, and then resets the stale-data watchdog. The
 * UseSentenceTime setting is carried through XML alongside the base strategy's settings.
 */
using System;
using ElleVo.Common.Interfaces;
using System.ComponentModel.Composition;
using System.Xml.Linq;
using ElleVo.Common;
using ElleVo.Common.Extensions;
using ElleVo.IO.NmeaInput;
using ElleVo.NavViewCore.Observations;
using ElleVo.NavViewCore.Observations.DataSentences;
using Xceed.Wpf.Toolkit.PropertyGrid.Attributes;
using ElleVo.Common.Units;

namespace ElleVo.IO.NmeaInput.Models
{
  public class PashrStrategy : TimeStampedNmeaStrategy
  {
    #region Private Members

    private const string MessageIdentifier = "$PASHR";
    /// <summary>
    /// Each child has an internal name and a separate display name, which are paired in order
    /// below.
    /// </summary>
    private const string HeadingDataSourceName = "Heading";
    private const string PitchRollDataSourceName = "PitchRoll";
    private const string HeaveDataSourceName = "Heave";
    private const string GpsFixQualityDataSourceName = "GPSFixQuality";
    private const string InsStatusDataSourceName = "INSStatus";
    private const string HeadingDataSourceDisplayName = "Heading";
    private const string PitchRollDataSourceDisplayName = "Pitch-Roll";
    private const string HeaveDataSourceDisplayName = "Heave";
    private const string GpsFixQualityDataSourceDisplayName = "GPS Fix Quality";
    private const string InsStatusDataSourceDisplayName = "INS Status";

    private PashrDataSentence pashrDataSentence;
    private DataSource<HeadingObservation> headingDataSource;
    private DataSource<PitchRollObservation> pitchRollDataSource;
    private DataSource<HeaveObservation> heaveDataSource;
    private DataSource<IntegerObservation> gpsFixQualityDataSource;
    private DataSource<IntegerObservation> insStatusDataSource;

    #endregion

    /// <summary>
    /// All five children are created up front, so the fix-quality and INS-status sources can
    /// receive a value on every sentence.
    /// </summary>
    public PashrStrategy(IUniqueName parent) : base(parent, "PASHR", typeof(PashrDataSentence))
    {
      headingDataSource = DataSource.AddChild<HeadingObservation>(HeadingDataSourceName, HeadingDataSourceDisplayName);
      pitchRollDataSource = DataSource.AddChild<PitchRollObservation>(PitchRollDataSourceName, PitchRollDataSourceDisplayName);
      heaveDataSource = DataSource.AddChild<HeaveObservation>(HeaveDataSourceName, HeaveDataSourceDisplayName);
      gpsFixQualityDataSource = DataSource.AddChild<IntegerObservation>(GpsFixQualityDataSourceName, GpsFixQualityDataSourceDisplayName);
      insStatusDataSource = DataSource.AddChild<IntegerObservation>(InsStatusDataSourceName, InsStatusDataSourceDisplayName);
    }

    public override XElement ToXElement(XName name)
    {
      XElement xa = base.ToXElement(name);
      xa.Add(new XElement("UseSentenceTime", UseSentenceTime));
      return xa;
    }

    public override void FromXElement(XElement element)
    {
      base.FromXElement(element);
      // A missing UseSentenceTime element casts to a null bool and becomes false.
      UseSentenceTime = ((bool?)element.Element("UseSentenceTime")).GetValueOrDefault();

    }

    #region Public Proeprties

    /// <summary>
    /// When true, Decode replaces the strategy's Latency with one computed from the sentence's UTC
    /// time of day and its receive time.
    /// </summary>
    public bool UseSentenceTime { get; set; }

    #endregion

    //$PASHR
    public override bool IsMatch(string[] fields)
    {
      return fields[0].EndsWith("PASHR");
    }

    /// <summary>
    /// Latency is assigned before publishing and notifying, so the observations and listeners see
    /// the recomputed value. When UseSentenceTime is false, the sentence's Latency is not set here,
    /// and the strategy's Latency keeps whatever value it last held. No exception is caught, so
    /// Decode either throws or returns true.
    /// </summary>
    public override bool Decode(TimeSpan systemTime, string[] split, byte[] data)
    {
      var pashr = new PashrDataSentence(systemTime, split) { Data = data };

      if (UseSentenceTime)
      {
        Latency = NmeaSentence.LatencyFromMessageTime(pashr.SystemTime, pashr.UtcTimeOfDay);
        pashr.Latency = Latency;
      }

      PublishObservations(pashr);
      NotifyNewDataSentence(pashr);

      StaleDataMonitor.PetTheDog();

      return true;
    }


    /// <summary>
    /// Each group is published only when every value it depends on is valid. Heading needs both the
    /// heading and its accuracy, and pitch-roll needs roll, pitch and both of their accuracies.
    /// </summary>
    private void PublishObservations(PashrDataSentence pashr)
    {
      if (pashr.Heading.IsValid && pashr.HeadingAccuracy.IsValid)
      {
        headingDataSource.Publish(pashr.ToHeadingObservation());
      }

      if (pashr.Roll.IsValid && pashr.RollAccuracy.IsValid && pashr.Pitch.IsValid && pashr.PitchAccuracy.IsValid)
      {
        pitchRollDataSource.Publish(pashr.ToPitchRollObservation());
      }

      if (pashr.Heave.IsValid)
      {
        heaveDataSource.Publish(pashr.ToHeaveObservation());
      }

      // Fix quality and INS status have no validity check and are published for every decoded
      // sentence.
      gpsFixQualityDataSource.Publish(pashr.ToGpsFixQualityFlag());
      insStatusDataSource.Publish(pashr.ToInsStatus());
    }

  }
}
