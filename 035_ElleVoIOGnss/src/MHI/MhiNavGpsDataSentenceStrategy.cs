using System;
using ElleVo.Common.Helpers;
using ElleVo.Common.Time;
using ElleVo.IODevice.IO;
using ElleVo.NavViewCore.Observations;
using ElleVo.Common.Interfaces;
using ElleVo.Geodetics;
using ElleVo.IODevice.IO.ViewModels;
using System.Windows;
using System.Linq;


namespace ElleVo.IO.Gnss.MHI
{
    /// <summary>
    /// Processing MHI Navigational NMEA data
    /// </summary>
    internal class MhiNavGpsDataSentenceStrategy : GnssStrategy
    {


        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="parent">An unique name for the parent.</param>
        /// <param name="category">The category (informational)</param>
        /// <param name="dataSentenceType">The type of data sentence expected.</param>
        public MhiNavGpsDataSentenceStrategy(IUniqueName parent, string category, Type dataSentenceType)
            : base(parent, category,dataSentenceType)
        {

            // The position is referenced to the WGS84 datum, and its source is attached directly
            // to this strategy's root source.
            InputGeo2DDataSource = new Geographic2DInputDataSource(DataSource, Geodesy.Instance.WGS84);

            // Each child source is named inside this strategy's Id namespace, which keeps the
            // repeated child names such as "DataStatus" in the wind and depth sources distinct.
            AttitudeDataSource = new AttitudeDataSource(UniqueName.CreateForNamespace(Id, "Attitude", "Attitude"));
            DataSource.AddChild(AttitudeDataSource);

            ShipSpeedDataSource = new ShipSpeedDataSource(UniqueName.CreateForNamespace(Id, "ShipSpeed", "Ship Speed"));
            DataSource.AddChild(ShipSpeedDataSource);

            // Relative and true wind share a base class but are registered separately, so each has
            // its own set of children.
            RelativeWindDataSource = new RelativeWindDataSource(UniqueName.CreateForNamespace(Id, "RelativeWind", "Relative Wind"));
            DataSource.AddChild(RelativeWindDataSource);

            TrueWindDataSource = new TrueWindDataSource(UniqueName.CreateForNamespace(Id, "TrueWind", "True Wind"));
            DataSource.AddChild(TrueWindDataSource);

            WaterDepthDataSource = new WaterDepthDataSource(UniqueName.CreateForNamespace(Id, "WaterDepth", "Water Depth"));
            DataSource.AddChild(WaterDepthDataSource);

            // The time children are added to the root source, not to a grouped child source.
            FormattedUtcTimeObservation = DataSource.AddChild<StringObservation>("FormattedUtc", "Formatted Utc");
            FormattedLocalTimeObservation = DataSource.AddChild<StringObservation>("FormattedLocal", "Formatted Local");
            UnixTimeObservation = DataSource.AddChild<DoubleObservation>("UnixTimeLocal", "Local unix time");
            UnixTimeUtcObservation = DataSource.AddChild<DoubleObservation>("UnixTimeUtc", "Utc unix time");

            // Checksum validation is on by default. Turning it off lets corrupt sentences reach
            // the decoder.
            UseChecksum = true;

        }



        /// <summary>
        /// Use checksum validation
        /// </summary>
       
        public bool UseChecksum
        {
            get; set;
        }


        /// <summary>
        /// Raw record file format.
        /// </summary>
        public override RawFileFormat RawFileFormat => RawFileFormat.Raw;

        /// <summary>
        /// Formatted UTC Time observation.
        /// </summary>
        public DataSource<StringObservation> FormattedUtcTimeObservation { get; private set; }

        /// <summary>
        /// Formatted Local Time first observation
        /// </summary>
        public DataSource<StringObservation> FormattedLocalTimeObservation { get; private set; }

        /// <summary>
        /// The Unix Time DoubleObservation.
        /// </summary>
        public DataSource<DoubleObservation> UnixTimeObservation { get; private set; }

        /// <summary>
        /// The UTC Unix Time DoubleObservation.
        /// </summary>
        public DataSource<DoubleObservation> UnixTimeUtcObservation { get; private set; }
      
        /// <summary>
        /// The type of the strategy.
        /// </summary>
        public override GnssStrategyType Type => GnssStrategyType.MHI;

        /// <summary>
        /// 2D input data source.
        /// </summary>
        public Geographic2DInputDataSource InputGeo2DDataSource { get; private set; }

        /// <summary>
        /// Returns the attitude DataSource.
        /// </summary>
        public AttitudeDataSource AttitudeDataSource { get; private set; }

        /// <summary>
        /// The Ship Speed DataSource.
        /// </summary>
        public ShipSpeedDataSource ShipSpeedDataSource { get; private set; }

        /// <summary>
        /// The RelativeWind DataSource
        /// </summary>
        public RelativeWindDataSource RelativeWindDataSource { get; private set; }

