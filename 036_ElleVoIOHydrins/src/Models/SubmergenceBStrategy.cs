/*
 * Turns $PIXSE sentences into observations, building one sentence object over several calls to
 * Decode. A line of type PIXSE_SubBmsg starts a new SubmergenceBDataSentence. Later recognised
 * lines are decoded into that same object. Once it reports IsDecoded, it is converted to
 * observations and pushed to the child data sources created in the constructor. The
 * submergenceBDataSentence field and Latency carry state between calls, so continuation lines are
 * ignored until a starting line has been seen.
 */
using ElleVo.Common.Helpers;
using ElleVo.Common.Interfaces;
using ElleVo.IO.Hydrins.DataSentences;
using ElleVo.IODevice.IO;
using ElleVo.NavViewCore.Observations;
using System;

namespace ElleVo.IO.Hydrins.Models
{
	public class SubmergenceBStrategy : NmeaHydrinsStrategy
	{
		private const string MessageIdentifier = "$PIXSE";
		/// <summary>
		/// Sentence being assembled across calls. It stays null until the first PIXSE_SubBmsg line
		/// arrives, and each later line of that type replaces it.
		/// </summary>
		private SubmergenceBDataSentence submergenceBDataSentence;
		DataSource<Geographic2DObservation> geographic2DDataSource;
		private readonly DataSource<ElevationObservation> rangeToBottomDataSource;
		private readonly DataSource<ElevationObservation> distanceFromSeaSurfaceDataSource;
		private readonly DataSource<LinearVelocityObservation> worldVelocityDataSource;
		private readonly DataSource<LinearVelocityObservation> shipVelocityDataSource;
		private readonly DataSource<SpeedObservation> speedThroughWaterDataSource;
		private readonly DataSource<HeadingObservation> headingDataSource;
		private readonly DataSource<PitchRollObservation> pitchRollDataSource;
		private readonly DataSource<AngularVelocityObservation> bodyAngularVelocityDataSource;
		private readonly DataSource<LinearAccelerationObservation> bodyLinearAccelerationDataSource;

		/// <summary>
		/// Every output stream is registered as a child of the base DataSource, so consumers find
		/// the streams under this strategy's Id.
		/// </summary>
		public SubmergenceBStrategy(IUniqueName parent) : base(parent, "XSE", typeof(SubmergenceBDataSentence))
		{
			submergenceBDataSentence = null;
			geographic2DDataSource = Geographic2DDataSource.Create(Id, "Geographic 2D", () => Geodetics.Geodesy.Instance.Working);
			DataSource.AddChild(geographic2DDataSource);

			this.rangeToBottomDataSource =
			   new DataSource<ElevationObservation>(UniqueName.CreateForNamespace(base.Id, "RangeToBottom", "Range to bottom"));
			base.DataSource.AddChild(this.rangeToBottomDataSource);

			this.distanceFromSeaSurfaceDataSource =
				new DataSource<ElevationObservation>(UniqueName.CreateForNamespace(base.Id, "DistanceFromSeaSurface", "Distance from sea surface"));
			base.DataSource.AddChild(this.distanceFromSeaSurfaceDataSource);

			this.speedThroughWaterDataSource =
			   new DataSource<SpeedObservation>(UniqueName.CreateForNamespace(base.Id, "SpeedThroughWater", "Speed through Water"));
			base.DataSource.AddChild(this.speedThroughWaterDataSource);

			this.headingDataSource =
				new DataSource<HeadingObservation>(UniqueName.CreateForNamespace(base.Id, "Heading", "Heading"));
			base.DataSource.AddChild(this.headingDataSource);

			this.pitchRollDataSource =
				new DataSource<PitchRollObservation>(UniqueName.CreateForNamespace(base.Id, "PitchRoll", "Pitch/Roll"));
			base.DataSource.AddChild(this.pitchRollDataSource);

			// The generic AddChild overload creates and attaches the child in one call, so these
			// four need no separate AddChild call.
			this.worldVelocityDataSource = base.DataSource.AddChild<LinearVelocityObservation>("WorldLinearVelocity", "World Linear Velocity");
			this.shipVelocityDataSource = base.DataSource.AddChild<LinearVelocityObservation>("ShipLinearVelocity", "Ship Linear Velocity");
			this.bodyLinearAccelerationDataSource = base.DataSource.AddChild<LinearAccelerationObservation>("ShipLinearAcceleration", "Ship Linear Acceleration");
			this.bodyAngularVelocityDataSource = base.DataSource.AddChild<AngularVelocityObservation>("ShipAngularVelocity", "Ship Angular Velocity");
		}

