/*
 * Pairs a timing pulse seen on a serial pin with the UTC time of the next message from a chosen
 * ZDA, RMC, GGA or GLL strategy to form 1 PPS sentences. Pin-change events store the pulse's
 * system time and reset the stale monitor. Choosing a message source subscribes to that strategy's
 * data source for message times. Each arriving message takes and clears the stored pulse
 * atomically, and it is paired only if it follows the pulse by less than 900 ms.
 */
using System;
using System.IO.Ports;
using System.Linq;
using System.Threading;
using System.Xml.Linq;
using ElleVo.Common.Extensions;
using ElleVo.IODevice.IO;
using ElleVo.NavViewCore.Observations;
using ElleVo.NavViewCore.Observations.DataSentences;

namespace ElleVo.IO.NmeaInput.Models
{
    public class NmeaOnePpsStrategy : NmeaStrategy
    {
        private NmeaInput nmeaInput;
        private SerialPortAdapter serialPortAdapter;
        private OnePpsMessageSource messageSource;
        private IAsciiSplitDecodeDataSentence sentenceSource;
        private DataSentenceObserver<IMessageUtc> messageTimeObserver;
        /// <summary>
        /// Bound on how late a message may follow its pulse: 400 ms after the pulse pairs, 950 ms
        /// does not.
        /// </summary>
        private static TimeSpan MaxPulseToMessageDelay = TimeSpan.FromMilliseconds(900);
        /// <summary>
        /// Pulse time in ticks, held as a long so Interlocked can pass it between the pin-change
        /// handler and the message observer; zero means no unread pulse.
        /// </summary>
        private long onePpsSysTicks = 0;

        public NmeaOnePpsStrategy(NmeaInput nmeaInput) : base(nmeaInput, "1 PPS", typeof(OnePps))
        {
            this.nmeaInput = nmeaInput;
            LineEdge = LineEdge.Falling;
            SerialPinChange = SerialPinChange.CtsChanged;
            MessageSource = OnePpsMessageSource.None;
            ExpectedUpdateFrequency = 1;
            // The base constructor already set a frequency of 1, so the assignment above changes
            // nothing and the timer is started explicitly here.
            StaleDataMonitor.StartTimer(ExpectedUpdateFrequency);
        }

        public override XElement ToXElement(XName name)
        {
            var element = new XElement(name, new XAttribute("Version", "1.0"));
            element.Add(new XElement("SerialPinChange", SerialPinChange));
            element.Add(new XElement("LineEdge", LineEdge));
            element.Add(new XElement("Latency", Latency));
            element.Add(new XElement("MessageSource", MessageSource));
            return element;
        }

        public override void FromXElement(XElement xElement)
        {
            SerialPinChange = xElement.GetElementValue("SerialPinChange", SerialPinChange);
            LineEdge = xElement.GetElementValue("LineEdge", LineEdge);
            Latency = (TimeSpan?)xElement.Element("Latency") ?? Latency;
            MessageSource = xElement.GetElementValue("MessageSource", MessageSource);
            StaleDataMonitor.StartTimer(ExpectedUpdateFrequency);
        }

        public SerialPortAdapter SerialPortAdapter
        {
            get => serialPortAdapter;

            set 
            { 
                // Reassigning the same adapter does nothing, so the handler is never attached
                // twice. The old adapter is unhooked before the new one is hooked.
                if (serialPortAdapter != value)
                {
                    if (serialPortAdapter != null)
                        serialPortAdapter.PinChanged -= OnSerialInputPortPinChanged;

                    serialPortAdapter = value;

                    if (serialPortAdapter != null)
                        serialPortAdapter.PinChanged += OnSerialInputPortPinChanged;
                }
            }
        }

        public LineEdge LineEdge { get; set; }
        public SerialPinChange SerialPinChange { get; set; }

        public OnePpsMessageSource MessageSource
        {
            get => messageSource;
            set
            {
                if (messageSource != value)
                {
                    messageSource = value;

                    EnsureValid();
                }
            }
        }