        /// <summary>
        /// The TrueWind DataSource.
        /// </summary>
        public TrueWindDataSource TrueWindDataSource { get; private set; }

        /// <summary>
        /// The  water depth DataSource.
        /// </summary>
        public WaterDepthDataSource WaterDepthDataSource { get; private set; }

        /// <summary>
        /// Create a data transport (decorator) class for this strategy.
        /// </summary>
        /// <param name="ioChannel">The input-output stream.</param>
        public override IODevice.IO.StreamDataTransport CreateDataTransport(IOChannel ioChannel)
        {
            // The transport frames the raw stream into MHI sentences before Decode sees them.
            return new MhiNavDataTransport(ioChannel.StreamResource);
        }

        /// <summary>
        /// Create view model.
        /// </summary>
        public override StreamDataTransportViewModel CreateStreamVM(DataTransport transport)
        {
            // Raw data is displayed as ASCII text because the sentences are character-based.
            return new StreamDataTransportViewModel(transport as StreamDataTransport) { DataEncoding = DataEncoding.Ascii };

        }


        /// <summary>
        /// Process the incoming sentence.
        /// </summary>
        /// <param name="systemTime">The system time of reception.</param>
        /// <param name="data">Buffer containing the message.</param>
        /// <param name="offset">Not used.</param>
        /// <param name="count">Number of bytes to process.</param>
        public override bool Decode(TimeSpan systemTime, byte[] data, int offset, int count)
        {
            try
            {
                // A checksum failure is thrown so that it goes through the same catch path as
                // parse errors: it is logged and Decode returns false.
                if (UseChecksum && !MhiNavGpsDataSentence.VerifyChecksum(data))
                {
                    throw new Exception("Invalid Checksum");
                }

                // The configured latency is applied first. It is replaced below only when sentence
                // time is in use.
                var mhiNavGpsDataSentence = new MhiNavGpsDataSentence(systemTime,data) { Latency = Latency };
                if (UseSentenceTime)
                {
                    // When sentence time is used, the latency is derived from the gap between
                    // reception time and the sentence's UTC time, which overrides the configured
                    // value.
                    mhiNavGpsDataSentence.Latency = NmeaSentence.LatencyFromMessageTime(systemTime, mhiNavGpsDataSentence.SentenceUtcTime);
                }


                // Observations are published before listeners are notified, so any handler
                // reacting to the new sentence already sees the updated values.
                PublishObservations(mhiNavGpsDataSentence);

                // Notification happens only after every publish succeeds. An exception in
                // publishing skips it and returns false.
                NotifyNewDataSentence(mhiNavGpsDataSentence);

                return true;
            }
            catch (Exception e)
            {
                // Every failure, whether a bad checksum, a parse error or a publish error, is only
                // traced. The caller sees false and the sentence is dropped.
                System.Diagnostics.Trace.WriteLine("Error parsing MHI GPS message:" + e.Message);

                return false;
            }
        }


        /// <summary>
        /// Publish the set of observations decoded by MhiNavGpsDataSentence
        /// </summary>
        /// <param name="mhi">The results from the decode.</param>
        public void PublishObservations(MhiNavGpsDataSentence mhi)
        {
            // An invalid position publishes nothing, but the times and child groups below are
            // still published.
            if (mhi.Location.IsValid)
            {
                InputGeo2DDataSource.Publish(mhi.ActualSystemTime, mhi.Location);
            }
          
            // The format uses a 24-hour clock with whole seconds only, so sub-second parts of the
            // sentence time are not shown.
            FormattedLocalTimeObservation.Publish(new StringObservation(mhi.ActualSystemTime
                , mhi.SentenceLocalTime.ToString("yyyy-MM-dd HH:mm:ss")));

            FormattedUtcTimeObservation.Publish(new StringObservation(mhi.ActualSystemTime
                , mhi.SentenceUtcTime.ToString("yyyy-MM-dd HH:mm:ss")));

            // The unix times are published as seconds in a double, so fractional seconds are
            // preserved here even though the formatted strings drop them.
            UnixTimeObservation.Publish(new DoubleObservation(mhi.ActualSystemTime, mhi.SentenceLocalTime.ToUnixTime().TotalSeconds));
            UnixTimeUtcObservation.Publish(new DoubleObservation(mhi.ActualSystemTime, mhi.SentenceUtcTime.ToUnixTime().TotalSeconds));
            // Each group publishes its own statuses and gates its own values, so an invalid field
            // in one group does not stop the others.
            AttitudeDataSource.Publish(mhi);

            ShipSpeedDataSource.Publish(mhi);
            RelativeWindDataSource.Publish(mhi);
            TrueWindDataSource.Publish(mhi);
            WaterDepthDataSource.Publish(mhi);
        }
    }
}
