/*
 * Drives a Symmetricom XLI over a newline-terminated ASCII link: DoWork sends commands on each
 * period, and Decode turns the replies into observations. Lines starting with F50 become position
 * sentences that publish bay, WGS84 position and height. Every other line is treated as a time
 * sentence that publishes time quality and its description. Init only sets a flag, and the next
 * DoWork runs a one-off setup of formats and F8 time mode before its regular request cycle.
 */
using System;
using System.Diagnostics;
using System.Text;
using System.Threading;
using System.Xml.Linq;
using ElleVo.Common.Extensions;
using ElleVo.Common.Interfaces;
using ElleVo.Geodetics;
using ElleVo.IODevice;
using ElleVo.IODevice.IO;
using ElleVo.IODevice.IO.ViewModels;
using ElleVo.NavViewCore.Observations;

namespace ElleVo.IO.Gnss.SymmetricomXli
{
    internal class SymmetricomXliStrategy : GnssStrategy, IPeriodicStrategy
    {
        /// <summary>
        /// Set by Init and cleared by DoWork once the setup sequence has run.
        /// </summary>
        bool requiresF8Time  = false;
        bool inF8TimeMode    = false;
        /// <summary>
        /// Latency from the most recent time sentence. It stays zero until one arrives, so with
        /// UseSentenceTime on, a position reply decoded before any time reply uses zero latency.
        /// </summary>
        TimeSpan lastLatency = TimeSpan.Zero;

        public SymmetricomXliStrategy(IUniqueName               parent,
                                      string                    category,
                                      Type dataSentenceType,
                                      IWritableIo ioStrategy) : base(parent, category, dataSentenceType)
        {
            IoStrategy = ioStrategy;

            BayDataSource = DataSource.AddChild<StringObservation>("BayId", "Bay ID");
            InputGeo2DDataSource = new Geographic2DInputDataSource(DataSource, Geodetics.Geodesy.Instance.WGS84);
            ElevationDataSource = DataSource.AddChild<ElevationObservation>("Height");
            TimeQualityDataSource = DataSource.AddChild<IntegerObservation>("TimeQuality", "Time Quality");
            TimeQualityDescriptionDataSource
                = DataSource.AddChild<StringObservation>("TimeQualityDescription", "Time Quality Description");

            OutputConfig = new SymmetricomXliOutputConfig();
            UpdateConfig(OutputConfig);
        }

        /// <summary>
        /// A missing Config child keeps the current settings; the rest of the element is read by
        /// the base class.
        /// </summary>
        public override void FromXElement(XElement xElement)
        {
            var config = xElement.Element("Config");
            if (config != null)
            {
                OutputConfig.FromXElement(config);
            }

            base.FromXElement(xElement);
            UpdateConfig(OutputConfig);
        }

        public override XElement ToXElement(XName name)
        {
            var xl = base.ToXElement(name);
            // The settings go into a Config child, which FromXElement reads back.
            xl.Add(OutputConfig.ToXElement("Config"));
            return xl;
        }

        public SymmetricomXliOutputConfig OutputConfig { get; set; }
        public DataSource<StringObservation> BayDataSource { get; }
        public Geographic2DInputDataSource InputGeo2DDataSource { get; }
        public DataSource<ElevationObservation> ElevationDataSource { get; }
        public DataSource<StringObservation> TimeQualityDescriptionDataSource { get; }
        public DataSource<IntegerObservation> TimeQualityDataSource { get; }

        public override RawFileFormat RawFileFormat => RawFileFormat.RawAscii;
        public override GnssStrategyType Type => GnssStrategyType.SymmetricomXli;
        public override StreamDataTransport CreateDataTransport(IOChannel ioChannel)
        {
            // Replies are split on '\n', while the commands sent below end with '\r'.
            return new AsciiDataTransport(ioChannel.StreamResource,
                                          '\n');
        }

        public override StreamDataTransportViewModel CreateStreamVM(DataTransport transport)
        {
            return new TwoWayAsciiDataTransportViewModel(transport as AsciiDataTransport)
                {
                    DataEncoding = DataEncoding.Ascii,
                };
        }

        /// <summary>
        /// The outer try covers turning the bytes into text, and the inner one also logs the text
        /// that failed. Any exception in either makes the method return false instead of
        /// propagating.
        /// </summary>
        public override bool Decode(TimeSpan systemTime, byte[] data, int offset, int count)
        {
            try
            {
                var message = Encoding.ASCII.GetString(data, offset, count);

                try
                {
                    if (message.StartsWith("F50"))
                    {
                        var xli = new SymmetricomXliDataSentence(systemTime, message, data)
                            {
                                Latency = Latency,
                            };
                        // With UseSentenceTime, the latency comes from the last time reply rather
                        // than the base Latency. Because DoWork asks for F50 before the time, each
                        // position reply gets the latency measured in the previous cycle.
                        if (UseSentenceTime)
                        {
                            xli.Latency = lastLatency;
                        }
                        PublishObservations(xli);
                        NotifyNewDataSentence(xli);
                    }
                    else
                    {
                        var time = new SymmetricomXliTimeSentence(systemTime, message, data);
                        if (UseSentenceTime)
                        {
                            // Latency is derived from systemTime and the time carried in the
                            // message, then kept in lastLatency for the next position reply.
                            time.Latency = NmeaSentence.LatencyFromMessageTime(systemTime, time.MessageUtc);
                            lastLatency = time.Latency;
                        }
                        this.TimeQualityDataSource.Publish(new IntegerObservation(time.ActualSystemTime, (int) time.TimeQuality));
                        this.TimeQualityDescriptionDataSource.Publish(new StringObservation(time.ActualSystemTime, SymmetricomXliTimeSentence.QualityDescription(time.TimeQuality)));
                        NotifyNewDataSentence(time);
                    }
                    return true;
                }
                catch (Exception ex)
                {
                    Trace.WriteLine("Error parsing symmetricom message: [" + message + "] " + ex.Message);
                    return false;
                }
            }
            catch (Exception ex)
            {
                Trace.WriteLine("Error parsing symmetricom message: " + ex.Message);
                return false;
            }
        }

