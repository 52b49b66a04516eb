/*
 * Simulates the device side of a Lodestar link on TCP port 4000, answering commands and sending
 * back observation status messages. Received raw data goes into a bounded input queue, which a
 * long-running consumer task drains, validating and decoding each frame. Replies are wrapped in
 * the multiplex format and queued as unstarted tasks, which a second long-running task runs one at
 * a time, so writes go out in queue order. A one-second loop started by Initialize sends time
 * system data, including the count of ZDA messages seen. Cleanup stops the loop and the IO and
 * completes both queues so the worker loops end.
 */
using System;
using System.Collections.Concurrent;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using ElleVo.Common;
using ElleVo.Common.Helpers;
using ElleVo.Common.Interfaces;
using ElleVo.Common.Time;
using ElleVo.Common.Units;
using ElleVo.IO.Lodestar.Config;
using ElleVo.IODevice.IO;
using ElleVo.NavViewCore.Observations.DataSentences;
using IoStrategy = ElleVo.IODevice.IoStrategy;

namespace ElleVo.IO.Lodestar.Models
{
    internal class LodestarSimulator
    {
        /// <summary>
        /// Sent with no line ending when the PORT command arrives, followed by OkResponse.
        /// </summary>
        private const string PortResponse = "NET TCPIP Port 4000";
        private const string OkResponse = "ok\r\n";
        private const string NotOkResponse = "not ok\r\n";

        // Comms
        private readonly IoStrategy ioStrategy;
        // Input/Output Buffers
        private readonly BlockingCollection<EventArgs> inputQuery;
        /// <summary>
        /// Holds unstarted write tasks, so only the producer thread performs IO writes, in the
        /// order the replies were queued.
        /// </summary>
        private readonly BlockingCollection<Task> outputQueue;
        // Lifetime
        private readonly AsyncProcessingLoop periodicAsync;
        /// <summary>
        /// Its token is passed to both consuming loops. A cancellation surfaces there as
        /// OperationCanceledException, which the loops absorb.
        /// </summary>
        private readonly CancellationTokenSource cancelationTokenSource;

        /// <summary>
        /// Counts received ZDA messages. As a byte it wraps from 255 back to 0, and each periodic
        /// time message reports its current value.
        /// </summary>
        private byte zdaCount;

        public LodestarSimulator()
        {
            ioStrategy = new IoStrategy(
                GuidUtility.Create(Guid.NewGuid(), "IO"),
                () => "Lodestar Simulator",
                // Configure the port we listen on
                () => new TcpServerIOChannel(4000),
                io => new MultiplexDataTransport(io.StreamResource));

            // Created before the worker tasks start, because both loops read its token as soon as
            // they run.
            cancelationTokenSource = new CancellationTokenSource();

            // Start some tasks to process the input and output queues
            inputQuery = new BlockingCollection<EventArgs>(new ConcurrentQueue<EventArgs>(), 100);
            // The input queue is bounded to 100 events. The consumer starts here, so it is already
            // waiting when Initialize subscribes to incoming data.
            Task.Factory.StartNew(RunConsumer, TaskCreationOptions.LongRunning);

            outputQueue = new BlockingCollection<Task>();
            // Unbounded, so the Add in SendMessage never blocks on capacity.
            Task.Factory.StartNew(RunProducer, TaskCreationOptions.LongRunning);

            periodicAsync = new AsyncProcessingLoop();
        }

        public void Initialize()
        {
            ioStrategy.Start();
            ioStrategy.RawDataReceived += OnDataReceived;

            periodicAsync.Interval = TimeSpan.FromSeconds(1);
            // Runs DoPeriodic about once a second until Cleanup stops it.
            periodicAsync.Start(DoPeriodic, CancellationToken.None);
        }

        public void Cleanup()
        {
            periodicAsync.Stop();
            ioStrategy.Stop();
            ioStrategy.RawDataReceived -= OnDataReceived;
            // Completing adding lets each consuming enumerable finish once its queued items are
            // drained, which ends both worker loops. Any later Add throws, and SendMessage absorbs
            // that.
            inputQuery.CompleteAdding();
            outputQueue.CompleteAdding();
        }