        /// <summary>
        /// Takes the first registered strategy of the matching type. With None, or when no such
        /// strategy exists, the source becomes null and no pairing happens.
        /// </summary>
        public void EnsureValid()
        {
            IAsciiSplitDecodeDataSentence source = null;
            switch (messageSource)
            {
                case OnePpsMessageSource.ZDA:
                    source = nmeaInput.DecodeStrategies
                        .FirstOrDefault(i => i is NmeaZdaStrategy);
                    break;
                case OnePpsMessageSource.RMC:
                    source = nmeaInput.DecodeStrategies
                        .FirstOrDefault(i => i is NmeaRmcStrategy);
                    break;
                case OnePpsMessageSource.GGA:
                    source = nmeaInput.DecodeStrategies
                        .FirstOrDefault(i => i is NmeaGgaStrategy);
                    break;
                case OnePpsMessageSource.GLL:
                    source = nmeaInput.DecodeStrategies
                        .FirstOrDefault(i => i is NmeaGllStrategy);
                    break;
            }

            SentenceSource = source;
        }

        public IAsciiSplitDecodeDataSentence SentenceSource
        {
            get => sentenceSource;
            set
            {
                if (sentenceSource != value)
                {
                    // The old subscription is disposed before switching, so messages from the
                    // previous source stop reaching the pairing handler.
                    if (messageTimeObserver != null)
                        messageTimeObserver.Dispose();

                    sentenceSource = value;

                    if (sentenceSource != null)
                    {
                        if (sentenceSource is NmeaStrategy source)
                            messageTimeObserver = new DataSentenceObserver<IMessageUtc>(source.DataSource, OnNewMessageUtcTime);
                        else if (sentenceSource is NmeaPositionStrategy positionStrategy)
                            messageTimeObserver = new DataSentenceObserver<IMessageUtc>(positionStrategy.DataSource, OnNewMessageUtcTime);
                    }
                }
            }
        }

        void OnNewMessageUtcTime(object sender, IMessageUtc messageUtc)
        {
            if (messageUtc == null)
                return;

            // Reading the pulse clears it, so each pulse pairs with at most one message.
            TimeSpan pulseTime = OnePpsSystemTime;
            // Zero means no pulse has been seen since the last read. A message earlier than the
            // pulse gives a negative delay and is not paired; the pulse is put back, unless a newer
            // one has arrived, for the message that follows it.
            TimeSpan delay = messageUtc.SystemTime - pulseTime;
            if ((pulseTime != TimeSpan.Zero) && (delay < TimeSpan.Zero))
                Interlocked.CompareExchange(ref onePpsSysTicks, pulseTime.Ticks, 0L);
            else if ((pulseTime != TimeSpan.Zero) && (delay < MaxPulseToMessageDelay))
            {
                var sentence = new OnePps(pulseTime, messageUtc, messageUtc.Data);
                NotifyNewDataSentence(sentence);
            }
        }
        TimeSpan OnePpsSystemTime
        {
            get => new TimeSpan(Interlocked.Exchange(ref onePpsSysTicks, 0L));
            set => Interlocked.Exchange(ref onePpsSysTicks, value.Ticks);
        }

        void OnSerialInputPortPinChanged(object sender, SerialInputPinChangedEventArgs e)
        {
            // Only the configured pin and edge count as a pulse, by default a falling CTS edge. A
            // later pulse overwrites one not yet paired.
            if (e.LineEdge == LineEdge && e.SerialPinChange == SerialPinChange)
            {
                OnePpsSystemTime = e.SystemTime;

                // Pet the dog, as were getting signal.
                if (StaleDataMonitor != null)
                    StaleDataMonitor.PetTheDog();
            }
        }

        public override bool IsMatch(string[] fields)
        {
            // Always false: this strategy makes sentences only by pairing pulses with messages,
            // never from sentence text.
            return false;
        }

        public override bool Decode(TimeSpan systemTime, string[] split, byte[] data)
        {
            throw new NotSupportedException();
        }

        public override void Dispose()
        {
            // Unhooking the pin handler first stops new pulses before the base disposes the stale
            // monitor. Clearing the sentence source then disposes any message observer.
            SerialPortAdapter = null;
            base.Dispose();
            SentenceSource = null;
        }
    }
}