        IWritableIo IoStrategy { get; }

        /// <summary>
        /// SetTimeFormat1 and SetTimeFormat2 send F11 strings that differ only in the .mmm after
        /// the seconds. Each format command is followed by a one-second pause before anything else
        /// is written.
        /// </summary>
        private void SetTimeFormat1()
        {
            var cmd = Encoding.ASCII.GetBytes($"F11 DDD:HH:MM:SSQ\r");
            IoStrategy.WriteData(cmd, 0, cmd.Length);
            Thread.Sleep(1000);
        }

        private void SetPositionFormat()
        {
            var cmd = Encoding.ASCII.GetBytes($"F2 D24 I24\r");
            IoStrategy.WriteData(cmd, 0, cmd.Length);
            Thread.Sleep(1000);
        }


        private void SetTimeFormat2()
        {
            var cmd = Encoding.ASCII.GetBytes($"F11 DDD:HH:MM:SS.mmmQ\r");
            IoStrategy.WriteData(cmd, 0, cmd.Length);
            Thread.Sleep(1000);
        }

        private void RequestF50()
        {
            // With the default config this sends F50 B1 LLA followed by a carriage return, and the
            // reply is decoded as a SymmetricomXliDataSentence.
            var cmd = Encoding.ASCII.GetBytes($"F50 {OutputConfig.BayId} LLA\r");
            IoStrategy.WriteData(cmd, 0, cmd.Length);
        }

        private void EndTimeMode()
        {
            byte[] cmd = new byte[] {0x03};
            IoStrategy.WriteData(cmd, 0, cmd.Length);
        }

        private void EnterF8TimeMode()
        {
            var cmd = Encoding.ASCII.GetBytes("F8\r");
            IoStrategy.WriteData(cmd, 0, cmd.Length);
        }

        private void EnterF9TimeMode()
        {
            var cmd = Encoding.ASCII.GetBytes("F9\r");
            IoStrategy.WriteData(cmd, 0, cmd.Length);
        }

        private void RequestTime()
        {
            byte[] cmd = new byte[] {0x54};
            IoStrategy.WriteData(cmd, 0, cmd.Length);
        }

        void PublishObservations(SymmetricomXliDataSentence xli)
        {
            if (xli != null)
            {
                this.BayDataSource.Publish(xli.CreateBayObs());
                this.InputGeo2DDataSource.Publish(xli.ActualSystemTime, xli.Geo2DWgs84);
                this.ElevationDataSource.Publish(xli.CreateEllipsoidalHeightObs());
            }
        }

        /// <summary>
        /// Copies values into the existing OutputConfig instance instead of replacing it, so
        /// anything holding that reference sees the change.
        /// </summary>
        internal void UpdateConfig(SymmetricomXliOutputConfig localConfig)
        {
            OutputConfig.UpdateFrom(localConfig);
        }

        #region IPeriodicStrategy Members

        /// <summary>
        /// The setup branch blocks for about 16 seconds: 1 s each for the first time format and
        /// position format, 12 s in F8 mode, then 1 s each for the second time format and position
        /// format. Both flags are cleared before the check below, so the same call goes straight
        /// into the regular cycle. That cycle requests F50, waits 1 s, enters F9 mode, requests the
        /// time, waits 100 ms and ends time mode, about 1.1 s per call.
        /// </summary>
        public void DoWork()
        {
            if (requiresF8Time)
            {
                inF8TimeMode = true;
                SetTimeFormat1();
                SetPositionFormat();
                EnterF8TimeMode();
                Thread.Sleep(12000);
                EndTimeMode();
                SetTimeFormat2();
                SetPositionFormat();

                requiresF8Time = false;
                inF8TimeMode = false;
            }
            if (!inF8TimeMode)
            {
                RequestF50();
                Thread.Sleep(1000);
                EnterF9TimeMode();
                RequestTime();
                Thread.Sleep(100);
                EndTimeMode();
            }
        }

        /// <summary>
        /// Reads through to OutputConfig, so a config update changes the reported interval.
        /// </summary>
        public TimeSpan UpdateInterval => OutputConfig.UpdateInterval;

        #endregion

        /// <summary>
        /// Does not talk to the device itself; it only marks that the next DoWork must run the
        /// setup sequence first.
        /// </summary>
        public void Init()
        {
            requiresF8Time = true;
        }
    }
}