		/// <summary>
		/// Compares with string.Equals, which is ordinal and case-sensitive. A null identifier
		/// throws rather than returning false.
		/// </summary>
		public static bool IsSubBMessage(string messageIdentifier)
		{
			return messageIdentifier.Equals(SubmergenceBStrategy.MessageIdentifier);
		}

		public StreamDataTransport CreateDataTransport(IOChannel ioChannel)
		{
			return new AsciiDataTransport(ioChannel.StreamResource, '\n');
		}

		public Common.Interfaces.RawFileFormat RawFileFormat { get { return Common.Interfaces.RawFileFormat.TAH; } }

		/// <summary>
		/// Returns true only when the sentence has become complete during this call. Unknown lines,
		/// continuation lines with no sentence open, incomplete sentences and any exception all
		/// yield false.
		/// </summary>
		public override bool Decode(TimeSpan systemTime, string[] split, byte[] data)
		{
			try
			{
				if (SubmergenceBDataSentence.IsMessageType(split) == SubmergenceBDataSentence.SubBMsgType.Unknown)
					return false;
				
				// A starting line discards any partly built sentence and begins again. The new
				// sentence inherits the current Latency before it is decoded.
				if (SubmergenceBDataSentence.IsMessageType(split) == SubmergenceBDataSentence.SubBMsgType.PIXSE_SubBmsg)
				{
					this.submergenceBDataSentence = new SubmergenceBDataSentence(systemTime) { Latency = this.Latency };
					submergenceBDataSentence.Decode(split, data);

					// The latency derived from the sentence's UTC time is stored on the strategy
					// as well as the sentence, so the next sentence starts from it.
					if (this.UseSentenceTime)
					{
						this.Latency = NmeaSentence.LatencyFromMessageTime(systemTime, submergenceBDataSentence.UtcTimeOfDay);
						submergenceBDataSentence.Latency = this.Latency;
					}
				}
				else if (this.submergenceBDataSentence != null)
				{ 
					// Continuation line: adds its fields to the sentence already open.
					this.submergenceBDataSentence.Decode(split, data); 
				}

				// Observations are built and published only after the sentence object reports that
				// decoding is complete.
				if ((this.submergenceBDataSentence != null) && this.submergenceBDataSentence.IsDecoded)
				{
					this.submergenceBDataSentence.ToObservations();
					this.PublishObservations(submergenceBDataSentence);
					return true;
				}
			}
			catch (Exception)
			{

			}
			return false;
		}

		/// <summary>
		/// Publishes the whole sentence first, then each derived observation to its matching child
		/// source.
		/// </summary>
		private void PublishObservations(SubmergenceBDataSentence subB)
		{
			if (subB != null)
			{
				this.DataSource.PublishDataSentence(subB);
				Publish(this.geographic2DDataSource, subB.Geographic2DObservation);
				Publish(this.rangeToBottomDataSource, subB.RangeToBottomObservation);
				Publish(this.distanceFromSeaSurfaceDataSource, subB.DistanceFromSeaSurfaceObservation);
				Publish(this.speedThroughWaterDataSource, subB.SpeedThroughWaterObservation);
				Publish(this.headingDataSource, subB.HeadingObservation);
				Publish(this.pitchRollDataSource, subB.PitchRollObservation);
				
				Publish(this.worldVelocityDataSource, subB.WorldLinearVelocityObservation);
				Publish(this.shipVelocityDataSource, subB.ShipLinearVelocityObservation);
				Publish(this.bodyLinearAccelerationDataSource, subB.ShipLinearAccelerationObservation);
				Publish(this.bodyAngularVelocityDataSource, subB.ShipAngularVelocityObservation);
			}
		}
		/// <summary>
		/// Skips a null source or observation, so a field the sentence did not produce is simply
		/// not published.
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
