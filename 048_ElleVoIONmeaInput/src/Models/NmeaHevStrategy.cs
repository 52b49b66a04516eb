/*
 * Turns heave sentences whose first field ends in HEV into heave sentences stamped with the
 * configured latency and raw bytes. Their heave and heave-distance observations go to two child
 * data sources made in the constructor, and the whole sentence goes to sentence subscribers.
 */
using System;
using System.IO.Ports;
using ElleVo.Common.Interfaces;
using ElleVo.IODevice.IO;
using ElleVo.NavViewCore.Observations;
using ElleVo.NavViewCore.Observations.DataSentences;

namespace ElleVo.IO.NmeaInput.Models
{
    public class NmeaHevStrategy : NmeaStrategy
    {
        private readonly DataSource<HeaveObservation> heaveDataSource;
        private readonly DataSource<DistanceObservation> distanceDataSource;

        public NmeaHevStrategy(IUniqueName parent) : base(parent, "HEV", typeof(NmeaHev))
        {
            heaveDataSource = DataSource.AddChild<HeaveObservation>("Heave", "Heave");
            distanceDataSource = DataSource.AddChild<DistanceObservation>("HeaveDistance", "Heave Distance");
        }

        public override bool IsMatch(string[] fields)
        {
            // Only the ending of the address field is checked, so any talker prefix before HEV is
            // accepted.
            return fields[0].EndsWith("HEV");
        }

        public override bool Decode(TimeSpan systemTime, string[] split, byte[] data)
        {
            NmeaHev sentence = NmeaHev.Create(systemTime, split);
            sentence.Latency = Latency;
            sentence.Data = data;

            // Resetting the stale monitor on every decoded sentence keeps the Stale Data alarm
            // from being raised while heave keeps arriving.
            StaleDataMonitor.PetTheDog();

            heaveDataSource.Publish(sentence.GetHeaveObservation());
            distanceDataSource.Publish(sentence.GetHeaveDistanceObservation());
            
            NotifyNewDataSentence(sentence);
            return true;
        }

    }
}