        private void RunConsumer()
        {
            try
            {
                foreach (var input in inputQuery.GetConsumingEnumerable(cancelationTokenSource.Token))
                    ProcessInputData(input);
            }
            catch (OperationCanceledException)
            {
                // Absorb
            }
        }

        private void RunProducer()
        {
            try
            {
                // RunSynchronously executes each write on this thread, so writes never overlap and
                // leave in the order they were added.
                foreach (var output in outputQueue.GetConsumingEnumerable(cancelationTokenSource.Token))
                    output.RunSynchronously();
            }
            catch (OperationCanceledException)
            {
                // Absorb
            }
        }

        /// <summary>
        /// Called when data is available from the device
        /// </summary>
        private void OnDataReceived(object sender, RawDataReceivedEventArgs e)
        {
            // TryAdd with no timeout returns false at once when 100 events are waiting, so the IO
            // event thread never blocks and the extra data is dropped.
            inputQuery.TryAdd(e);
        }

        private void ProcessInputData(EventArgs args)
        {
            // Only raw data events are handled. Exceptions from a bad frame are swallowed so that
            // one message cannot stop the consumer loop.
            if (args is RawDataReceivedEventArgs dataEventArgs)
                try
                {
                    HandleReceivedDeviceData(dataEventArgs);
                }
                catch (Exception)
                {
                }
        }

        private void SendMessage(byte[] buffer, int offset, int count)
        {
            try
            {
                // The lambda captures the buffer reference, so the buffer contents are read only
                // when the producer runs the task.
                var task = new Task(() => ioStrategy.WriteData(buffer, offset, count));
                outputQueue.Add(task);
            }
            catch
            {
            }
        }


        private void SendCommandResponse(string response)
        {
            var b = Encoding.ASCII.GetBytes(response);
            // Wraps the ASCII text in a multiplex frame marked as a command or response.
            var encodedData = MultiplexDataTransport.ToMultiplexFormat(0, (byte)LodestarProtocol.CommandOrResponses.CommandsAndResponses, b, 0, b.Length);
            SendMessage(encodedData, 0, encodedData.Length);
        }


        #region "Private Members -- Message Processing"

        private void HandleReceivedDeviceData(RawDataReceivedEventArgs e)
        {
            try
            {
                // Example: a 20-byte frame at offset 0 is checksum-checked over bytes 2 to 17 (16
                // bytes). If it passes, it is decoded from byte 2 with 15 bytes; frames that fail
                // are dropped silently.
                if (MultiplexDataTransport.ValidateCheckSum(e.Data, e.Offset + 2, e.Count - 4)) Decode(e.SysTime, e.Data, e.Offset + 2, e.Count - 5);
            }
            catch (Exception)
            {
                // Something wrong with the received message, but not much we can do with it
            }
        }

