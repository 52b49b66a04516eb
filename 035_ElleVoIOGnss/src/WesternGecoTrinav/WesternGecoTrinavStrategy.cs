/*
 * Decodes newline-terminated ASCII sentences and publishes each field as an observation on its own
 * child data source. The constructor registers the child sources under the strategy's data source.
 * Decode builds a WesternGecoTrinavDataSentence, chooses its latency by one of three rules, then
 * PublishObservations notifies listeners of the sentence and publishes every field. Any exception
 * in decoding or publishing makes Decode return false instead of propagating. The XML written
 * holds only what the base writes, and FromXElement reads nothing back.
 */
using System;
using System.Xml.Linq;
using ElleVo.Common.Interfaces;
using ElleVo.Geodetics;
using ElleVo.IODevice.IO;
using ElleVo.IODevice.IO.ViewModels;
using ElleVo.NavViewCore.Observations;


namespace ElleVo.IO.Gnss.WesternGecoTrinav {
	internal class WesternGecoTrinavStrategy : GnssStrategy {
		public WesternGecoTrinavStrategy(IUniqueName parent, string category, Type dataSentenceType) : base(parent, category, dataSentenceType) {
			// Each child source registered here has a matching Publish call in
			// PublishObservations; a new field needs both.
			this.recordIdDataSource = base.DataSource.AddChild<IntegerObservation>("Record ID", (string)null, null);
			this.formatVersionDataSource = base.DataSource.AddChild<IntegerObservation>("Format Version", (string)null, null);
			this.navPointNumberDataSource = base.DataSource.AddChild<IntegerObservation>("NavPoint Number", (string)null, null);
			this.systemNameDataSource = base.DataSource.AddChild<StringObservation>("System Name", (string)null, null);
			this.gpsWeekDataSource = base.DataSource.AddChild<IntegerObservation>("GPS Week", (string)null, null);
			this.gpsSecondsInWeekDataSource = base.DataSource.AddChild<DoubleObservation>("GPS Seconds In Week", (string)null, null);
			this.ageOfFixDataSource = base.DataSource.AddChild<DoubleObservation>("Age of Fix", (string)null, null);
			// The working-datum position takes its datum from a function that returns
			// Geodesy.Instance.Working, while the input position uses WGS84.
			this.workingDatumGeo2DDataSource = Geographic2DDataSource.Create(base.Id, "Geo2D Working", () => Geodesy.Instance.Working, null, null, null);
			base.DataSource.AddChild(this.workingDatumGeo2DDataSource);
			this.inputGeo2DDataSource = Geographic2DDataSource.Create(base.Id, "Geo2D Input", () => Geodesy.Instance.WGS84, null, null, null);
			base.DataSource.AddChild(this.inputGeo2DDataSource);
			this.elevationDataSource = base.DataSource.AddChild<ElevationObservation>("Ellipsoidal Height Above WGS84", (string)null, null);
			this.hdopDataSource = base.DataSource.AddChild<DoubleObservation>("HDOP", (string)null, null);
			this.vdopDataSource = base.DataSource.AddChild<DoubleObservation>("VDOP", (string)null, null);
			this.unitVarianceDataSource = base.DataSource.AddChild<DoubleObservation>("Unit Variance", (string)null, null);
			this.externalReliabilityDataSource = base.DataSource.AddChild<DoubleObservation>("External Reliability", (string)null, null);
			this.fixStatusDataSource = base.DataSource.AddChild<IntegerObservation>("Fix Status", (string)null, null);
			this.numSatellitesDataSource = base.DataSource.AddChild<IntegerObservation>("Num Sats", (string)null, null);
			this.prnsUsedDataSource = base.DataSource.AddChild<StringObservation>("PRNs Used", (string)null, null);
			this.numRefStationsDataSource = base.DataSource.AddChild<IntegerObservation>("Num Reference Stations", (string)null, null);
			this.refStationsDataSource = base.DataSource.AddChild<StringObservation>("Reference Station Ids", (string)null, null);
			this.latencyDataSource = base.DataSource.AddChild<TimeSpanObservation>("Latency", (string)null, null);
		}

		public override XElement ToXElement(XName name) {
			return base.ToXElement(name);
		}

		/// <summary>
		/// Reads nothing from the element and does not call the base implementation.
		/// </summary>
		public override void FromXElement(XElement xElement) {
		}

		public override RawFileFormat RawFileFormat {
			get {
				return RawFileFormat.RawAscii;
			}
		}

		public override GnssStrategyType Type {
			get {
				return GnssStrategyType.WesternGecoTrinav;
			}
		}

		public override StreamDataTransport CreateDataTransport(IOChannel ioChannel) {
			// Chunks end at '\n', so each Decode call receives one line.
			return new AsciiDataTransport(ioChannel.StreamResource, '\n');
		}

		public override StreamDataTransportViewModel CreateStreamVM(DataTransport transport) {
			StreamDataTransportViewModel streamDataTransportViewModel = new StreamDataTransportViewModel(transport as AsciiDataTransport);
			streamDataTransportViewModel.DataEncoding = DataEncoding.ASCII;
			return streamDataTransportViewModel;
		}

