/*
 * Pairs the system time at which a 1PPS pulse arrived with the UTC time of an associated message.
 * ToObservations reads that message's UTC on each call and combines it with the pulse's SystemTime
 * into a single observation.
 */
using System;
using System.Collections.Generic;

using ElleVo.NavViewCore.Observations.ViewModels;


namespace ElleVo.NavViewCore.Observations
{
  [ObservationTypes(ObservationType.OnePps)]
  public class OnePps : DataSentence
  {
    public OnePps(TimeSpan onePpsSystemTime, IMessageUtc messageUtcTime, byte[] data) : base(onePpsSystemTime)
    {
      MessageUtc = messageUtcTime;
      Data       = data;
    }
    
    public IMessageUtc MessageUtc { get; set; }

    public override DataSentenceViewModel ViewModel => new OnePpsViewModel(this);

    public override List<Observation> ToObservations()
    {
      return new List<Observation> {new OnePpsObservation(SystemTime, MessageUtc.MessageUtc)};
    }
  }
}
