/*
 * Decodes PSXN sentences into heading, pitch-roll and heave observations. It handles three message
 * kinds: 20, 23 and a configurable form. The Psxn20IsUsed, Psxn23IsUsed and PsxnConfigurableIsUsed
 * flags decide which kinds start a new PsxnDataSentence. When both 20 and 23 are enabled, a 23 is
 * decoded into the sentence left pending by a preceding 20. Once the pending sentence reports
 * IsDecoded, it is turned into observations, published with the configured sigma values, and
 * cleared. The sigmas and flags are copied into each new sentence and persisted as XML.
 */
using System;
using ElleVo.Common.Interfaces;
using System.ComponentModel.Composition;
using ElleVo.NavViewCore.Observations;
using ElleVo.NavViewCore.Observations.DataSentences;
using System.Xml.Linq;
using ElleVo.Common.Extensions;
using ElleVo.Common.Units;

namespace ElleVo.IO.NmeaInput.Models
{
  public class PsxnStrategy : NmeaStrategy
  {
    #region Private Members

    private const string MessageIdentifier = "$PSXN";
    private const string HeadingDataSourceName = "HeadingObservation";
    private const string PitchRollDataSourceName = "PitchRollObservation";
    private const string HeaveDataSourceName = "HeaveObservation";

    private PsxnDataSentence psxnDataSentence;
    private DataSource<HeadingObservation> headingDataSource;
    private DataSource<PitchRollObservation> pitchRollDataSource;
    private DataSource<HeaveObservation> heaveDataSource;

    #endregion

    public PsxnStrategy(IUniqueName parent) : base(parent, "PSXN", typeof(PsxnDataSentence))
    {
      headingDataSource = DataSource.AddChild<HeadingObservation>(HeadingDataSourceName);
      pitchRollDataSource = DataSource.AddChild<PitchRollObservation>(PitchRollDataSourceName);
      heaveDataSource = DataSource.AddChild<HeaveObservation>(HeaveDataSourceName);
      // Sigmas start at zero, 20 and 23 start enabled, and the configurable kind starts disabled.
      SigmaHeading = Angle.FromRadians(0);
      SigmaPitchRoll = Angle.FromRadians(0);
      SigmaHeave = Length.FromMetres(0);
      Psxn20IsUsed = true;
      Psxn23IsUsed = true;
      PsxnConfigurableIsUsed = false;
    }

    public override XElement ToXElement(XName name)
    {
      XElement xa = base.ToXElement(name);
      xa.Add(SigmaHeading.ToXElement("SigmaHeading"));
      xa.Add(SigmaPitchRoll.ToXElement("SigmaPitchRoll"));
      xa.Add(SigmaHeave.ToXElement("SigmaHeave"));
      xa.Add(new XElement("Psxn20IsUsed", Psxn20IsUsed));
      xa.Add(new XElement("Psxn23IsUsed", Psxn23IsUsed));
      xa.Add(new XElement("PsxnConfigurableIsUsed", PsxnConfigurableIsUsed));

      return xa;
    }

    public override void FromXElement(XElement xElement)
    {
      base.FromXElement(xElement);
      // Missing sigma elements fall back to zero. A missing PsxnConfigurableIsUsed element
      // defaults to true here, unlike the constructor's false.
      SigmaHeading = xElement.Element("SigmaHeading") != null ? new Angle(xElement.Element("SigmaHeading")) : new Angle(0);
      SigmaPitchRoll = xElement.Element("SigmaPitchRoll") != null ? new Angle(xElement.Element("SigmaPitchRoll")) : new Angle(0);
      SigmaHeave = xElement.Element("SigmaHeave") != null ? new Length(xElement.Element("SigmaHeave")) : Length.FromMetres(0);
      Psxn20IsUsed = xElement.GetElementValue("Psxn20IsUsed", true);
      Psxn23IsUsed = xElement.GetElementValue("Psxn23IsUsed", true);
      PsxnConfigurableIsUsed = xElement.GetElementValue("PsxnConfigurableIsUsed", true);
    }


