/*
 * Collects the raw traffic of a stream data transport for display and measures its throughput.
 * Transport events only add a Datagram to a thread-safe cache. The periodic Update drains that
 * cache into a display queue holding the newest 32 datagrams. It then compares the transport's
 * counters with the values kept from the previous Update to get receive and transmit rates.
 * Closing the screen detaches it from the transport's events.
 */
using System;
using System.Collections.Concurrent;
using System.Windows;
using System.Windows.Threading;
using Caliburn.Micro;
using ElleVo.Framework;
using ElleVo.Common.Collections;
using ElleVo.Common.Helpers;
using ElleVo.Common.Time;
using ElleVo.IODevice.IO;

namespace ElleVo.IO.ConfigurableInput.ViewModels
{
    public class StreamDataTransportViewModel : DispatcherPeriodicScreen
    {
        /// <summary>
        /// Cap on the displayed queue. Once the queue is full, each new datagram pushes out the
        /// oldest.
        /// </summary>
        private const int MaxDatagramCount = 32;

        protected Dispatcher currentDispatcher;
        protected DataToStringConverterStrategy dataToStringConverterStrategy;
        private StreamDataTransport streamDataTransport;
        private object padlock;
        /// <summary>
        /// Hand-off between the event handlers, which only enqueue, and Update, which only
        /// dequeues.
        /// </summary>
        private ConcurrentQueue<Datagram> cacheBuffer;
        private ObservableQueue<Datagram> currentDatagrams1;
        
        /// <summary>
        /// Time of the previous Update. It is null until the first Update, which therefore only
        /// records a baseline.
        /// </summary>
        private TimeSpan? lastUpdateTime;
        /// <summary>
        /// Counter values seen at the previous Update, used to form the differences for the rates.
        /// </summary>
        private long prevRxPacketCount;
        private long prevRxByteCount;
        private long prevTxPacketCount;
        private long prevTxByteCount;
        private long rxOverflowCount;
        private double rxDatagramRate;
        private int rxBitsPerSecond;
        private double txDatagramRate;
        private int txBitsPerSecond;

        public StreamDataTransportViewModel(StreamDataTransport streamDataTransport, DataToStringConverterStrategy dataToStringConverterStrategy)
        {
            if (Application.Current != null && Application.Current.Dispatcher != null)
            {
                this.currentDispatcher = Application.Current.Dispatcher;
            }

            this.dataToStringConverterStrategy = dataToStringConverterStrategy;

            padlock = new object();

            currentDatagrams1 = new ObservableQueue<Datagram>(MaxDatagramCount);
            cacheBuffer = new ConcurrentQueue<Datagram>();
            StreamDataTransport = streamDataTransport;
        }

        private StreamDataTransport StreamDataTransport 
        {
            get { return this.streamDataTransport; }

            // Moves both event subscriptions from the old transport to the new one. Setting null
            // only detaches.
            set 
            {
                if(streamDataTransport != null)
                {
                    streamDataTransport.DataReceived -= OnDataReceived;
                    streamDataTransport.DataTransmitted -= OnDataTransmitted;
                }

                streamDataTransport = value;

                if(streamDataTransport != null)
                {
                    streamDataTransport.DataReceived += OnDataReceived;
                    streamDataTransport.DataTransmitted += OnDataTransmitted;
                }
            }
        }
        
        private void OnDataReceived(object sender, RawDataReceivedEventArgs e)
        {
            // An exception while building the datagram is swallowed, so that datagram is dropped
            // and nothing reaches the code raising the event.
            try
            {
                cacheBuffer.Enqueue(new Datagram(DataDirection.Receive, TimeController.UtcFromSystem(e.SysTime), e.Data, this.dataToStringConverterStrategy));
            }
            catch
            {
                
            }
        }

        private void OnDataTransmitted(object sender, RawDataTransmittedEventArgs e)
        {
            try
            {
                cacheBuffer.Enqueue(new Datagram(DataDirection.Transmit, TimeController.UtcFromSystem(e.SysTime), e.Buffer, this.dataToStringConverterStrategy));
            }
            catch
            {
                
            }
        }

