/// PSXN proprietary format, OCT service.
/// <remarks>
///  PSXN messages are based on a technique called instanciation.
///
///  Instead of explicitly defining the data to transmit within the version, we
///  transmit instances of values, through emission of an invariant and a
///  parameterized type. This approach allows a generic specification of the
///  data format, highly adaptable to open communication frameworks.
///
///  When up to several hundred values can be given, the parser can find its
///  self-adaptation, thanks to invariant parameters witch filter data stream.
///
///  Each output value is instanciated with a combination of three following
///  parameters
///    SID : Status combining the value state and its computation method
///    UID : Physical or functional value definition
///    VAL : Value itself
///
///  Lists of codes given below are not exhaustive and subject to enhancements.
///
///  [PSXN messages are the same for INS A/B & INS R3 since 04/2012]
/// </remarks>

using System;
using System.Collections.Generic;

using ElleVo.Common.Coordinates;
using ElleVo.Common.Extensions;
using ElleVo.Common.Units;
using ElleVo.NavViewCore.Observations.ViewModels;


// ReSharper disable once CheckNamespace
namespace ElleVo.NavViewCore.Observations
{
  /// <summary>
  /// Holds whichever PSXN variant was last decoded, plus the shared PsxnData that every variant
  /// writes into.
  /// </summary>
  [DataSentenceDescriptor("PSXN")]
  public class PsxnDataSentence : NmeaSentence
  {
    private const string MessageHeader = "$PSXN";

    public enum PsxnMessageTypes
    {
      PsxnConfigurable = 0,
      Psxn20,
      Psxn21,
      Psxn22,
      Psxn23,
      Psxn24,
      Unknown
    }

    public PsxnDataSentence(TimeSpan systemTime) : base(systemTime)
    {
      Psxn20Message           = null;
      Psxn23Message           = null;
      PsxnConfigurableMessage = null;
      PsxnData                = new PsxnData();
    }

    public Psxn20Message Psxn20Message { get; set; }

    public Psxn23Message Psxn23Message { get; set; }

    public PsxnConfigurableMessage PsxnConfigurableMessage { get; set; }

    public PsxnData PsxnData { get; set; }

    public bool Psxn20IsUsed { get; set; }

    public bool Psxn23IsUsed { get; set; }

    public bool PsxnConfigurableIsUsed { get; set; }

    public Angle SigmaHeading { get; set; }

    public Angle SigmaPitchRoll { get; set; }

    public Length SigmaHeave { get; set; }

    /// <summary>
    /// Gets a value indicating whether this instance is valid.
    /// </summary>
    public bool IsDecoded
    {
      get
      {
        // PSXN 20 counts only when PSXN 23 is also in use and decoded; alone it never makes the
        // sentence decoded.
        if ((Psxn20IsUsed && Psxn20Message != null && Psxn20Message.IsDecoded) &&
            (Psxn23IsUsed && Psxn23Message != null && Psxn23Message.IsDecoded))
        {
          return true;
        }

        // PSXN 23 on its own is enough when PSXN 20 is not in use.
        if ((!Psxn20IsUsed && Psxn23IsUsed && Psxn23Message != null && Psxn23Message.IsDecoded))
        {
          return true;
        }

        if (PsxnConfigurableIsUsed && PsxnConfigurableMessage != null && PsxnConfigurableMessage.IsDecoded)
        {
          return true;
        }

        return false;
      }
    }

    public override DataSentenceViewModel ViewModel => new PsxnViewModel(this);


    /// <summary>
    /// Only the first matching variant is decoded, tested in the order 20, 23, configurable; an
    /// unrecognised split leaves the messages as they were but still appends the raw bytes.
    /// </summary>
    public void Decode(string[] split, byte[] data)
    {
      if (Psxn20Message.IsPsxn20(split))
      {
        Psxn20Message = new Psxn20Message(split, PsxnData);
      }
      else
      {
        if (Psxn23Message.IsPsxn23(split))
        {
          Psxn23Message = new Psxn23Message(split, PsxnData);
        }
        else
        {
          if (PsxnConfigurableMessage.IsPsxnConfigurable(split))
          {
            PsxnConfigurableMessage = new PsxnConfigurableMessage(split, PsxnData);
          }
        }
      }

      AppendData(data);
    }

    /// <summary>
    /// Raw bytes accumulate across calls, so several PSXN lines can form one sentence; a null chunk
    /// is ignored.
    /// </summary>
    public void AppendData(byte[] data)
    {
      if (Data == null)
      {
        Data = data;
        return;
      }

      if (data != null)
      {
        // Example: an existing 10-byte buffer plus 5 new bytes gives a 15-byte buffer, old bytes
        // first.
        var rdata = new byte[Data.Length + data.Length];
        Buffer.BlockCopy(Data, 0, rdata, 0, Data.Length);
        Buffer.BlockCopy(data, 0, rdata, Data.Length, data.Length);
        Data = rdata;
      }
    }

    public static PsxnMessageTypes IsMessageType(string[] split)
    {
      if (Psxn20Message.IsPsxn20(split))
      {
        return PsxnMessageTypes.Psxn20;
      }

      if (Psxn23Message.IsPsxn23(split))
      {
        return PsxnMessageTypes.Psxn23;
      }

      if (PsxnConfigurableMessage.IsPsxnConfigurable(split))
      {
        return PsxnMessageTypes.PsxnConfigurable;
      }

      return PsxnMessageTypes.Unknown;
    }

    public HeadingObservation HeadingObservation { get; private set; }
    public PitchRollObservation PitchRollObservation { get; private set; }
    public HeaveObservation HeaveObservation { get; private set; }

    public override List<Observation> ToObservations()
    {
      var observations = new List<Observation>();

      // A quality of zero is the only one accepted for heading and for roll/pitch; heave has no
      // quality check.
      if (PsxnData.HeadingQuality == 0 && PsxnData.Heading.IsValid)
      {
        HeadingObservation = new HeadingObservation(ActualSystemTime, PsxnData.Heading, SigmaHeading);
        observations.Add(HeadingObservation);
      }

      if (PsxnData.RollPitchQuality == 0 && PsxnData.Roll.IsValid && PsxnData.Pitch.IsValid)
      {
        PitchRollObservation = new PitchRollObservation(ActualSystemTime, PsxnData.Pitch, PsxnData.Roll, SigmaPitchRoll, SigmaPitchRoll);
        observations.Add(PitchRollObservation);
      }

      if (PsxnData.Heave.IsValid)
      {
        HeaveObservation = new HeaveObservation(ActualSystemTime, PsxnData.Heave, SigmaHeave);
        observations.Add(HeaveObservation);
      }

      // Returns null, not an empty list, when nothing was valid.
      return observations.Count > 0 ? observations : null;
    }
  }
}
