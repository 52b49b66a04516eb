/*
 * Drives a SICK laser device. It opens a TCP channel to the loopback address on port 2112, leaves
 * framing to the transport supplied by the specialization, and decodes each received frame through
 * that same specialization. Requests are queued as cold tasks and run one at a time by a
 * background consumer. Each request writes its message, then blocks on an AutoResetEvent until the
 * receive handler signals a reply or the timeout expires. currentRequest, expectedResponseSequence
 * and currentResponse are the state shared between the sending task and the receive handler.
 * OnLoaded must run before SendMessageAndGetReplyAsync, because OnLoaded creates the queue and
 * starts its consumer.
 */
using System;
using System.Collections.Concurrent;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Xml.Linq;
using ElleVo.Common.Helpers;
using ElleVo.IO.Sick.Events;
using ElleVo.IODevice;
using ElleVo.IODevice.IO;
using ElleVo.IODevice.ViewModels;
using System.Net;

namespace ElleVo.IO.Sick.Core
{
    class SickLaser : Device
    {
        private ISickLaserSpecialization sickMessageSpecialization;
        /// <summary>
        /// Created in OnLoaded; the consumer loop ends once OnUnloaded calls CompleteAdding and the
        /// queued tasks have run.
        /// </summary>
        private BlockingCollection<Task> taskQueue;
        /// <summary>
        /// Signalled by HandleReceivedDeviceData when a reply or a claimed unsolicited message
        /// arrives; SendMessageAndGetReply waits on it.
        /// </summary>
        private AutoResetEvent waitHandle;

        // Current outstanding request if there is one.
        private SickMessage currentRequest;
        /// <summary>
        /// Bytes that a received payload must start with for that message to count as the reply to
        /// currentRequest.
        /// </summary>
        private byte[] expectedResponseSequence;

        /// <summary>
        /// Written by the receive handler before it signals, read by the waiting sender, and
        /// cleared in the sender's finally block.
        /// </summary>
        private SickMessage currentResponse;

        public SickLaser(Guid id) : base(id)
        {
            Name = "Sick Laser";

            // Every decoded message calls PetTheDog; five seconds is the expected gap between such
            // updates.
            DecodeStatus.ExpectedUpdateInterval = TimeSpan.FromSeconds(5);

            waitHandle = new AutoResetEvent(false);

            // The transport factory is CreateTransport, so the framing choice is deferred to the
            // specialization when the channel is created.
            IoStrategy = new IoStrategy(ElleVo.Common.Helpers.GuidUtility.Create(id, "IO"),
                () => Name,
                // LMS1xx listens on port 2112 on default configuration.
                () => new TcpClientIOChannel(new IPEndPoint(IPAddress.Loopback, 2112)),
                CreateTransport,
                Common.Interfaces.RawFileFormat.Binary);

            // Created after IoStrategy; this is safe because CreateTransport is only invoked
            // later, through the strategy's callback.
            sickMessageSpecialization = new LMS1xx.SickLMS1xx(this);
            DataSource.AddChild(sickMessageSpecialization.DataSource);
        }

        public override XElement ConfigToXElement(XElement element)
        {
            // Only a version attribute is written, and ConfigFromXElement reads nothing back, so
            // no settings persist through this path.
            element.Add(new XAttribute("Version", "1.0"));

            return element;
        }

        public override void ConfigFromXElement(XElement element)
        {
        }

        private StreamDataTransport CreateTransport(IOChannel ioChannel)
        {
            return sickMessageSpecialization.CreateTransport(ioChannel.StreamResource);
        }


        public override ResourceDictionary Resources { get { return null; } }

        public override DeviceViewModel CreateViewModel()
        {
            return new ViewModels.MainViewModel(this);
        }

        /// <summary>
        /// Access to Sick Laser specialisation.
        /// </summary>
        /// <remarks>This is a temporary implementation</remarks>
        public ISickLaserSpecialization SickLaserSpecialization
        {
            get { return sickMessageSpecialization; }
        }

        /// <summary>
        /// Task to dequeue and run requests one at a time.
        /// </summary>
        private void ProcessTaskQueue()
        {
            // GetConsumingEnumerable blocks while the queue is empty and ends once adding is
            // complete and the queue has drained; RunSynchronously executes each task on this
            // thread, so requests never overlap.
            foreach (var task in taskQueue.GetConsumingEnumerable())
            {
                task.RunSynchronously();
            }
        }

        /// <summary>
        /// Add a send/receive request to the task queue.
        /// </summary>
        /// <param name="message"></param>
        /// <param name="responseSequence"></param>
        /// <param name="timeout"></param>
        /// <returns></returns>
        public Task<SickMessage> SendMessageAndGetReplyAsync(SickMessage message, byte[] responseSequence, TimeSpan timeout)
        {
            // The task is created but not started; it runs only when the queue consumer reaches
            // it, and its result or exception then flows to whoever awaits it.
            var task = new Task<SickMessage>(() => { return SendMessageAndGetReply(message, responseSequence, timeout); });
            taskQueue.Add(task);
            return task;
        }

