/*
 * Wraps a GNSS receiver as a device whose protocol handling is handed to a swappable GnssStrategy.
 * The constructor sets up serial IO whose transport factory and recording format ask the current
 * strategy when used, then mounts a WesternGecoTrinav strategy by default. Loading configuration
 * replaces the strategy and then calls SwitchTransport, so the transport, raw recording format and
 * any periodic timer follow it. Received chunks go to the strategy's Decode, successes are
 * counted, and exceptions are logged into DecodeStatus instead of escaping.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Xml.Linq;
using ElleVo.Common.Helpers;
using ElleVo.Common.Interfaces;
using ElleVo.Common.Time;
using ElleVo.Common.ViewModel;
using ElleVo.IO.Gnss.SymmetricomXli;
using ElleVo.IO.Gnss.ViewModels;
using ElleVo.IO.Gnss.Wrn6;
using ElleVo.IO.Gnss.WesternGecoTrinav;
using ElleVo.IODevice;
using ElleVo.IODevice.IO;
using ElleVo.IODevice.IO.ViewModels;
using ElleVo.IODevice.ViewModels;
using ElleVo.NavViewCore.Observations.DataSentences;
using ElleVo.IO.Gnss.MHI;
using ElleVo.NavViewCore.Observations.ViewModels;

namespace ElleVo.IO.Gnss
{
    public class Gnss : Device
    {
        private GnssStrategy strategy;

        public Gnss(Guid id) : base(id)
        {
            // IoStrategy must exist before Strategy is assigned below, because the Strategy setter
            // writes IoStrategy.RawFileFormat; the lambdas read Name and Strategy only when they
            // are called.
            IoStrategy = new IoStrategy(id: GuidUtility.Create(id, "IO"),
                nameFunc: () => Name,
                createDefaultIoChannel: () => new SerialIOChannel(),
                createStreamDataTransport: CreateTransport,
                recordingFormat: RawFileFormat);

            Strategy = GnssStrategy.Create(this, GnssStrategyType.WesternGecoTrinav, IoStrategy);
        }

        private RawFileFormat RawFileFormat => Strategy != null ? Strategy.RawFileFormat : RawFileFormat.None;

        protected StreamDataTransport CreateTransport(IOChannel ioChannel)
        {
            // Falls back to a newline-delimited ASCII transport when no strategy is mounted or the
            // strategy returns null.
            return Strategy?.CreateDataTransport(ioChannel) ?? new AsciiDataTransport(ioChannel.StreamResource, '\n');
        }

        public override XElement ConfigToXElement(XElement element)
        {
            if (Strategy != null) element.Add(Strategy.ToXElement("GnssStrategy"));
            return element;
        }

        public override void ConfigFromXElement(XElement element)
        {
            var strategyElement = element.Element("GnssStrategy");

            // Assigning the strategy does not rebuild the transport, which is why SwitchTransport
            // follows.
            Strategy = GnssStrategy.Create(this, strategyElement, IoStrategy);

            SwitchTransport();
        }

        internal GnssStrategy Strategy
        {
            get { return strategy; }
            set
            {
                // Reassigning the same instance does nothing, so it is not disposed and its data
                // source is not added twice.
                if (strategy != value)
                {
                    //dismount existing strategy
                    if (strategy != null)
                    {
                        DataSource.RemoveChild(strategy.DataSource);
                        strategy.Dispose();
                        // Stops the old strategy's periodic work; SwitchTransport restarts it only
                        // if the new strategy is periodic.
                        SetPeriodicInterval(Constants.Never);
                    }

                    //set and mount new stategy
                    strategy = value;
                    if (strategy != null)
                    {
                        DataSource.AddChild(strategy.DataSource);
                        IoStrategy.RawFileFormat = strategy.RawFileFormat;
                    }
                }
            }
        }

        public void SwitchTransport()
        {
            IoStrategy.RecreateDataTransport();
            // Reapplies the recording format for the new strategy while keeping the current
            // recording-enabled state.
            IoStrategy.SetRawRecordingStrategy(RawFileFormat, IoStrategy.IsRecordingEnabled, false);
            if (strategy is IPeriodicStrategy periodicStrategy)
            {
                SetPeriodicInterval(periodicStrategy.UpdateInterval);
                periodicStrategy.Init();
            }
        }

        protected override void HandleReceivedDeviceData(RawDataReceivedEventArgs e)
        {
            try
            {
                var transport = e.Sender;
                // Only a true result from Decode counts as a sentence and calls PetTheDog; false
                // or no strategy leaves the counters unchanged.
                if (Strategy != null && Strategy.Decode(e.SysTime, e.Data, e.Offset, e.Count))
                {
                    DecodeStatus.Sentences++;
                    DecodeStatus.PetTheDog();
                }
            }
            catch (Exception exception)
            {
                // Exceptions are swallowed so one bad chunk does not stop reception; the entry is
                // timestamped with the chunk's system time converted to UTC and prefixed with the
                // device name.
                DecodeStatus.UpdateExceptions(messageTime: TimeController.UtcFromSystem(e.SysTime), exceptionMessage: Name + " - " + exception.Message);
            }
        }

        public override ResourceDictionary Resources => null;

        public override DeviceViewModel CreateViewModel()
        {
            return new MainViewModel(this);
        }

        public IList<RealTimeViewModelBase> CreateStatusPageViewModels()
        {
            var statusList = new List<RealTimeViewModelBase>();

            // The stream view model comes first when a strategy exists; the data source view model
            // is added in every case.
            if (Strategy != null) statusList.Add(Strategy.CreateStreamVM(IoStrategy.DataTransport));

            statusList.Add(new DataSourceExViewModel(DataSource));

            return statusList;
        }

        protected override void OnPeriodic()
        {
            base.OnPeriodic();
            // Only strategies implementing IPeriodicStrategy get DoWork, and only after the base
            // periodic handling.
            var periodic = strategy as IPeriodicStrategy;
            periodic?.DoWork();
        }
    }
}
