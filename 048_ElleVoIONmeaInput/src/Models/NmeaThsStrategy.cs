/*
 * Decodes THS sentences into a heading observation and an integer mode observation, each on a
 * child source created in the constructor. The latest heading and mode are also kept in public
 * properties. Both observations are added to the message's Observations before it is forwarded.
 * Decode stamps both with the raw systemTime and returns true for every sentence.
 */
using System;
using System.ComponentModel.Composition;
using ElleVo.Common.Helpers;
using ElleVo.Common.Interfaces;
using ElleVo.Common.Units;
using ElleVo.NavViewCore.Observations;
using ElleVo.NavViewCore.Observations.DataSentences;

namespace ElleVo.IO.NmeaInput.Models
{
	[Export(typeof(INmeaStrategy))]
	public class NmeaThsStrategy : NmeaStrategy
	{
		public NmeaThsStrategy(IUniqueName parent) : base(parent, "THS", typeof(NmeaThs))
		{
			// The source ids are namespaced under the strategy's Id, and the sources are attached
			// as children only after both exist.
			HeadingDataSource = new DataSource<HeadingObservation>(UniqueName.CreateForNamespace(Id, "Heading"));
			ModeDataSource = new DataSource<IntegerObservation>(UniqueName.CreateForNamespace(Id, "Mode"));

			DataSource.AddChild(HeadingDataSource);
			DataSource.AddChild(ModeDataSource);
		}

        public Angle Heading { get; set; }

        public HeadingMode Mode { get; set; }

        public DataSource<HeadingObservation> HeadingDataSource { get; set; }

        public DataSource<IntegerObservation> ModeDataSource { get; set; }

        public override bool IsMatch(string[] fields)
        {
            return fields[0].EndsWith("THS");
        }

        public override bool Decode(TimeSpan systemTime, string[] split, byte[] data)
        {
            var nmeaMessage = new NmeaThs(systemTime, split)
            {
                Latency = Latency,
                Data = data
            };

            // Each sentence overwrites these properties, so they always hold the values from the
            // most recently decoded sentence.
            Heading = nmeaMessage.Heading;
            Mode = nmeaMessage.Mode;

            var headingObservation = new HeadingObservation(systemTime, Heading);
            HeadingDataSource.Publish(headingObservation);

            // The mode is published as the integer value of its HeadingMode member.
            var modeObservation = new IntegerObservation(systemTime, (int)Mode);
            ModeDataSource.Publish(modeObservation);

            // The same instances that were published are attached to the message, so consumers of
            // the forwarded sentence see exactly what went out.
            nmeaMessage.Observations.Add(headingObservation);
            nmeaMessage.Observations.Add(modeObservation);

            // Here the monitor is reset only after both publishes complete, so an exception
            // earlier in Decode leaves it unreset.
            StaleDataMonitor.PetTheDog();

            NotifyNewDataSentence(nmeaMessage);

            return true;
        }
	}
}