    #region Public Properties

    public bool Psxn20IsUsed { get; set; }

    public bool Psxn23IsUsed { get; set; }

    public bool PsxnConfigurableIsUsed { get; set; }

    public Angle SigmaHeading { get; set; }

    public Angle SigmaPitchRoll { get; set; }

    public Length SigmaHeave { get; set; }

    #endregion

    //$PSXN
    public override bool IsMatch(string[] fields)
    {
      return fields[0].EndsWith("PSXN");
    }

    public override bool Decode(TimeSpan systemTime, string[] split, byte[] data)
    {
      try
      {
        if (!Psxn20Message.IsPsxn20(split) && !Psxn23Message.IsPsxn23(split) && !PsxnConfigurableMessage.IsPsxnConfigurable(split))
          return false;

        // A message starts a fresh sentence, replacing any pending one, when it is an enabled 20
        // or an enabled configurable message, or when it is a 23 and 20 is disabled. With the
        // defaults (20 and 23 on), a 23 never starts a sentence and only reaches the else-if
        // branch.
        if ((Psxn20IsUsed && Psxn20Message.IsPsxn20(split)) || (!Psxn20IsUsed && Psxn23IsUsed && Psxn23Message.IsPsxn23(split)) || (PsxnConfigurableIsUsed && PsxnConfigurableMessage.IsPsxnConfigurable(split)))
        {
          // Settings are copied at creation, so a change to a sigma or flag takes effect from the
          // next new sentence.
          psxnDataSentence = new PsxnDataSentence(systemTime)
          {
            SigmaHeading = SigmaHeading,
            SigmaPitchRoll = SigmaPitchRoll,
            SigmaHeave = SigmaHeave,
            Psxn20IsUsed = Psxn20IsUsed,
            Psxn23IsUsed = Psxn23IsUsed,
            PsxnConfigurableIsUsed = PsxnConfigurableIsUsed,
          };

          psxnDataSentence.Decode(split, data);
        }
        else if (Psxn20IsUsed && Psxn23IsUsed && Psxn23Message.IsPsxn23(split)) // Looking for Psxn23 to complete the data model set
        {
          // Only handle 23 following a 20 
          if (psxnDataSentence != null)
          {
            // A 23 that arrives with no pending sentence is ignored, and Decode returns false.
            psxnDataSentence.Decode(split, data);
          }
        }

        // If the sentence is not yet decoded, it stays pending and false is returned. For example,
        // a 20 that leaves IsDecoded false waits for the following 23, which then publishes the
        // result and returns true.
        if (psxnDataSentence != null && psxnDataSentence.IsDecoded)
        {
          psxnDataSentence.ToObservations();
          PublishObservations(psxnDataSentence);

          StaleDataMonitor.PetTheDog();

          // Clearing the sentence means the next 23 needs a fresh 20 before it is used.
          psxnDataSentence = null;
          return true;
        }

        return false;
      }
      catch (Exception)
      {
        // Any malformed sentences will end up here without kicking the Stale Data Monitor. 
        // No big deal. 
        return false;
      }
    }

    /// <summary>
    /// The whole sentence is published before the three individual observations.
    /// </summary>
    private void PublishObservations(PsxnDataSentence dataSentence)
    {
      if (dataSentence != null)
      {
        DataSource.PublishDataSentence(dataSentence);
        Publish(headingDataSource, dataSentence.HeadingObservation);
        Publish(pitchRollDataSource, dataSentence.PitchRollObservation);
        Publish(heaveDataSource, dataSentence.HeaveObservation);
      }
    }

    /// <summary>
    /// A null observation is skipped, so only the parts the sentence actually produced are
    /// published.
    /// </summary>
    private static void Publish<T>(DataSource<T> dataSource, T obs) where T : Observation
    {
      if ((dataSource != null) && (obs != null))
      {
        dataSource.Publish(obs);
      }
    }
  }
}