        private void Decode(TimeSpan sysTime, byte[] messageBuffer, int offset, int count)
        {
            var payloadOffset = offset;
            var payloadCount = count;

            var type = messageBuffer[offset];
            var app = messageBuffer[offset];
            // The message number takes 10 bits: the low two bits of the first header byte sit
            // above the second byte. For example, header 0x81 0x05 gives (1 << 8) | 5 = 261.
            var message = (ushort)((messageBuffer[offset] & 0x3) << 8 | messageBuffer[payloadOffset + 1]);
            // The top bit of the first byte flags a timestamp; for example, 0x81 >> 7 is 1, so
            // tsPresent is true.
            var tsPresent = messageBuffer[payloadOffset] >> 7 == 1;

            // Skips the two header bytes, and six more when a timestamp is present, leaving the
            // payload. For example, a count of 15 with a timestamp leaves 7 payload bytes.
            payloadOffset += 2;
            payloadCount -= 2;

            if (tsPresent)
            {
                payloadOffset += 6;
                payloadCount -= 6;
            }

            switch (message)
            {
                // The case labels are byte values, so message numbers above 255 always fall
                // through to the default echo.
                case (byte)LodestarProtocol.Commands.Port:
                    var str = Encoding.UTF8.GetString(messageBuffer, payloadOffset, payloadCount);
                    // Trailing whitespace is trimmed, so a command such as PORT followed by CR LF
                    // still matches.
                    switch (str.TrimEnd())
                    {
                        case "PORT":
                            SendCommandResponse(PortResponse);
                            SendCommandResponse(OkResponse);
                            break;
                        case "SYS LIST":
                            var sb = new StringBuilder();
                            // Once the text passes 1800 characters it is sent as one response and
                            // cleared, so a chunk can exceed 1800 by up to one line. If the last
                            // line triggered a flush, the final response carries an empty string.
                            foreach (var s in HardcodedConfig.SysList)
                            {
                                sb.AppendLine(s);
                                // Regularly purge the buffer in order to avoid overflowing the allowable packet size
                                if (sb.Length > 1800)
                                {
                                    SendCommandResponse(sb.ToString());
                                    sb.Clear();
                                }
                            }

                            SendCommandResponse(sb.ToString());
                            SendCommandResponse(OkResponse);
                            break;
                        default:
                            // Any other command text is echoed back as the reply, followed by ok.
                            SendCommandResponse(str);
                            SendCommandResponse(OkResponse);
                            break;
                    }

                    break;
                case (byte)LodestarProtocol.Sensor.Zda:
                    zdaCount++;
                    break;
                case (byte)LodestarProtocol.Sensor.SUsblLbl:
                    // The position payload is parsed here. A malformed payload or id throws, and
                    // HandleReceivedDeviceData absorbs the exception before any reply goes out.
                    var ssb = new PsimSsb(sysTime, messageBuffer, payloadOffset, payloadCount);
                    // Each position message triggers three status replies, for USBL, DVL and
                    // pressure depth, queued in that order.
                    SendSUsblObservationStatus(ssb);
                    SendDvlObservationStatus();
                    SendPressureDepthlObservationStatus();
                    break;
                case (byte)LodestarProtocol.Sensor.DvlObservations:
                    SendDvlObservationStatus();
                    break;
                // Message 41 is consumed without any reply.
                case 41:
                    break;
                default:
                    // Unrecognised messages are echoed by sending the entire receive buffer from
                    // index 0.
                    SendMessage(messageBuffer, 0, messageBuffer.Length);
                    break;
            }
        }

        private void SendSUsblObservationStatus(PsimSsb ssb)
        {
            // The beacon id is everything after the first character of the position id, so an id
            // of X12 gives 12. The residuals are random draws from 0 to 4999 scaled by 1e-9
            // degrees, so a draw of 2500 gives 2.5e-6 degrees.
            var message = new SUsblObservationStatus
            {
                SonSystemTime = TimeController.SystemNow,
                RejectionStatus = SUsblObservationStatus.RejectionFlags.FailedSigmaTest,
                MahalanobisDistance = (float)StaticRandom.Instance.NextDouble(),
                BeaconId = ushort.Parse(ssb.Id.Substring(1)),
                ObservationType = SUsblObservationStatus.ObservationMessageType.PSIMSSB,
                ResidualLat = Angle.FromDegrees(StaticRandom.Instance.Next(0, 5000) * 1e-9),
                ResidualLon = Angle.FromDegrees(StaticRandom.Instance.Next(0, 5000) * 1e-9),
                ResidualDepth = Length.Empty,
                SonSystemTimeOfValidity = ssb.SystemTime
            }.FormatMessage();

            var encodedData = MultiplexDataTransport.ToMultiplexFormat(0, (byte)LodestarProtocol.SubSystem.SensorUsbl, message, 0, message.Length);
            SendMessage(encodedData, 0, encodedData.Length);
        }