		/// <summary>
		/// Only count bytes from offset form the message text, but the whole data array is stored
		/// with the sentence.
		/// </summary>
		public override bool Decode(TimeSpan systemTime, byte[] data, int offset, int count) {
			bool result;
			try {
				string message = System.Text.Encoding.ASCII.GetString(data, offset, count);
				WesternGecoTrinavDataSentence isf = new WesternGecoTrinavDataSentence(systemTime, message, data);
				isf.Latency = base.Latency;
				// With sentence time on, latency comes from the system time and the sentence's UTC
				// time, and is also written back to the strategy's Latency. With manual latency it
				// stays the configured value.
				if (base.UseSentenceTime) {
					base.Latency = NmeaSentence.LatencyFromMessageTime(systemTime, isf.MessageUtc);
					isf.Latency = NmeaSentence.LatencyFromMessageTime(systemTime, isf.MessageUtc);
				} else if (base.UseManualLatency) {
					isf.Latency = base.Latency;
				} else {
					// Otherwise the sentence's age of fix becomes the latency and overwrites the
					// strategy's Latency on every sentence.
					base.Latency = isf.AgeOfFix;
					isf.Latency = isf.AgeOfFix;
				}
				this.PublishObservations(isf);
				result = true;
			} catch {
				result = false;
			}
			return result;
		}

		private void PublishObservations(WesternGecoTrinavDataSentence wgt) {
			if (wgt != null) {
				// Listeners get the whole sentence before any single field observation is
				// published.
				base.NotifyNewDataSentence(wgt);
				this.recordIdDataSource.Publish(wgt.CreateRecordIdObs());
				this.formatVersionDataSource.Publish(wgt.CreateFormatVersionObs());
				this.navPointNumberDataSource.Publish(wgt.CreateNavPointNumberObs());
				this.systemNameDataSource.Publish(wgt.CreateSystemNameObs());
				this.gpsWeekDataSource.Publish(wgt.CreateGpsWeekObs());
				this.gpsSecondsInWeekDataSource.Publish(wgt.CreateGpsSecondsObs());
				this.ageOfFixDataSource.Publish(wgt.CreateAgeObs());
				this.workingDatumGeo2DDataSource.Publish(wgt.CreateWorkingGeo2DObs());
				this.inputGeo2DDataSource.Publish(wgt.CreateInputGeo2DObs());
				this.elevationDataSource.Publish(wgt.CreateEllipsoidalHeightObs());
				this.hdopDataSource.Publish(wgt.CreateHdopObs());
				this.vdopDataSource.Publish(wgt.CreateVdopObs());
				this.unitVarianceDataSource.Publish(wgt.CreateUnitVarianceObs());
				this.externalReliabilityDataSource.Publish(wgt.CreateExternalReliabilityObs());
				this.fixStatusDataSource.Publish(wgt.CreateFixStatusObs());
				this.numSatellitesDataSource.Publish(wgt.CreateNumSatsObs());
				this.prnsUsedDataSource.Publish(wgt.CreatePrnsObs());
				this.numRefStationsDataSource.Publish(wgt.CreateNumRefsObs());
				this.refStationsDataSource.Publish(wgt.CreateRefIdsObs());
				this.latencyDataSource.Publish(wgt.CreateLatencyObs());
			}
		}

		/// <summary>
		/// Child sources, one per published field, created in the constructor and written only by
		/// PublishObservations.
		/// </summary>
		private DataSource<IntegerObservation> recordIdDataSource;

		private DataSource<IntegerObservation> formatVersionDataSource;

		private DataSource<IntegerObservation> navPointNumberDataSource;

		private DataSource<StringObservation> systemNameDataSource;

		private DataSource<IntegerObservation> gpsWeekDataSource;

		private DataSource<DoubleObservation> gpsSecondsInWeekDataSource;

		private DataSource<DoubleObservation> ageOfFixDataSource;

		/// <summary>
		/// Position in the working datum; the next source holds the same fix in WGS84 as input.
		/// </summary>
		private Geographic2DDataSource workingDatumGeo2DDataSource;

		private Geographic2DDataSource inputGeo2DDataSource;

		private DataSource<ElevationObservation> elevationDataSource;

		private DataSource<DoubleObservation> hdopDataSource;

		private DataSource<DoubleObservation> vdopDataSource;

		private DataSource<DoubleObservation> unitVarianceDataSource;

		private DataSource<DoubleObservation> externalReliabilityDataSource;

		private DataSource<IntegerObservation> fixStatusDataSource;

		private DataSource<IntegerObservation> numSatellitesDataSource;

		private DataSource<StringObservation> prnsUsedDataSource;

		private DataSource<IntegerObservation> numRefStationsDataSource;

		private DataSource<StringObservation> refStationsDataSource;

		private DataSource<TimeSpanObservation> latencyDataSource;
	}
}