        /// <summary>
        /// Send an outbound message and wait for a response before returning.
        /// </summary>
        /// <param name="message">Message to send.</param>
        /// <param name="responseSequence">Byte sequence to wait for.</param>
        /// <param name="timeout">Duration to wait.</param>
        /// <returns></returns>
        private SickMessage SendMessageAndGetReply(SickMessage message, byte[] responseSequence, TimeSpan timeout)
        {
            if (IoStrategy.DataTransport == null)
            {
                throw new SickIOException("No data transport");
            }

            // Guards against a second concurrent request; single-threaded execution through the
            // queue normally keeps this from being hit.
            if (currentRequest != null)
            {
                throw new SickErrorException("Existing Sick Command in progress");
            }

            try
            {
                // Reset discards a signal left by an earlier unsolicited message, so the wait
                // below ends only on a new arrival.
                waitHandle.Reset();
                // Request state is set before the write, so a reply that arrives immediately
                // already finds something to match.
                currentRequest = message;
                expectedResponseSequence = responseSequence;

                IoStrategy.WriteData(message.MessageBuffer, 0, (int)message.MessageLength, false);
                NotifyMessageTransmitted(message);

                // When the device is not running, the wait is skipped and currentResponse is
                // returned as it stands, which may be null.
                if (IsRunning && !waitHandle.WaitOne(timeout))
                {
                    DecodeStatus.ValidityStatus = ValidityStatus.Error;
                    throw new SickTimeoutException();
                }

                DecodeStatus.ValidityStatus = ValidityStatus.Ok;

                return currentResponse;
            }
            finally
            {
                // Clearing in finally lets the next request start after a timeout or a failed
                // write; a reply that arrives late then matches nothing.
                currentRequest = null;
                currentResponse = null;
            }
        }

        protected override void HandleReceivedDeviceData(RawDataReceivedEventArgs e)
        {
            try
            {
                var message = sickMessageSpecialization.ParseMessage(e.Data);
                message.SystemTime = e.SysTime;

                DecodeStatus.Sentences++;
                DecodeStatus.LastDecodeSysTime = e.SysTime;
                DecodeStatus.PetTheDog();

                // The expected sequence must sit at payload offset 0. Otherwise the specialization
                // may claim the message as unsolicited, which also wakes any waiting sender with
                // that message.
                if (currentRequest != null && message.MatchPayloadSubregion(0, expectedResponseSequence))
                {
                    currentResponse = message;

                    waitHandle.Set();
                }
                else if (sickMessageSpecialization.HandleUnsolicitedMessage(message))
                {
                    currentResponse = message;

                    waitHandle.Set();
                }

                // Every decoded message is published, whether or not it satisfied a request; parse
                // or handler exceptions skip this and only increment the exception count.
                NotifyMessageReceived(message);
            }
            catch (Exception)
            {
                // Not all command responses are specifcally handled, ignore for now and continue until overriden correctly.
                DecodeStatus.Exceptions++;
            }
        }

        public override void Load()
        {
            // Subscribed before base.Load, so configuration changes raised during loading are
            // forwarded.
            sickMessageSpecialization.ConfigurationChanged += (o, e) => { NotifyConfigurationChanged(); };
            base.Load();
        }

        public override void OnLoaded()
        {
            base.OnLoaded();

            // The queue exists before the consumer loop and the specialization's initialization
            // are started on the thread pool.
            taskQueue = new BlockingCollection<Task>();
            Task.Run(() => ProcessTaskQueue());
            Task.Run(() => sickMessageSpecialization.InitializeAsync());

            IoStrategy.IOConnectedStateChanged += OnIOConnectedStateChanged;
        }

        public override void OnUnloaded()
        {
            // After CompleteAdding, BlockingCollection.Add throws, so SendMessageAndGetReplyAsync
            // cannot queue further requests once unloaded.
            taskQueue.CompleteAdding();
            IoStrategy.IOConnectedStateChanged -= OnIOConnectedStateChanged;

            sickMessageSpecialization.Cleanup();

            base.OnUnloaded();
        }

        private void OnIOConnectedStateChanged(object sender, EventArgs e)
        {
            var sick = sickMessageSpecialization;
            // Initialization is rerun on each state change that leaves the channel open, for
            // example after a reconnect.
            if (sick != null && IoStrategy.IOChannel.IsOpen)
            {
                Task.Run(() => sick.InitializeAsync());
            }
        }

        /// <summary>
        /// Event published when a message has been Received.
        /// </summary>
        /// <remarks>To be used by the IDevice UX layer</remarks>
        public event EventHandler<SickMessageEventArgs> MessageReceived;
        private void NotifyMessageReceived(SickMessage item)
        {
            if (MessageReceived != null)
            {
                MessageReceived(this, item);
            }
        }

        /// <summary>
        /// Event published when a message has been transmitted.
        /// </summary>
        /// <remarks>To be used by the IDevice UX layer</remarks>
        public event EventHandler<SickMessageEventArgs> MessageTransmitted;
        private void NotifyMessageTransmitted(SickMessage item)
        {
            if (MessageTransmitted != null)
            {
                MessageTransmitted(this, item);
            }
        }

        public override string ToString()
        {
            return Name;
        }
    }
}
