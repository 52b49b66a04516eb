/*
 * Implements a request/reply client for an XML remote-control protocol over an IRanger2Client
 * channel, and dispatches unsolicited status messages to events. Each public operation builds a
 * RemoteControl XML string and queues it through SendMessageAndGetReplyAsync. One background
 * consumer, started by Init, runs the queued tasks one after another, so only one request is in
 * flight at a time. That consumer sends the text, then blocks until ProcessMessage stores a
 * response and signals, or until cancellation or timeout. Set operations then check the values
 * echoed in the reply and throw InvalidResponseException on a mismatch.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;

using ElleVo.Acoustics.Interfaces;
using ElleVo.Acoustics.IO.Ranger2;

using ElleVo.Common.Extensions;
using ElleVo.Common.Helpers;

namespace ElleVo.IO.Ixmebex.Ranger2.Models {

  /// <summary>
  /// Serves both as the caller-facing service and as the protocol sink: incoming XML text must be
  /// passed to ProcessMessage, or every request ends in TimeoutException.
  /// </summary>
  internal class Ranger2Service : IRanger2Service, IRanger2ProtocolImpl {
    /// <summary>
    /// Null until Init runs, so Init must precede any request; Cleanup only closes it for adding.
    /// </summary>
    private BlockingCollection<Task> taskQueue;
    /// <summary>
    /// Reset before each send and set by ProcessMessage when a response arrives; as an
    /// AutoResetEvent, a successful wait consumes the signal.
    /// </summary>
    private readonly AutoResetEvent waitHandle;

    /// <summary>
    /// Non-null only while SendMessageAndGetReply is between its send and its finally block; it
    /// acts as the in-flight guard.
    /// </summary>
    private string currentRequest;
    /// <summary>
    /// Written by ProcessMessage before it signals waitHandle, and read by the waiting call only
    /// after the signal, so the reply is visible to it.
    /// </summary>
    private XElement currentResponse;

    /// <summary>
    /// Backing fields for the bounded properties below; values are stored only after bounding.
    /// </summary>
    private int messageRetries;
    private TimeSpan messageTimeout;

    /// <summary>
    /// The constructor sets defaults of one attempt and a 10-second wait per attempt, but it does
    /// not start the consumer, so Init is still required.
    /// </summary>
    public Ranger2Service(IRanger2Client ranger2Client) {
      Ranger2Client = ranger2Client;
      MessageRetries = 1;
      MessageTimeout = TimeSpan.FromSeconds(10);
      waitHandle = new AutoResetEvent(false);
    }

    private IRanger2Client Ranger2Client { get; }
    public IRanger2System Ranger2System { get; set; }
    public Guid Id { get; }
    public string Name { get; }
    public string Description { get; }

    /// <summary>
    /// Passes the value through Clamp with bounds 1 and 5 before storing it, so it is read per
    /// request as the number of send attempts.
    /// </summary>
    public int MessageRetries {
      get => messageRetries;
      set => messageRetries = value.Clamp(1, 5);
    }

    /// <summary>
    /// Passes the value through Clamp with bounds of 1 and 10 seconds; the constructor default
    /// already sits at the upper bound.
    /// </summary>
    public TimeSpan MessageTimeout {
      get => messageTimeout;
      set => messageTimeout = value.Clamp(TimeSpan.FromSeconds(1), TimeSpan.FromSeconds(10));
    }

    #region Task Processing

    /// <summary>
    /// Creates a fresh queue and starts its single consumer on the thread pool; requests added
    /// before this call fail because taskQueue is null.
    /// </summary>
    public void Init() {
      taskQueue = new BlockingCollection<Task>();
      Task.Run(() => ProcessTaskQueue());
    }

    /// <summary>
    /// After CompleteAdding, tasks already queued still run, the consuming loop ends once the queue
    /// is empty, and any later Add throws InvalidOperationException.
    /// </summary>
    public void Cleanup() => taskQueue.CompleteAdding();

    /// <summary>
    /// Each task runs on this one consumer thread in the order it was added, which serialises all
    /// device traffic; an exception thrown by a task's delegate is stored in that task rather than
    /// ending the loop.
    /// </summary>
    private void ProcessTaskQueue() {
      foreach (var task in taskQueue.GetConsumingEnumerable()) {
        task.RunSynchronously();
      }
    }

    /// <summary>
    /// Creates a cold task that only the consumer starts, so the returned task completes when its
    /// turn in the queue is done. MessageRetries and MessageTimeout are read when the task runs,
    /// not when it is queued.
    /// </summary>
    public Task<XElement> SendMessageAndGetReplyAsync(string message, CancellationToken ct = default) {
      var task = new Task<XElement>(() => SendMessageAndGetReply(message, MessageRetries, MessageTimeout, ct));
      taskQueue.Add(task, ct);
      return task;
    }

    /// <summary>
    /// Sends the same message up to retries times, waiting up to timeout after each send. It
    /// returns the first response element, or throws for an error reply, cancellation, or exhausted
    /// attempts.
    /// </summary>
    private XElement SendMessageAndGetReply(string message, int retries, TimeSpan timeout, CancellationToken ct) {
      if (Ranger2Client == null) {
        throw new IOException("IO channel is invalid.");
      }
      // A non-null currentRequest means an earlier call has not reached its finally block, so a
      // second concurrent request is rejected rather than sharing the single response slot.
      if (currentRequest != null) {
        throw new InvalidOperationException("Waiting for previous request.");
      }
      try {
        // Keeps at least one send even if a caller passes zero or a negative count.
        if (retries < 1) {
          retries = 1; // at least 1 reply
        }

        // Example: with retries 3 and a 10-second timeout, the message is sent up to three times,
        // so a silent device yields TimeoutException after about 30 seconds. The Reset at the
        // start of each pass discards a stale signal left by a reply that arrived while nothing
        // was waiting.
        for (var i = 0; i < retries; i++) {
          // Reset wait for reply
          waitHandle.Reset();

          // Send the newly formatted message and remember what it was
          currentRequest = message;
          // The send comes after the Reset, so a reply that arrives before WaitAny starts still
          // leaves the handle set and is not lost.
          SendMessage(message);

          // WaitAny returns 0 for a reply, 1 for cancellation, or WaitTimeout. If both handles are
          // set, it returns the lower index, so an arrived reply takes precedence over
          // cancellation.
          switch (WaitHandle.WaitAny(new WaitHandle[] {waitHandle, ct.WaitHandle}, timeout)) {
            case 0:
              // An error reply ends the call at once without retrying, and the finally block still
              // clears the request state.
              if (RCXML.HasErrors(currentResponse)) {
                throw new ErrorResponseException(currentResponse.Descendants("Error"));
              }

              // First throws InvalidOperationException if the response carries no response
              // elements.
              return RCXML.GetResponseElements(currentResponse).First();

            case 1:
              // Cancellation surfaces as OperationCanceledException through the returned task.
              ct.ThrowIfCancellationRequested();
              break;

            // On a timeout the loop moves to the next attempt, which resends the message.
            default: // WaitHandle.WaitTimeout
              if (i >= retries) {
                throw new TimeoutException();
              }
              break;
          }
        }

        // Reached only after every attempt has timed out.
        throw new TimeoutException();
      }
      finally {
        // Clearing both fields lets the next queued request pass the guard and ensures a later
        // call cannot read this reply.
        currentRequest = null;
        currentResponse = null;
      }
    }

    private void SendMessage(string message) {
      Ranger2Client.SendMessage(message);
    }

    /// <summary>
    /// Entry point for every incoming XML document. Malformed text makes XElement.Parse throw to
    /// the caller. A response is stored before Set, so the waiting request sees it. Replies are not
    /// matched to currentRequest.
    /// </summary>
    public void ProcessMessage(string xml) {
      var element = XElement.Parse(xml);
      if (RCXML.IsResponse(element)) {
        // stash the response for the waiting task
        currentResponse = element;
        waitHandle.Set();
      }
      else if (RCXML.IsAsyncMessage(element)) {
        // broadcast async message type
        foreach (var asyncElement in RCXML.GetAsyncElements(element)) {
          // Only the five element names below are handled; any other async element is ignored. In
          // each case an event is raised only when at least one child was parsed, and handlers run
          // on the thread that called ProcessMessage.
          switch (asyncElement.Name.LocalName) {
            case "GeographicPositions": {
              var positions = asyncElement.Elements("Position").Select(positionElement => new GeographicPosition(positionElement)).ToList();
              if (positions.Any()) {
                GeographicPositionsReceived?.Invoke(this, positions);
              }
              break;
            }

            case "GridPositions": {
              var positions = asyncElement.Elements("Position").Select(positionElement => new GridPosition(positionElement)).ToList();
              if (positions.Any()) {
                GridPositionsReceived?.Invoke(this, positions);
              }
              break;
            }

            case "AlarmsStatus": {
              var alarms = asyncElement.Elements("Alarm").Select(alarmElement => new Alarm(alarmElement)).ToList();
              if (alarms.Any()) {
                AlarmsReceived?.Invoke(this, alarms);
              }
              break;
            }

            case "EventsStatus": {
              var events = asyncElement.Elements("Event").Select(eventElement => new Event(eventElement)).ToList();
              if (events.Any()) {
                EventsReceived?.Invoke(this, events);
              }
              break;
            }

            case "DeviceStatus": {
              var devices = asyncElement.Elements("Device").Select(deviceElement => new DeviceStatus(deviceElement)).ToList();
              if (devices.Any()) {
                DeviceStatusReceived?.Invoke(this, devices);
              }
              break;
            }
          }
        }
      }
    }

    /// <summary>
    /// Raised from ProcessMessage when the device pushes async output, which SetAsyncOutputAsync
    /// switches on per category.
    /// </summary>
    public event EventHandler<GeographicPositionsEventArgs> GeographicPositionsReceived;
    public event EventHandler<GridPositionsEventArgs> GridPositionsReceived;
    public event EventHandler<AlarmsEventArgs> AlarmsReceived;
    public event EventHandler<EventsEventArgs> EventsReceived;
    public event EventHandler<DeviceStatusEventArgs> DeviceStatusReceived;

    #endregion Task Processing

    /// <summary>
    /// Get requests name the element wanted, and the first response element is handed to the model
    /// type for parsing.
    /// </summary>
    public async Task<SystemInfo> GetSystemAsync(CancellationToken ct = default) {
      const string request = @"<RemoteControl ProtocolVersion=""1.0""><Get><System/></Get></RemoteControl>";

      return new SystemInfo(await SendMessageAndGetReplyAsync(request, ct));
    }

    /// <summary>
    /// The bool is interpolated through bool.ToString. The explicit bool cast of the echoed
    /// attribute throws ArgumentNullException if the reply omits it; otherwise a differing value
    /// raises InvalidResponseException.
    /// </summary>
    public async Task ActivateRemoteControl(bool isEnabled, CancellationToken ct = default) {
      var request = $@"<RemoteControl ProtocolVersion=""1.2""><Set><Job RemoteControlEnabled=""{isEnabled}""></Job></Set></RemoteControl>";

      var reply = await SendMessageAndGetReplyAsync(request, ct);

      var replyValue = (bool)reply.Attribute("RemoteControlEnabled");

      if (replyValue != isEnabled) {
        throw new InvalidResponseException(reply);
      }
    }

    /// <summary>
    /// Returns the whole Job response element parsed by Job.Create.
    /// </summary>
    public async Task<Job> GetJobAsync(CancellationToken ct = default) {
      const string request = @"<RemoteControl ProtocolVersion=""1.0""><Get><Job/></Get></RemoteControl>";

      return Job.Create(await SendMessageAndGetReplyAsync(request, ct));
    }

    /// <summary>
    /// Passes only the Environmental child of the reply to Environmental.Create.
    /// </summary>
    public async Task<Environmental> GetEnvironmentalAsync(CancellationToken ct = default) {
      const string request = @"<RemoteControl ProtocolVersion=""1.0""><Get><Job><Environmental /></Job></Get></RemoteControl>";

      return Environmental.Create((await SendMessageAndGetReplyAsync(request, ct)).Element("Environmental"));
    }

    /// <summary>
    /// An empty attribute value asks the device for just that field. If the child element or the
    /// attribute is missing, the nullable cast yields null and the throw expression raises
    /// UnexpectedResponseException.
    /// </summary>
    public async Task<double> GetMaxOperatingRangeAsync(CancellationToken ct = default) {
      const string request = @"<RemoteControl ProtocolVersion=""1.1""><Get><Job><Environmental MaxOperatingRange=""""/></Job></Get></RemoteControl>";

      var reply = await SendMessageAndGetReplyAsync(request, ct);

      return (double?)reply.Element("Environmental")?.Attribute("MaxOperatingRange") ?? throw new UnexpectedResponseException(reply);
    }

    /// <summary>
    /// The echoed value is compared as a nullable int, so a missing element or attribute counts as
    /// a mismatch and throws.
    /// </summary>
    public async Task SetMaxOperatingRangeAsync(int value, CancellationToken ct = default) {
      var request = $@"<RemoteControl ProtocolVersion=""1.1""><Set><Job><Environmental MaxOperatingRange=""{value}""/></Job></Set></RemoteControl>";

      var reply = await SendMessageAndGetReplyAsync(request, ct);

      if (value != (int?)reply?.Element("Environmental")?.Attribute("MaxOperatingRange")) {
        throw new InvalidResponseException(reply);
      }
    }

    /// <summary>
    /// Same pattern as the range getter: a missing Environmental element or SurfaceSoundSpeed
    /// attribute leads to UnexpectedResponseException.
    /// </summary>
    public async Task<double> GetSurfaceSoundSpeedAsync(CancellationToken ct = default) {
      const string request = @"<RemoteControl ProtocolVersion=""1.2""><Get><Job><Environmental SurfaceSoundSpeed=""""/></Job></Get></RemoteControl>";

      var reply = await SendMessageAndGetReplyAsync(request, ct);

      return (double?)reply.Element("Environmental")?.Attribute("SurfaceSoundSpeed") ?? throw new UnexpectedResponseException(reply);
    }

    /// <summary>
    /// Invariant culture keeps a '.' decimal separator, so 1480.5 is sent as "1480.5" whatever the
    /// local culture. The echo is compared with EQ and a tolerance of 0.01, and a missing attribute
    /// is replaced by NaN rather than failing the cast.
    /// </summary>
    public async Task SetSurfaceSoundSpeedAsync(double value, CancellationToken ct = default) {
      var request = $@"<RemoteControl ProtocolVersion=""1.2""><Set><Job><Environmental SurfaceSoundSpeed=""{value.ToString(CultureInfo.InvariantCulture)}""/></Job></Set></RemoteControl>";

      var reply = await SendMessageAndGetReplyAsync(request, ct);

      if (!value.EQ((double?)reply?.Element("Environmental")?.Attribute("SurfaceSoundSpeed") ?? double.NaN, 0.01)) {
        throw new InvalidResponseException(reply);
      }
    }

    /// <summary>
    /// Reads MeanSoundSpeed the same way; a missing value throws UnexpectedResponseException.
    /// </summary>
    public async Task<double> GetMeanSoundSpeedAsync(CancellationToken ct = default) {
      const string request = @"<RemoteControl ProtocolVersion=""1.2""><Get><Job><Environmental MeanSoundSpeed=""""/></Job></Get></RemoteControl>";

      var reply = await SendMessageAndGetReplyAsync(request, ct);

      return (double?)reply.Element("Environmental")?.Attribute("MeanSoundSpeed") ?? throw new UnexpectedResponseException(reply);
    }

    /// <summary>
    /// Same round trip as the surface speed setter, but the mismatch test goes through NE with the
    /// same 0.01 tolerance and a NaN substitute for a missing echo.
    /// </summary>
    public async Task SetMeanSoundSpeedAsync(double value, CancellationToken ct = default) {
      var request = $@"<RemoteControl ProtocolVersion=""1.2""><Set><Job><Environmental MeanSoundSpeed=""{value.ToString(CultureInfo.InvariantCulture)}""/></Job></Set></RemoteControl>";

      var reply = await SendMessageAndGetReplyAsync(request, ct);

      var replyValue = (double?)reply?.Element("Environmental")?.Attribute("MeanSoundSpeed") ?? double.NaN;

      if (value.NE(replyValue, 0.01)) {
        throw new InvalidResponseException(reply);
      }
    }

    /// <summary>
    /// The three empty attributes request just the time-sync fields, which TimeSync parses from the
    /// Job reply.
    /// </summary>
    public async Task<TimeSync> GetTimeSyncAsync(CancellationToken ct = default) {
      const string request = @"<RemoteControl ProtocolVersion=""1.2""><Get><Job TimeSyncWindowSeconds="""" TimeSyncOffsetSeconds="""" IsTimeSynchronized=""""></Job></Get></RemoteControl>";

      return new TimeSync(await SendMessageAndGetReplyAsync(request, ct));
    }

    /// <summary>
    /// The interval is first bounded with Clamp to between zero and one hour, and then sent as
    /// invariant-culture TotalSeconds, e.g. 1.5 seconds becomes "1.5". The echoed interval must
    /// equal that same TotalSeconds exactly, and each of the five flags must match.
    /// </summary>
    public async Task SetAsyncOutputAsync(bool isGeographicPositionsEnabled, bool isGridPositionsEnabled, bool isDeviceStatusEnabled, bool isAlarmOutputEnabled, bool isEventOutputEnabled, TimeSpan asyncOutputInterval, CancellationToken ct = default) {
      var interval = asyncOutputInterval.Clamp(TimeSpan.Zero, TimeSpan.FromHours(1));

      var request = $@"<RemoteControl ProtocolVersion=""1.3""><Set><Job AsyncGeographicPositionOutputEnabled=""{isGeographicPositionsEnabled}"" AsyncGridPositionOutputEnabled=""{isGridPositionsEnabled}"" AsyncDeviceStatusOutputEnabled=""{isDeviceStatusEnabled}"" AsyncAlarmOutputEnabled=""{isAlarmOutputEnabled}"" AsyncEventOutputEnabled=""{isEventOutputEnabled}"" AsyncOutputInterval=""{interval.TotalSeconds.ToString(CultureInfo.InvariantCulture)}""></Job></Set></RemoteControl>";

      var reply = await SendMessageAndGetReplyAsync(request, ct);

      var job = Job.Create(reply);
      if (job.AsyncGeographicPositionOutputEnabled != isGeographicPositionsEnabled ||
          job.AsyncGridPositionOutputEnabled != isGridPositionsEnabled ||
          job.AsyncDeviceStatusOutputEnabled != isDeviceStatusEnabled ||
          job.AsyncAlarmOutputEnabled != isAlarmOutputEnabled ||
          job.AsyncEventOutputEnabled != isEventOutputEnabled ||
          job.AsyncOutputInterval != interval.TotalSeconds) {
        throw new InvalidResponseException(reply);
      }
    }

    /// <summary>
    /// isEnabled is written to IsTimeSynchronized, and all three echoed values must match for the
    /// call to succeed.
    /// </summary>
    public async Task SetTimeSyncAsync(TimeSpan window, TimeSpan offset, bool isEnabled, CancellationToken ct = default) {
      // The whole span is sent in seconds, formatted with F0, so a 90-second window is sent as 90,
      // and the check below compares against TotalSeconds.
      var request = $@"<RemoteControl ProtocolVersion=""1.2""><Set><Job TimeSyncWindowSeconds=""{window.TotalSeconds:F0}"" TimeSyncOffsetSeconds=""{offset.TotalSeconds:F0}"" IsTimeSynchronized=""{isEnabled}""></Job></Set></RemoteControl>";

      var reply = await SendMessageAndGetReplyAsync(request, ct);

      var job = new TimeSync(reply);
      if (job.TimeSyncWindowSeconds != window.TotalSeconds ||
          job.IsTimeSynchronized != isEnabled ||
          job.TimeSyncOffsetSeconds != offset.TotalSeconds) {
        throw new InvalidResponseException(reply);
      }
    }

    /// <summary>
    /// The beacon setters share one pattern. The UID is escaped with SecurityElement.Escape so
    /// quotes or ampersands stay inside the attribute. The first returned object is parsed as a
    /// Beacon, and its unescaped UID and the changed property must equal the inputs.
    /// </summary>
    public async Task SetBeaconTransceiverPowerAsync(string uid, TransceiverPower value, CancellationToken ct = default) {
      var request = $@"<RemoteControl ProtocolVersion=""1.2""><Set><Job><Objects><Object Type=""Beacon"" UID=""{SecurityElement.Escape(uid)}""><Properties TransceiverPower=""{value.ToFormatString()}""/></Object></Objects></Job></Set></RemoteControl>";

      var reply   = await SendMessageAndGetReplyAsync(request, ct);
      var beacon  = Beacon.CreateBeacon(reply.GetResponseObjects().First());
      if (beacon.UID != uid || beacon.Properties.TransceiverPower != value) {
        throw new InvalidResponseException(reply);
      }
    }

    /// <summary>
    /// Sends TransceiverGain in the form given by ToFormatString and compares the parsed enum value
    /// that comes back.
    /// </summary>
    public async Task SetBeaconTransceiverGainAsync(string uid, TransceiverGain value, CancellationToken ct = default) {
      var request = $@"<RemoteControl ProtocolVersion=""1.2""><Set><Job><Objects><Object Type=""Beacon"" UID=""{SecurityElement.Escape(uid)}""><Properties TransceiverGain=""{value.ToFormatString()}""/></Object></Objects></Job></Set></RemoteControl>";

      var reply   = await SendMessageAndGetReplyAsync(request, ct);
      var beacon  = Beacon.CreateBeacon(reply.GetResponseObjects().First());
      if (beacon.UID != uid || beacon.Properties.TransceiverGain != value) {
        throw new InvalidResponseException(reply);
      }
    }

    /// <summary>
    /// The interrogate text is escaped for the request but compared unescaped against the parsed
    /// property.
    /// </summary>
    public async Task SetBeaconInterrogateChannelAsync(string uid, string interrogate, CancellationToken ct = default) {
      var request = $@"<RemoteControl ProtocolVersion=""1.2""><Set><Job><Objects><Object Type=""Beacon"" UID=""{SecurityElement.Escape(uid)}""><Properties Interrogate=""{SecurityElement.Escape(interrogate)}""/></Object></Objects></Job></Set></RemoteControl>";

      var reply   = await SendMessageAndGetReplyAsync(request, ct);
      var beacon  = Beacon.CreateBeacon(reply.GetResponseObjects().First());
      if (beacon.UID != uid || beacon.Properties.Interrogate != interrogate) {
        throw new InvalidResponseException(reply);
      }
    }

    /// <summary>
    /// Depth is sent in invariant culture and accepted back within a 0.01 tolerance through NE,
    /// while the enabled flag must match exactly.
    /// </summary>
    public async Task SetBeaconControlManualDepthAsync(string uid, bool isEnabled, double depth, CancellationToken ct = default) {
      var request = $@"<RemoteControl ProtocolVersion=""1.0""><Set><Job><Objects><Object Type=""Beacon"" UID=""{SecurityElement.Escape(uid)}""><Properties ManualDepthEnabled=""{isEnabled}"" ManualDepth=""{depth.ToString(CultureInfo.InvariantCulture)}""/></Object></Objects></Job></Set></RemoteControl>";

      var reply   = await SendMessageAndGetReplyAsync(request, ct);
      var beacon  = Beacon.CreateBeacon(reply.GetResponseObjects().First());
      if (beacon.UID != uid || beacon.Properties.ManualDepthEnabled != isEnabled || beacon.Properties.ManualDepth.NE(depth, 0.01)) {
        throw new InvalidResponseException(reply);
      }
    }

    /// <summary>
    /// Sets one boolean beacon property; the echo must carry the same UID and flag.
    /// </summary>
    public async Task SetBeaconTelemetryTrackingAsync(string uid, bool isEnabled, CancellationToken ct = default) {
      var request = $@"<RemoteControl ProtocolVersion=""1.0""><Set><Job><Objects><Object Type=""Beacon"" UID=""{SecurityElement.Escape(uid)}""><Properties TelemetryTracking=""{isEnabled}""/></Object></Objects></Job></Set></RemoteControl>";

      var reply   = await SendMessageAndGetReplyAsync(request, ct);
      var beacon  = Beacon.CreateBeacon(reply.GetResponseObjects().First());
      if (beacon.UID != uid || beacon.Properties.TelemetryTracking != isEnabled) {
        throw new InvalidResponseException(reply);
      }
    }

    /// <summary>
    /// The spare digits are escaped in the request and compared as plain strings in the reply.
    /// </summary>
    public async Task SetBeaconSmsSpareDigitsAsync(string uid, string smsSpareDigits, CancellationToken ct = default) {
      var request = $@"<RemoteControl ProtocolVersion=""1.2""><Set><Job><Objects><Object Type=""Beacon"" UID=""{SecurityElement.Escape(uid)}""><Properties SmsSpareDigits=""{SecurityElement.Escape(smsSpareDigits)}""/></Object></Objects></Job></Set></RemoteControl>";

      var reply   = await SendMessageAndGetReplyAsync(request, ct);
      var beacon  = Beacon.CreateBeacon(reply.GetResponseObjects().First());
      if (beacon.UID != uid || beacon.Properties.SmsSpareDigits != smsSpareDigits) {
        throw new InvalidResponseException(reply);
      }
    }

    /// <summary>
    /// The tracking state is sent via ToFormatString and verified against the parsed State enum.
    /// </summary>
    public async Task SetBeaconTrackingStateAsync(string uid, TrackingState state, CancellationToken ct = default) {
      var request = $@"<RemoteControl ProtocolVersion=""1.0""><Set><Job><Objects><Object Type=""Beacon"" UID=""{SecurityElement.Escape(uid)}""><Properties State=""{state.ToFormatString()}""/></Object></Objects></Job></Set></RemoteControl>";

      var reply   = await SendMessageAndGetReplyAsync(request, ct);
      var beacon  = Beacon.CreateBeacon(reply.GetResponseObjects().First());
      if (beacon.UID != uid || beacon.Properties.State != state) {
        throw new InvalidResponseException(reply);
      }
    }

    /// <summary>
    /// The interval is sent as whole seconds, and the echoed UpdateRate is compared with the
    /// unrounded TotalSeconds.
    /// </summary>
    public async Task SetBeaconUpdateIntervalAsync(string uid, TimeSpan queryInterval, CancellationToken ct = default) {
      var request = $@"<RemoteControl ProtocolVersion=""1.0""><Set><Job><Objects><Object Type=""Beacon"" UID=""{SecurityElement.Escape(uid)}""><Properties UpdateRate=""{queryInterval.TotalSeconds:F0}""/></Object></Objects></Job></Set></RemoteControl>";

      var reply   = await SendMessageAndGetReplyAsync(request, ct);
      var beacon  = Beacon.CreateBeacon(reply.GetResponseObjects().First());
      if (beacon.UID != uid || beacon.Properties.UpdateRate != queryInterval.TotalSeconds) {
        throw new InvalidResponseException(reply);
      }
    }

    /// <summary>
    /// Only the arguments that have a value are added as attributes and later verified. If all are
    /// null, an empty Properties element is sent and only the UID is checked. Each failed check
    /// throws with its own message rather than the reply.
    /// </summary>
    public async Task SetBeaconProperties(string uid, TimeSpan? updateRate, TrackingState? state, TransceiverPower? transceiverPower, TransceiverGain? transceiverGain, CancellationToken ct = default) {
      var request = new StringBuilder($@"<RemoteControl ProtocolVersion=""1.0""><Set><Job><Objects><Object Type=""Beacon"" UID=""{SecurityElement.Escape(uid)}""><Properties");
      if (updateRate.HasValue) {
        request.Append($@" UpdateRate=""{updateRate.Value.TotalSeconds:F0}""");
      }
      if (state.HasValue) {
        request.Append($@" State=""{state.Value.ToFormatString()}""");
      }
      if (transceiverPower.HasValue) {
        request.Append($@" TransceiverPower=""{transceiverPower.Value.ToFormatString()}""");
      }
      if (transceiverGain.HasValue) {
        request.Append($@" TransceiverGain=""{transceiverGain.Value.ToFormatString()}""");
      }
      request.Append(@"/></Object></Objects></Job></Set></RemoteControl>");

      var reply   = await SendMessageAndGetReplyAsync(request.ToString(), ct);
      var beacon  = Beacon.CreateBeacon(reply.GetResponseObjects().First());
      if (beacon.UID != uid) {
        throw new InvalidResponseException("Invalid UID");
      }

      if (updateRate.HasValue && beacon.Properties.UpdateRate != updateRate.Value.TotalSeconds) {
        throw new InvalidResponseException("Invalid update rate response");
      }

      if (state.HasValue && beacon.Properties.State != state.Value) {
        throw new InvalidResponseException("Invalid state response");
      }

      if (transceiverPower.HasValue && beacon.Properties.TransceiverPower != transceiverPower.Value) {
        throw new InvalidResponseException("Invalid state transceiver power response");
      }

      if (transceiverGain.HasValue && beacon.Properties.TransceiverGain != transceiverGain.Value) {
        throw new InvalidResponseException("Invalid transceiver gain response");
      }
    }

    /// <summary>
    /// Sends only the properties where updated differs from current. For those same properties, it
    /// then copies the values the device echoed into current, so current ends up holding what the
    /// device reported. Each comparison runs before its own assignment, and no assignment alters
    /// the other properties being compared.
    /// </summary>
    public async Task SetBeaconProperties(Beacon updated, Beacon current, CancellationToken ct = default) {
      var request = new StringBuilder($@"<RemoteControl ProtocolVersion=""1.0""><Set><Job><Objects><Object Type=""Beacon"" UID=""{SecurityElement.Escape(updated.UID)}""><Properties");
      if (updated.Properties.UpdateRate != current.Properties.UpdateRate) {
        request.Append($@" UpdateRate=""{updated.Properties.UpdateRate:F0}""");
      }
      if (updated.Properties.State != current.Properties.State) {
        request.Append($@" State=""{updated.Properties.State.ToFormatString()}""");
      }
      if (updated.Properties.TransceiverPower != current.Properties.TransceiverPower) {
        request.Append($@" TransceiverPower=""{updated.Properties.TransceiverPower.ToFormatString()}""");
      }
      if (updated.Properties.TransceiverGain != current.Properties.TransceiverGain) {
        request.Append($@" TransceiverGain=""{updated.Properties.TransceiverGain.ToFormatString()}""");
      }
      request.Append(@"/></Object></Objects></Job></Set></RemoteControl>");

      var reply   = await SendMessageAndGetReplyAsync(request.ToString(), ct);
      var beacon  = Beacon.CreateBeacon(reply.GetResponseObjects().First());
      if (beacon.UID != updated.UID) {
        throw new InvalidResponseException("Invalid UID");
      }

      if (updated.Properties.UpdateRate != current.Properties.UpdateRate) {
        current.Properties.UpdateRate = beacon.Properties.UpdateRate;
      }

      if (updated.Properties.State != current.Properties.State) {
        current.Properties.State = beacon.Properties.State;
      }

      if (updated.Properties.TransceiverPower != current.Properties.TransceiverPower) {
        current.Properties.TransceiverPower = beacon.Properties.TransceiverPower;
      }

      if (updated.Properties.TransceiverGain != current.Properties.TransceiverGain) {
        current.Properties.TransceiverGain = beacon.Properties.TransceiverGain;
      }
    }

    /// <summary>
    /// Sets the transceiver's TxRxMode; the reply is parsed as a Transceiver and must echo the same
    /// UID and mode.
    /// </summary>
    public async Task SetTransceiverSerialCommunicationsStateAsync(string uid, TxRxMode mode, CancellationToken ct = default) {
      var request = $@"<RemoteControl ProtocolVersion=""1.0""><Set><Job><Objects><Object Type=""Transceiver"" UID=""{SecurityElement.Escape(uid)}""><Properties TxRxMode=""{mode.ToFormatString()}""/></Object></Objects></Job></Set></RemoteControl>";
      var reply   = await SendMessageAndGetReplyAsync(request, ct);
      var beacon  = Transceiver.CreateTransceiver(reply.GetResponseObjects().First());
      if (beacon.UID != uid || beacon.Properties.TxRxMode != mode) {
        throw new InvalidResponseException(reply);
      }
    }

    /// <summary>
    /// Requests every object of type Transceiver and parses each one from the response.
    /// </summary>
    public async Task<List<Transceiver>> GetTranceiversAsync(CancellationToken ct = default) {
      const string request = @"<RemoteControl ProtocolVersion=""1.0""><Get><Job><Objects><Object Type=""Transceiver""/></Objects></Job></Get></RemoteControl>";

      return (await SendMessageAndGetReplyAsync(request, ct)).GetResponseObjects().Select(Transceiver.CreateTransceiver).ToList();
    }

    /// <summary>
    /// Requests every Beacon object and parses each one with Beacon.CreateBeacon.
    /// </summary>
    public async Task<List<Beacon>> GetBeaconsAsync(CancellationToken ct = default) {
      const string request = @"<RemoteControl ProtocolVersion=""1.0""><Get><Job><Objects><Object Type=""Beacon""/></Objects></Job></Get></RemoteControl>";

      return (await SendMessageAndGetReplyAsync(request, ct)).GetResponseObjects().Select(Beacon.CreateBeacon).ToList();
    }

    /// <summary>
    /// No UID is sent, so the returned beacon from the first response object carries whatever UID
    /// the device assigned. TelegramIndex is always 1, and the update rate is sent as whole
    /// seconds.
    /// </summary>
    public async Task<Beacon> AddBeaconAsync(IUsblSensor usblSensor, TimeSpan queryInterval, TrackingState state, CancellationToken ct = default) {
      var request = $@"<RemoteControl ProtocolVersion=""1.1""><Add><Job><Objects><Object Type=""Beacon""><Properties DeviceType=""{usblSensor.RangerTransponderType.ToRangerTypeString()}"" Address=""{usblSensor.Code}"" Interrogate=""{usblSensor.InterrogateChannel}"" Reply=""{usblSensor.ReplyChannel}"" State=""{state.ToFormatString()}"" UpdateRate=""{queryInterval.TotalSeconds:F0}"" TelegramIndex=""1""/></Object></Objects></Job></Add></RemoteControl>";

      return Beacon.CreateBeacon((await SendMessageAndGetReplyAsync(request, ct)).GetResponseObjects().First());
    }

    /// <summary>
    /// Returns the beacon parsed from the first object in the reply, without checking its UID
    /// against the one requested.
    /// </summary>
    public async Task<Beacon> RemoveBeaconAsync(string uid, CancellationToken ct = default) {
      var request = $@"<RemoteControl ProtocolVersion=""1.1""><Remove><Job><Objects><Object Type=""Beacon"" UID=""{SecurityElement.Escape(uid)}"" /></Objects></Job></Remove></RemoteControl>";

      return Beacon.CreateBeacon((await SendMessageAndGetReplyAsync(request, ct)).GetResponseObjects().First());
    }

    /// <summary>
    /// Each UID becomes its own Object element, and an empty sequence sends an empty Objects list.
    /// A reply without Objects gives an empty list. An object that fails to parse is written to
    /// Trace and skipped, and null results are dropped.
    /// </summary>
    public async Task<List<Beacon>> RemoveBeaconsAsync(IEnumerable<string> uids, CancellationToken ct = default) {
      var request = new StringBuilder(@"<RemoteControl ProtocolVersion=""1.1""><Remove><Job><Objects>");
      foreach (var uid in uids) {
        request.Append($@"<Object Type=""Beacon""  UID=""{SecurityElement.Escape(uid)}""/>");
      }
      request.Append("</Objects></Job></Remove></RemoteControl>");

      var reply = await SendMessageAndGetReplyAsync(request.ToString(), ct);

      var beacons = new List<Beacon>();
      if (reply.Element("Objects") != null) {
        foreach (var objectElement in reply.Element("Objects").Elements("Object")) {
          try {
            var beacon = Beacon.CreateBeacon(objectElement);
            if (beacon != null) {
              beacons.Add(beacon);
            }
          }
          catch (Exception ex) {
            Trace.WriteLine(ex);
          }
        }
      }

      return beacons;
    }

    /// <summary>
    /// An Object with a type but no UID asks the device to remove every beacon. The reply is read
    /// with the same tolerant parsing as the multi-UID removal.
    /// </summary>
    public async Task<List<Beacon>> RemoveAllBeaconsAsync(CancellationToken ct = default) {
      const string request = @"<RemoteControl ProtocolVersion=""1.1""><Remove><Job><Objects><Object Type=""Beacon""/></Objects></Job></Remove></RemoteControl>";

      var reply = await SendMessageAndGetReplyAsync(request, ct);

      var beacons = new List<Beacon>();
      if (reply.Element("Objects") != null) {
        foreach (var objectElement in reply.Element("Objects").Elements("Object")) {
          try {
            var beacon = Beacon.CreateBeacon(objectElement);
            if (beacon != null) {
              beacons.Add(beacon);
            }
          }
          catch (Exception ex) {
            Trace.WriteLine(ex);
          }
        }
      }

      return beacons;
    }

    /// <summary>
    /// The formatted value is kept so the echoed attribute can be compared as a string; a missing
    /// attribute reads as null and throws InvalidResponseException.
    /// </summary>
    public async Task SetAcousticTrackingAsync(AcousticTracking value, CancellationToken ct = default) {
      var trackingValue = value.ToFormatString();
      var request       = $@"<RemoteControl ProtocolVersion=""1.0.5""><Set><Job AcousticTracking=""{trackingValue}""></Job></Set></RemoteControl>";

      var reply = await SendMessageAndGetReplyAsync(request, ct);
      if ((string)reply.Attribute("AcousticTracking") != trackingValue) {
        throw new InvalidResponseException(reply);
      }
    }
  }
}