        public ObservableQueue<Datagram> Datagrams { get { return currentDatagrams1; } }

          public long RxOverflowCount
        {
            get { return rxOverflowCount; }
            set
            {
                // Each of these properties raises a change notification only when its value
                // actually changes.
                if (value != this.rxOverflowCount)
                {
                    this.rxOverflowCount = value;
                    NotifyOfPropertyChange(() => this.RxOverflowCount);
                }
            }
        }

        public double RxDatagramRate
        {
            get { return rxDatagramRate; }
            set
            {
                if (value != this.rxDatagramRate)
                {
                    this.rxDatagramRate = value;
                    NotifyOfPropertyChange(() => this.RxDatagramRate);
                }
            }
        }

        public int RxBitsPerSecond
        {
            get { return rxBitsPerSecond; }
            set
            {
                if (value != this.rxBitsPerSecond)
                {
                    this.rxBitsPerSecond = value;
                    NotifyOfPropertyChange(() => this.RxBitsPerSecond);
                }
            }
        }

        public double TxDatagramRate
        {
            get { return txDatagramRate; }
            set
            {
                if (value != this.txDatagramRate)
                {
                    this.txDatagramRate = value;
                    NotifyOfPropertyChange(() => this.TxDatagramRate);
                }
            }
        }

        public int TxBitsPerSecond
        {
            get { return txBitsPerSecond; }
            set
            {
                if (value != this.txBitsPerSecond)
                {
                    this.txBitsPerSecond = value;
                    NotifyOfPropertyChange(() => this.TxBitsPerSecond);
                }
            }
        }

        public override void Update()
        {
            Datagram datagram;
            while(this.cacheBuffer.TryDequeue(out datagram))
            {
                // With 32 datagrams shown, the oldest is removed before the new one is added,
                // which keeps the count at 32.
                if(this.currentDatagrams1.Count >= MaxDatagramCount)
                {
                    this.currentDatagrams1.Dequeue();
                }

                this.currentDatagrams1.Enqueue(datagram);
            }

            // update IO stats            
            var now = TimeController.SystemNow;
            // Update reads the transport's counters directly, so it needs a transport assigned.
            var rxMessageCount = this.streamDataTransport.RxMessageCount;
            var rxByteCount = streamDataTransport.RxByteCount;
            var txMessageCount = this.streamDataTransport.TxMessageCount;
            var txByteCount = streamDataTransport.TxByteCount;

            if (this.lastUpdateTime != null)
            {
                // Elapsed time in seconds since the previous Update. A zero or negative value
                // skips the rates, which avoids dividing by zero.
                var msec = (now - this.lastUpdateTime.Value).TotalSeconds;
                if (msec > 0)
                {
                    RxDatagramRate = (rxMessageCount - this.prevRxPacketCount) / msec;
                    // Bytes per second are truncated to an integer before the multiplication by 8.
                    // Example: 1001 new bytes over 2 s gives 500.5, truncated to 500, so 4000 bits
                    // per second. Likewise, 10 new messages over 2 s gives a rate of 5.0.
                    RxBitsPerSecond = (int)((rxByteCount - this.prevRxByteCount) / msec) * 8;
                    TxDatagramRate = (txMessageCount - this.prevTxPacketCount) / msec;
                    TxBitsPerSecond = (int)((txByteCount - this.prevTxByteCount) / msec) * 8;
                }
            }

            // The baseline is updated on every call, including the first call and calls skipped
            // for zero elapsed time.
            this.lastUpdateTime = now;
            this.prevRxPacketCount = rxMessageCount;
            this.prevRxByteCount = rxByteCount;
            this.prevTxPacketCount = txMessageCount;
            this.prevTxByteCount = txByteCount;

            // The overflow count is copied as a running total and is not turned into a rate.
            this.RxOverflowCount = this.streamDataTransport.RxOverflowCount;
        }

        protected override void OnDeactivate(bool close)
        {
            if (close)
            {
                // Detaching on close stops the transport's events from adding datagrams to this
                // screen.
                this.StreamDataTransport = null;
            }

            base.OnDeactivate(close);
        }
    }
}
