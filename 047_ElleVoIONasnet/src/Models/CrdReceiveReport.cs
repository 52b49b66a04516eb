/*
 * Fans each incoming CRD data sentence out to two consumers: an unbounded channel that passes the
 * raw sentence to readers such as status views, and a data source tree with one child per
 * measurement type that receives typed observations. The constructor builds the channel and
 * registers the five children once, and Publish is then called for each sentence. Config can be
 * replaced later, and Id and the name properties always read the current config.
 */
using ElleVo.Common.Interfaces;
using ElleVo.Common.Units;
using ElleVo.IO.Nasnet.DataSentences;
using System;
using System.Threading.Channels;
using ElleVo.NavViewCore.Observations;

namespace ElleVo.IO.Nasnet.Models
{
	public class CrdReceiveReport : IUniqueName
	{
		/// <summary>
		/// Unbounded, so TryWrite in Publish never fails for lack of space. Readers run their
		/// continuations asynchronously, and more than one reader is allowed.
		/// </summary>
		private Channel<NasnetCrdDataSentence> channel;
		private readonly DataSource<TemperatureObservation> temperatureDataSource;
		private readonly DataSource<HeadingObservation> headingDataSource;
		private readonly DataSource<ElevationObservation> elevationDataSource;
		private readonly DataSource<PressureObservation> pressureDataSource;
		private readonly DataSource<PitchRollObservation> pitchRollDataSource;

		public CrdReceiveReport(ReceiveReportConfig config)
		{		
			Config = config;
			channel = Channel.CreateUnbounded<NasnetCrdDataSentence>(new UnboundedChannelOptions
			{
				AllowSynchronousContinuations = false,
				SingleReader = false,
			});
			// The children below hang off this parent source. Publish forwards each complete
			// sentence to it after publishing the typed observation.
			DataSource = DataSourceFactory.CreateForDataSentence(this, typeof(NasnetCrdDataSentence), null);
			elevationDataSource = DataSource.AddChild<ElevationObservation>("Elevation", "Elevation", null);
			headingDataSource = DataSource.AddChild<HeadingObservation>("Heading", "Heading", null);
			pitchRollDataSource = DataSource.AddChild<PitchRollObservation>("PitchRoll", "Pitch-Roll", null);
			temperatureDataSource = DataSource.AddChild<TemperatureObservation>("Temperature", "Temperature", null);
			pressureDataSource = DataSource.AddChild<PressureObservation>("Pressure", "Pressure", null);
		}

		public ReceiveReportConfig Config { get; private set; }

		public Guid Id => Config.Id;
		public string Name => Config.Descriptor;
		public string Description => Config.Descriptor;
		public string Descriptor => Config.Descriptor;

		public DataSource DataSource { get; private set; }

		public void UpdateConfig(ReceiveReportConfig config)
		{
			Config = (config);
		}

		public Channel<NasnetCrdDataSentence> CrdSentenceChannel => channel;

		public void Publish(NasnetCrdDataSentence sentence)
		{
			// The raw sentence goes to the channel before any check, so channel readers get every
			// sentence, null ones included, and must filter them themselves.
			channel.Writer.TryWrite(sentence);

			if (sentence == null)
				return;

			switch (sentence.DataType)
			{
				// Elevation is derived from depth passed through Inverse(), so the elevation child
				// does not carry the depth value as received.
				case CrdDataType.Depth:
					// A case whose value is missing returns instead of breaking, so that sentence
					// never reaches PublishDataSentence. A DataType with no case here still
					// reaches it.
					if (sentence.Depth == null)
						return;
					elevationDataSource.Publish(new ElevationObservation(sentence.ActualSystemTime, sentence.Depth.Value.Inverse()));
					break;

				case CrdDataType.Heading:
					if (sentence.Heading == null)
						return;
					headingDataSource.Publish(new HeadingObservation(sentence.ActualSystemTime, sentence.Heading.Value));
					break;

				case CrdDataType.PitchRoll:
					if (sentence.Pitch == null || sentence.Roll == null) 
						return;
					pitchRollDataSource.Publish(new PitchRollObservation(sentence.ActualSystemTime, sentence.Pitch.Value, sentence.Roll.Value));
					break;

				case CrdDataType.Pressure:
					if (sentence.Pressure == null) 
						return;
					pressureDataSource.Publish(new PressureObservation(sentence.ActualSystemTime, sentence.Pressure.Value));
					break;

				case CrdDataType.Temperature:
					if (sentence.Temperature == null) 
						return;
					temperatureDataSource.Publish(new TemperatureObservation(sentence.ActualSystemTime, sentence.Temperature.Value));
					break;
			}

			DataSource.PublishDataSentence(sentence);
		}
	}
}