        private void SendDvlObservationStatus()
        {
            // Sound velocity is 1500 m/s plus up to 0.04999 m/s. Beam residual k scales the draw
            // by k times 1e-4, so a draw of 4999 gives 0.4999 m/s for beam 1 and 1.9996 m/s for
            // beam 4.
            var message = new DvlObservationStatus
            {
                SonSystemTime = TimeController.SystemNow,
                RejectionStatus = DvlObservationStatus.RejectionFlags.VelocityChangeUnreasonable,
                MahalanobisDistance = (float)-0.012345679d,
                SonSystemTimeOfValidity = TimeController.SystemNow,
                GroupId = 1,
                ObservationType = DvlObservationStatus.ObservationMessageType.IsBeam,
                SoundVelocity = Speed.FromMetersPerSecond(1500 + 1e-5 * StaticRandom.Instance.Next(0, 5000)),
                Residual1 = Speed.FromMetersPerSecond(1e-4 * StaticRandom.Instance.Next(0, 5000)),
                Residual2 = Speed.FromMetersPerSecond(2e-4 * StaticRandom.Instance.Next(0, 5000)),
                Residual3 = Speed.FromMetersPerSecond(3e-4 * StaticRandom.Instance.Next(0, 5000)),
                Residual4 = Speed.FromMetersPerSecond(4e-4 * StaticRandom.Instance.Next(0, 5000)),
                BeamRejectionStatus = DvlObservationStatus.BeamRejectionStatusFlags.Sig1
            }.FormatMessage();

            var encodedData = MultiplexDataTransport.ToMultiplexFormat(0, (byte)LodestarProtocol.Sensor.DvlObservations, message, 0, message.Length);
            SendMessage(encodedData, 0, encodedData.Length);
        }

        private void SendPressureDepthlObservationStatus()
        {
            // The depth residual is the draw times 1e-4, from 0 to 0.4999 for draws 0 to 4999.
            var message = new PressureDepthObservationStatus
            {
                SonSystemTime = TimeController.SystemNow,
                RejectionStatus = PressureDepthObservationStatus.RejectionFlags.Miscellaneous,
                MahalanobisDistance = (float)-0.012345679d,
                SonSystemTimeOfValidity = TimeController.SystemNow,
                ObservationType = PressureDepthObservationStatus.ObservationMessageType.DigiQuartz_KPA,
                ResidualDepth = Length.FromDistance(1e-4 * StaticRandom.Instance.Next(0, 5000)),
            }.FormatMessage();

            var encodedData = MultiplexDataTransport.ToMultiplexFormat(0, (byte)LodestarProtocol.Sensor.PressureData, message, 0, message.Length);
            SendMessage(encodedData, 0, encodedData.Length);
        }


        private void SendTimeSystemData()
        {
            // TimeSinceUpdate is drawn from 0 to 999 ms and StdDev from 0 to 499 ms. ZdaCount
            // reports the number of ZDA messages counted so far.
            var message = new TimeSystemData
            {
                SonSystemTime = TimeController.SystemNow,
                MessageTimeUtc = TimeController.UtcNow,
                TimeSinceUpdate = TimeSpan.FromMilliseconds(StaticRandom.Instance.Next(0, 1000)),
                StdDev = TimeSpan.FromMilliseconds(StaticRandom.Instance.Next(0, 500)),
                Source = TimeSystemData.SyncSource.StandaloneGpzda,
                PpsEdge = TimeSystemData.PpsEdgeValidity.RisingEdge,
                ZdaCount = zdaCount,
                PpsCount = 0,
                ZdaRejCount = 1,
                PpsRejCount = 0,
                PpsZdaProcCount = 0,
                FiltResetCount = 0
            }.FormatMessage();

            var encodedData = MultiplexDataTransport.ToMultiplexFormat(0, (byte)LodestarProtocol.SubSystem.SubSystemTime, message, 0, message.Length);
            SendMessage(encodedData, 0, encodedData.Length);
        }

        private async Task DoPeriodic()
        {
            try
            {
                // The await only keeps the method asynchronous. Exceptions from building or
                // queuing the message are written to trace and not rethrown.
                SendTimeSystemData();
                await Task.CompletedTask;
            }
            catch (Exception e)
            {
                System.Diagnostics.Trace.WriteLine(e.Message);
            }
        }

        #endregion
    }
}
