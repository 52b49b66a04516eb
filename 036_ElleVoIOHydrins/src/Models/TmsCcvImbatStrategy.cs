/*
 * Decodes fixed-length binary messages framed by TmsCcvImbatDataTransport, 24 bytes starting 0x00
 * 0x90, into observations. The OK and alignment status observations are always published. Heading,
 * pitch-roll, heave, acceleration and angular rate are published only when the message reports OK
 * or OverrideInvalidStatus is set. That flag is saved to and restored from XML alongside the base
 * settings.
 */
using ElleVo.Common.Helpers;
using ElleVo.Common.Interfaces;
using ElleVo.IO.Hydrins.DataSentences;
using ElleVo.IODevice.IO;
using ElleVo.NavViewCore.Observations;
using System;
using System.Xml.Linq;

namespace ElleVo.IO.Hydrins.Models
{
	internal class TmsCcvImbatStrategy : HydrinsStrategy
	{
		private readonly DataSource<HeadingObservation> headingDataSource;
		private readonly DataSource<PitchRollObservation> pitchRollDataSource;
		private readonly DataSource<HeaveObservation> heaveDataSource;
		private readonly DataSource<AngularVelocityObservation> angularVelocityDataSource;
		private readonly DataSource<LinearAccelerationObservation> linearAccelerationDataSource;
		private readonly DataSource<BooleanObservation> dataOkDataSource;
		private readonly DataSource<BooleanObservation> alignmentDataSource;
		/// <summary>
		/// All seven output streams are created as children of the base DataSource through the
		/// generic AddChild overload.
		/// </summary>
		public TmsCcvImbatStrategy(IUniqueName parent) : base(parent, "TMS CCV IMBAT", typeof(TmsCcvImbatDataSentence))
		{ 
			headingDataSource = base.DataSource.AddChild<HeadingObservation>("Heading", "Heading");
			pitchRollDataSource= base.DataSource.AddChild<PitchRollObservation>("PitchRoll", "Pitch-Roll");
			heaveDataSource = base.DataSource.AddChild<HeaveObservation>("Heave", "Heave");
			angularVelocityDataSource=base.DataSource.AddChild<AngularVelocityObservation>("AngularVelocity", "AngularVelocity");
			linearAccelerationDataSource = base.DataSource.AddChild<LinearAccelerationObservation>("LinearAcceleration", "LinearAcceleration");
			dataOkDataSource = base.DataSource.AddChild<BooleanObservation>("OK", "OK");
			alignmentDataSource = base.DataSource.AddChild<BooleanObservation>("Alignment", "Alignment");
		}

		/// <summary>
		/// Adds an OverrideInvalid element after the base settings, so FromXElement can restore it.
		/// </summary>
		public override XElement ToXElement(XName name)
		{
			var element = base.ToXElement(name);
			element.Add(new XElement("OverrideInvalid", OverrideInvalidStatus));
			return element;
		}

		/// <summary>
		/// A missing OverrideInvalid element casts to a null bool? and becomes false.
		/// </summary>
		public override void FromXElement(XElement element)
		{
			base.FromXElement(element);
			OverrideInvalidStatus = ((bool?)element.Element("OverrideInvalid")).GetValueOrDefault();
		}

		public bool OverrideInvalidStatus { get; set; }

		/// <summary>
		/// The transport delivers whole 24-byte frames, which Decode receives as data, offset and
		/// count.
		/// </summary>
		public StreamDataTransport CreateDataTransport(IOChannel ioChannel)
		{
			return new TmsCcvImbatDataTransport(ioChannel.StreamResource);
		}

		public Common.Interfaces.RawFileFormat RawFileFormat { get { return Common.Interfaces.RawFileFormat.TmsCcv; } }

		/// <summary>
		/// Always returns true. A parse error inside the sentence constructor propagates to the
		/// caller instead of being caught.
		/// </summary>
		public bool Decode(TimeSpan systemTime, byte[] data, int offset, int count)
		{
			var imbat = new TmsCcvImbatDataSentence(systemTime, data, offset, count) { Latency = this.Latency, Data = data };
			
			PublishObservations(imbat);
			
			return true;
		}

		private void PublishObservations(TmsCcvImbatDataSentence imbat)
		{
			if (imbat == null)
			{
				return;
			}
		
			// Status observations are published before the validity check so consumers still see
			// OK and alignment for rejected messages.
			DataSource.PublishDataSentence(imbat);

			var okObs = imbat.CreateOkStatusObservation();
			if (okObs != null)
				dataOkDataSource.Publish(okObs);
			
			var alignmentObs = imbat.CreateAlignmentStatusObservation();
			if (alignmentObs != null)
				alignmentDataSource.Publish(alignmentObs);

			// Example: IsOk false with the override off stops here, so only the sentence and the
			// status observations go out. With the override on, the measurements are published
			// anyway.
			if (!(imbat.IsOk || OverrideInvalidStatus))
			{
				return;
			}

			// Each Create method may return null, and then that stream gets nothing for this
			// message.
			HeadingObservation headingObs = imbat.CreateHeadingObservation();
			if (headingObs != null)
				headingDataSource.Publish(headingObs);
			
			PitchRollObservation pitchRollObs = imbat.CreatePitchRollObservation();
			if (pitchRollObs != null)
				pitchRollDataSource.Publish(pitchRollObs);

			HeaveObservation heaveObs = imbat.CreateHeaveObservation();
			if (heaveObs != null)
				heaveDataSource.Publish(heaveObs);

			LinearAccelerationObservation accObs = imbat.CreateLinearAccelerationObservation();
			if (accObs != null)
				linearAccelerationDataSource.Publish(accObs);
			
			AngularVelocityObservation rateObs = imbat.CreateAngularVelocityObservation();
			if (rateObs != null)
				angularVelocityDataSource.Publish(rateObs);
		}
	}
}
