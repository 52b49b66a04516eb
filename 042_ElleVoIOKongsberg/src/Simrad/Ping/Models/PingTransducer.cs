/*
 * Decodes one transducer's split ping sentence and publishes depth, backscatter and bottom slope
 * to its own child sources. Depth is also copied to the device's selected-depth source when this
 * transducer's index is the configured one. A StaleMonitor is reset on every decoded message and
 * timed by the expected update frequency, so IsStale reports when messages stop. XML serialization
 * writes an empty element and reads nothing, so this class persists no settings of its own.
 */
using ElleVo.Common.Helpers;
using ElleVo.Common.Interfaces;
using System;
using System.Xml.Linq;
using ElleVo.NavViewCore.Observations;
using ElleVo.NavViewCore.Observations.DataSentences;

namespace ElleVo.IO.Kongsberg.Simrad.Ping.Models
{
    #region class PingTransducer

    class PingTransducer : DataSentenceStrategy
    {
        public override XElement ToXElement(XName name) {
            return new XElement(name);
        }

        public override void FromXElement(XElement element)
        {
        }

        #region Private fields

        private readonly PingDevice _pingDevice;

        private readonly DataSource<DistanceObservation> _depthDataSource;
        private readonly DataSource<DoubleObservation> _backscatterDataSource;
        private readonly DataSource<AngleObservation> _bottomSlopeDataSource;
        private double _expectedUpdateFrequency;

        #endregion

        #region Constructors

        public PingTransducer(int index, PingDevice parent, string category) : base(parent, category, typeof(PingMessage)) {
            Index = index;
            _pingDevice = parent;
            StaleDataMonitor = new StaleMonitor();
            // Going through the property starts the stale timer: the field starts at 0, so 5
            // counts as a change. This works only because the monitor is created on the line
            // before.
            ExpectedUpdateFrequency = 5d;

            _depthDataSource = DataSource.AddChild<DistanceObservation>("Depth", "Depth");
            _backscatterDataSource = DataSource.AddChild<DoubleObservation>("Backscatter", "Backscatter");
            _bottomSlopeDataSource = DataSource.AddChild<AngleObservation>("BottomSlope", "Bottom slope");
        }

        #endregion

        public int Index { get; }

        public TimeSpan Latency { get; internal set; }

        #region Public Methods

        public StaleMonitor StaleDataMonitor { get; }

        public double ExpectedUpdateFrequency
        {
            get => _expectedUpdateFrequency;
            set
            {
                if (value != _expectedUpdateFrequency)
                {
                    _expectedUpdateFrequency = value;
                    // The timer restarts only when the value changes; assigning the same frequency
                    // again does nothing.
                    StaleDataMonitor.StartTimer(_expectedUpdateFrequency);
                }
            }
        }

        #endregion

        public bool IsStale {
            get { return StaleDataMonitor?.IsStale ?? false; }
        }

        public bool Decode(TimeSpan systemTime, string[] split, byte[] data)
        {
            // The transducer's current Latency and the raw bytes are attached to the message
            // before its values are read.
            var message = new PingMessage(systemTime, split)
            {
                Latency = Latency,
                Data = data
            };

            if (message.Depth.IsValid)
            {
                // Observations are stamped with the message's ActualSystemTime rather than the
                // systemTime argument.
                var depthObservation = new DistanceObservation(message.ActualSystemTime, message.Depth);
                _depthDataSource.Publish(depthObservation);
                // The selected-depth source receives the same observation instance as this
                // transducer's own depth source.
                if (_pingDevice.Config.SelectedTransducerIndex == Index)
                {
                    _pingDevice.SelectedDepthDataSource.Publish(depthObservation);
                }
            }

            // NaN means the sentence carried no usable backscatter.
            if (!double.IsNaN(message.Backscatter))
            {
                _backscatterDataSource.Publish(new DoubleObservation(message.ActualSystemTime, message.Backscatter));
            }

            if (message.BottomSlope.IsValid)
            {
                _bottomSlopeDataSource.Publish(new AngleObservation(message.ActualSystemTime, message.BottomSlope));

            }

            //publish the sentence last.
            StaleDataMonitor.PetTheDog();

            // Decode reports success for every sentence it reaches; nothing here returns false.
            NotifyNewDataSentence(message);
            return true;
        }

        public override void Dispose()
        {
            StaleDataMonitor?.Dispose();
        }
    }

    #endregion
}
