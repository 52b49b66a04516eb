/*
 * Decodes $PHOCT sentences, one self-contained sentence per Decode call, into observations. Each
 * call parses the split fields into a TahDataSentence, optionally corrects latency from the
 * sentence's own UTC time, and converts it to observations. The sentence and each non-null
 * observation are then published to child data sources made in the constructor. Any exception
 * during parsing or publishing is swallowed and reported as false.
 */
using ElleVo.Common.Helpers;
using ElleVo.Common.Interfaces;
using ElleVo.IO.Hydrins.DataSentences;
using ElleVo.IODevice.IO;
using ElleVo.NavViewCore.Observations;
using System;

namespace ElleVo.IO.Hydrins.Models
{
	public class TahStrategy : NmeaHydrinsStrategy
	{
		private const string MessageIdentifier = "$PHOCT";
		private readonly DataSource<HeadingObservation> headingDataSource;
		private readonly DataSource<PitchRollObservation> pitchRollDataSource;
		private readonly DataSource<HeaveObservation> primaryHeaveDataSource;
		private readonly DataSource<HeaveObservation> chosenHeaveDataSource;
		private readonly DataSource<SurgeSwayObservation> surgeSwayDataSource;
		private readonly DataSource<LinearVelocityObservation> linearVelocityDataSource;
		/// <summary>
		/// Creates six child streams under the base DataSource. Primary and chosen heave are
		/// published separately.
		/// </summary>
		public TahStrategy(IUniqueName parent) : base(parent, "OCT", typeof(TahDataSentence))
		{
			this.headingDataSource =
				new DataSource<HeadingObservation>(UniqueName.CreateForNamespace(base.Id, "Heading", "Heading"));
			base.DataSource.AddChild(this.headingDataSource);

			this.pitchRollDataSource =
				new DataSource<PitchRollObservation>(UniqueName.CreateForNamespace(base.Id, "PitchRoll", "Pitch-Roll"));
			base.DataSource.AddChild(this.pitchRollDataSource);

			this.primaryHeaveDataSource =
				new DataSource<HeaveObservation>(UniqueName.CreateForNamespace(base.Id, "PrimaryHeave", "Primary Heave"));
			base.DataSource.AddChild(this.primaryHeaveDataSource);

			this.chosenHeaveDataSource =
				new DataSource<HeaveObservation>(UniqueName.CreateForNamespace(base.Id, "ChosenHeave", "Chosen Heave"));
			base.DataSource.AddChild(this.chosenHeaveDataSource);

			this.surgeSwayDataSource =
				new DataSource<SurgeSwayObservation>(UniqueName.CreateForNamespace(base.Id, "SurgeSway", "Surge-Sway"));
			base.DataSource.AddChild(this.surgeSwayDataSource);

			this.linearVelocityDataSource = new DataSource<LinearVelocityObservation>
			(UniqueName.CreateForNamespace(base.Id, "LinearVelocities", "Linear Velocities")); 
			base.DataSource.AddChild(this.linearVelocityDataSource);
		}
		/// <summary>
		/// Ordinal, case-sensitive comparison with the fixed identifier. A null argument throws.
		/// </summary>
		public static bool IsTahMessage(string messageIdentifier)
		{
			return messageIdentifier.Equals(TahStrategy.MessageIdentifier);
		}

		public StreamDataTransport CreateDataTransport(IOChannel ioChannel)
		{
			return new AsciiDataTransport(ioChannel.StreamResource, '\n');
		}

		public Common.Interfaces.RawFileFormat RawFileFormat { get { return Common.Interfaces.RawFileFormat.TAH; } }

		public override bool Decode(TimeSpan systemTime, string[] split, byte[] data)
		{
			try
			{ 
				// Parsing happens in the constructor, so malformed fields surface as an exception
				// caught below. The raw bytes are attached for later publishing.
				var tah = new TahDataSentence(systemTime, split) { Latency = this.Latency, Data = data };

				// Keeps the strategy's Latency in step with the latest sentence time, so sentences
				// decoded while UseSentenceTime is off start from the last computed value.
				if (this.UseSentenceTime)
				{
					this.Latency = NmeaSentence.LatencyFromMessageTime(systemTime, tah.UtcTimeOfDay);
					tah.Latency = NmeaSentence.LatencyFromMessageTime(systemTime, tah.UtcTimeOfDay);
				}

				// Must run before publishing, because PublishObservations reads the observation
				// properties this fills.
				tah.ToObservations();
				this.PublishObservations(tah);
				return true;
			} 
			catch (Exception)
			{

			} 
			// Reached only when an exception was thrown. Every other path returns true.
			return false;
		}

		private void PublishObservations(TahDataSentence tah)
		{
			if (tah != null)
			{
				this.DataSource.PublishDataSentence(tah);
				
				Publish(this.headingDataSource, tah.HeadingObservation);
				Publish(this.pitchRollDataSource, tah.PitchRollObservation);
				Publish(this.primaryHeaveDataSource, tah.PrimaryHeaveObservation);
				Publish(this.chosenHeaveDataSource, tah.ChosenHeaveObservation);
				Publish(this.surgeSwayDataSource, tah.SurgeSwayObservation);
				Publish(this.linearVelocityDataSource, tah.LinearVelocityObservation);
			}
		}
		/// <summary>
		/// Null sources or observations are skipped rather than published.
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
