/*
 * Decodes NMEA VHW sentences and fans each one out into four child data sources: speed through
 * water, horizontal velocity, linear velocity and heading. Decode builds an NmeaVhw from the split
 * fields, publishes the derived observations when the sentence carries usable values, then resets
 * the stale-data watchdog and raises the new-sentence notification.
 */
using System;
using System.ComponentModel.Composition;
using ElleVo.Common.Interfaces;
using ElleVo.NavViewCore.Observations;
using ElleVo.NavViewCore.Observations.DataSentences;

namespace ElleVo.IO.NmeaInput.Models
{
  public class NmeaVhwStrategy : NmeaStrategy
  {
    public NmeaVhwStrategy(IUniqueName parent) : base(parent, "VHW", typeof(NmeaVhw))
    {
      // The children are registered once here; Decode publishes through these references, so they
      // must exist before any sentence arrives.
      VesselSpeedRelativeToWaterDataSource = DataSource.AddChild<SpeedObservation>("VslWaterSpeed", "Vessel Speed vs Water");
      VelocityHorizontal = DataSource.AddChild<VelocityHorizontalObservation>("WaterHorizontalVelocity", "Horizontal Velocity");
      LinearVelocity = DataSource.AddChild<LinearVelocityObservation>("WaterLineareVelocity", "Linear Velocity");
      Heading = DataSource.AddChild<HeadingObservation>("CurrentDirection");
    }

    public DataSource<SpeedObservation> VesselSpeedRelativeToWaterDataSource { get; }

    public DataSource<VelocityHorizontalObservation> VelocityHorizontal { get; }

    public DataSource<LinearVelocityObservation> LinearVelocity { get; }

    public DataSource<HeadingObservation> Heading { get; }
    
    public override bool IsMatch(string[] fields)
    {
      // Matching is by suffix only, so any prefix on the first field is accepted; for example,
      // both "$IIVHW" and "$VWVHW" match.
      return fields[0].EndsWith("VHW");
    }

    public override bool Decode(TimeSpan systemTime, string[] split, byte[] data)
    {
      NmeaVhw vhw = new NmeaVhw(systemTime, split)
      {
        Latency = Latency,
        Data = data
      };

      // Speed and direction must both be valid because the velocity observations combine them. If
      // either is invalid, none of the four observations is published, but the watchdog is still
      // reset, the sentence is still notified, and Decode still returns true.
      if (vhw.SpeedOfVesselRelativeToWater.IsValid && vhw.DirectionOfMovement.IsValid)
      {
        VesselSpeedRelativeToWaterDataSource.Publish(new SpeedObservation(systemTime, vhw.SpeedOfVesselRelativeToWater));
        Heading.Publish(new HeadingObservation(systemTime, vhw.DirectionOfMovement));
        VelocityHorizontal.Publish(new VelocityHorizontalObservation(systemTime, vhw.SpeedOfVesselRelativeToWater, vhw.DirectionOfMovement));
        LinearVelocity.Publish(new LinearVelocityObservation(systemTime, vhw.SpeedOfVesselRelativeToWater,
          vhw.DirectionOfMovement));
      }

      StaleDataMonitor.PetTheDog();
      NotifyNewDataSentence(vhw);
      return true;
    }
  }
}
