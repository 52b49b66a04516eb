/*
 * Drives a device over a serial channel with multiplexed framing: each received frame is
 * checksum-checked, its header decoded, and its payload routed either to the pending text command
 * or to LodestarSystem. Writes and commands become unstarted tasks on a BlockingCollection that
 * one background loop, started in OnLoaded, runs in order, one at a time. The command path and the
 * receive path share currentRequest and an AutoResetEvent, and the request sets the event when its
 * reply ends. Command traffic is also logged through a queue that a one-second loop moves onto the
 * UI thread.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows;
using System.Xml.Linq;
using Caliburn.Micro;
using ElleVo.Framework;
using ElleVo.Framework.Framework;
using ElleVo.Framework.Services;
using ElleVo.IO.Lodestar.Models;
using ElleVo.IO.Lodestar.ViewModels;
using ElleVo.IODevice;
using ElleVo.IODevice.IO;
using ElleVo.IODevice.ViewModels;
using ElleVo.Modules.Ribbon;
using ElleVo.Modules.Ribbon.Models;
using ElleVo.ResourceLibrary.Fonts;
using ElleVo.Common;
using ElleVo.Common.Collections;
using ElleVo.Common.Extensions;
using ElleVo.Common.Helpers;
using ElleVo.Common.Interfaces;
using ElleVo.IO.Lodestar.Exceptions;
using System.Threading.Tasks;
using Application = System.Windows.Application;

namespace ElleVo.IO.Lodestar
{
    internal class Lodestar : Device, ILodestarIO, IHaveUI
    {
        /// <summary>
        /// Ticks every second from construction onward, calling ProcessLogItems to drain
        /// itemsToProcess.
        /// </summary>
        private readonly AsyncProcessingLoop periodicAsync;
        private readonly IShell shell;
        /// <summary>
        /// Created only in OnLoaded, so the send methods need OnLoaded to have run first; Unload
        /// completes it, which ends the consumer loop.
        /// </summary>
        private BlockingCollection<Task> taskQueue;
        private readonly AutoResetEvent waitHandle;
        /// <summary>
        /// Non-null only while a command waits for its reply; Decode feeds command-response frames
        /// into it and the command method clears it in its finally block.
        /// </summary>
        private CommandRequest currentRequest;

        private int messageRetries;
        private TimeSpan messageTimeout;
        /// <summary>
        /// Static, so every Lodestar instance shares the one lazily created dictionary.
        /// </summary>
        private static ResourceDictionary resources;
        private GroupData viewWindowsGroup;
        private ButtonData dashboardButton;
 public Lodestar( Guid id, IShell shell) : 
            base(id)
        {
            
            itemsToProcess = new FixedSizedConcurrentQueue<LogItem>(100);
            LogItems = new ObservableLinkedList<LogItem>();
            this.shell = shell;
            Name = "Lodestar INS";
            IoStrategy = new IoStrategy(GuidUtility.Create(id, "IO"),
                () => Name,
                () => new SerialIOChannel(),
                io => new MultiplexDataTransport(io.StreamResource),
                RawFileFormat.SentenceFormatMultiplex);
            // The setters clamp, retries to 1..5 and the timeout to 1..10 seconds; setting 8
            // retries stores 5.
            MessageRetries = 1;
            MessageTimeout = TimeSpan.FromSeconds(10);

            waitHandle = new AutoResetEvent(initialState: false);
            LodestarSystem = new LodestarSystem(DataSource,this);
            LodestarSystem.ConfigurationChanged += (sender, args) => NotifyConfigurationChanged();

            periodicAsync = new AsyncProcessingLoop()
            {
                Interval = TimeSpan.FromSeconds(1),
            };
            periodicAsync.Start(ProcessLogItems);
        }
        public override XElement ConfigToXElement(XElement config)
        {
            config.Add(new XAttribute("Version", "1.0"));
            config.Add(LodestarSystem.ToXElement("LodestarSystem"));
          
            return config;
        }

        public override void ConfigFromXElement(XElement element)
        {
            if (element == null )
                return ;
            try
            {
                // Any exception from reading the LodestarSystem element is swallowed, so a bad
                // configuration does not stop the caller's load.
                LodestarSystem.FromXElement(element.Element("LodestarSystem"));
            }
            catch ( Exception )
            {
            }
        }

        public override IEnumerable<IoStrategy> IoStrategies
        {
            get
            {
                yield return IoStrategy;
            }
        }

        public int MessageRetries
        {
            get => messageRetries;
            set => messageRetries = value.Clamp(1, 5);
        }

        public TimeSpan MessageTimeout
        {
            get => messageTimeout;
            set => messageTimeout = value.Clamp(TimeSpan.FromSeconds(1), TimeSpan.FromSeconds(10));
        }

         public LodestarSystem LodestarSystem { get; }

        public override ResourceDictionary Resources
        {
            get { return resources ?? (resources = new ResourceDictionary()); }
        }


        /// <summary>
        /// Builds a new MainViewModel on every read rather than caching one.
        /// </summary>
        public DeviceViewModel ViewModel { get { return new MainViewModel(this); }}
        
        public override DeviceViewModel CreateViewModel() { return new MainViewModel(this); }


         public override void Load()
        {
            base.Load();
        }

        public override void OnLoaded()
        {
            base.OnLoaded();

            // Create a processing queue and start processing as tasks are added
            taskQueue = new BlockingCollection<Task>();
            _ = Task.Run(() => ProcessTaskQueue());

            LodestarSystem.Initialize();
        }

        public override void Unload()
        {
            LodestarSystem.Cleanup();
            // Lets ProcessTaskQueue finish the tasks already added and then return; any later Add
            // throws InvalidOperationException.
            taskQueue.CompleteAdding();
            base.Unload();
        }

        protected override void HandleReceivedDeviceData(RawDataReceivedEventArgs e) 
        {
            try
            {
                // Skips the two leading bytes; the checksum spans Count-4 bytes from there, while
                // Decode gets Count-5, one byte fewer. For a 20-byte frame at offset 0 the
                // checksum covers bytes 2..17 and Decode reads bytes 2..16.
                if ( MultiplexDataTransport.ValidateCheckSum(data: e.Data, offset: e.Offset + 2, count: e.Count - 4) )
                {
                    // We don't need the start byte, the byte count, or the checksum
                    if ( Decode(sysTime: e.SysTime, messageBuffer: e.Data, offset: e.Offset + 2, count: e.Count - 5) )
                    {
                        // Counted only when the checksum passes and Decode returns true, and only
                        // then is PetTheDog called.
                        DecodeStatus.Sentences++;
                        DecodeStatus.LastDecodeSysTime = e.SysTime;
        
                        DecodeStatus.PetTheDog();
                    }
                }
                else
                {
                    DecodeStatus.Errors++;
                    System.Diagnostics.Trace.WriteLine(message: "Multiplexer checksum error");
                }
            }
            catch (Exception )
            {
                // An exception while handling a frame is counted, not rethrown, so reception goes
                // on with the next frame.
                DecodeStatus.Exceptions++;
                System.Diagnostics.Trace.WriteLine(message: $"Exception in Lodestar Handle Received Data");
            }
        }


        private bool Decode(TimeSpan sysTime, byte[] messageBuffer, int offset, int count)
        {
            // Parse the multiplexer header
            var currentOffset = offset;
            var currentCount = count;

        
             // Example header 0x85 0x10: channel = 2, messageId = 1, messageIdExt = (1 << 8) |
             // 0x10 = 272, and bit 7 is set, so a timestamp follows.
             var channel = (messageBuffer[offset] & 0b11000000) >> 6;
            var messageId = (messageBuffer[offset] & 0b111100) >> 2;

            var messageIdExt = ((messageBuffer[offset] & 0b000011) << 8) | messageBuffer[currentOffset + 1];


            // When the top bit of the first header byte is set, a six-byte uint48 timestamp
            // follows the two header bytes.
            bool timestampAdded = ( messageBuffer[currentOffset] >> 7 ) == 1;
            currentOffset += 2;
            currentCount -= 2;

            // Note, in this case we use the uint48 bit representation as the datetime


            
         
            TimeSpan? timestamp = null;
            if ( timestampAdded )
            {               
                timestamp = Utilities.ParseUint48TimeSpan(messageBuffer, currentOffset, currentCount);
                currentOffset += 6;
                currentCount -= 6;

            }

            // Zero only when the low two bits of the first byte and the whole second byte are
            // zero; such frames carry command reply text, decoded as UTF-8.
            if ( messageIdExt == 0 )
            {
                // We have a response to a command
                if ( currentRequest != null )
                {
                    currentRequest.AddResponse(System.Text.Encoding.UTF8.GetString(messageBuffer, currentOffset, currentCount));
                }
                else
                {
                    System.Diagnostics.Trace.WriteLine("Received unexpected command response", "Lodestar");
                }
            }
            else
            {
                LodestarSystem.HandleAsyncMessage(sysTime , channel, messageId, messageIdExt, messageBuffer, currentOffset, currentCount, timestamp);
            }
            // Returns true for every frame that gets this far; failures show up only as exceptions
            // caught by the caller.
            return true;
        }

        private void ProcessTaskQueue()
        {
            foreach (var t in taskQueue.GetConsumingEnumerable())
            {
                // The tasks are created unstarted, so RunSynchronously runs each on this consumer
                // thread, one after another, in the order they were added.
                t.RunSynchronously();
            }
        }

        private bool SendMessage(byte[] buffer, int offset, int count)
        {
            try
            {
                // Any exception from the write becomes a false result; the command path ignores
                // this result and relies on its reply timeout instead.
                IoStrategy.WriteData(buffer, offset, count, false);
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Queues the write and returns at once, giving the caller no result.
        /// </summary>
        public void SendMessageNoReply(byte[] buffer, int offset, int count)
        {
            var t = new Task(() => SendMessage(buffer, offset, count));
            taskQueue.Add(t);

        }

        public Task<bool> SendMessageNoReplyAsync(byte[] buffer, int offset, int count)
        {
            var t = new Task<bool>(() => SendMessage(buffer, offset, count));
            taskQueue.Add(t);
            return t;
        }

        public Task<string>
            SendCommandAndGetReplyAsync(string message, TimeSpan? timeout = null,
                CancellationToken ct = default(CancellationToken))
        {
            // MessageRetries and MessageTimeout are read when the task runs, not when it is
            // queued; a timeout passed in is used as given, without clamping.
            var t = new Task<string>(() => SendCommandAndGetReplyAsync(message, MessageRetries, timeout ?? MessageTimeout, ct));
            // If ct is already canceled, Add throws OperationCanceledException and nothing is
            // queued.
            taskQueue.Add(t, ct);
            return t;
        }

        private string SendCommandAndGetReplyAsync(string message, int retries, TimeSpan timeout, CancellationToken ct)
        {
            
            // Refuses a second command while one still awaits its reply.
            if ( currentRequest != null )
            {
                throw new InvalidOperationException("Waiting for previous request.");
            }

            try
            {
                if ( retries < 1 )
                {
                    retries = 1;
                }
                var retryCount = 0;
                while (retryCount < retries)
                {
                    retryCount++;
                    // Clears any signal left over from a late reply to an earlier attempt before a
                    // fresh CommandRequest takes the shared handle.
                    waitHandle.Reset();
                    currentRequest = new CommandRequest(message, waitHandle);
                    // Add the outgoing message as a log item
                    AddLogItem(">" + message, category: "");
                    var msg = Encoding.ASCII.GetBytes(message);
                    var msgBuf = MultiplexDataTransport.ToMultiplexFormat(sid: 0, mid: 0, buffer: msg, offset: 0, count: msg.Length);
                    
                    SendMessage(msgBuf, offset: 0, count: msgBuf.Length);

                    // WaitAny returns 0 when the reply completed, 1 when ct was canceled, or
                    // WaitHandle.WaitTimeout when time ran out; with 2 retries and a 10-second
                    // timeout, a silent device is given up on after about 20 seconds.
                    var whenSet = WaitHandle.WaitAny(new WaitHandle[] { waitHandle, ct.WaitHandle }, timeout);
                    if ( whenSet == 0 )
                    {
                        var response = currentRequest.Response;
                         AddLogItem("<" + response, category: "");
                        if ( !currentRequest.IsOk )
                        {
                            // A reply whose closing line starts with "not" still ends the wait but
                            // raises NotOkResponseException carrying the collected text.
                            throw new NotOkResponseException(response);
                        }

                        return response;
                    }

                    if ( whenSet == 1 )
                    {
                        // The token's handle is signalled only on cancellation, so this throws
                        // OperationCanceledException.
                        ct.ThrowIfCancellationRequested();
                        break;
                    }

                    // Only the last attempt's timeout throws; earlier timeouts loop round and
                    // resend the same message.
                    if ( retryCount >= retries )
                    {
                        var notes = currentRequest.Notes;
                        if ( !String.IsNullOrEmpty(notes))
                        {
                            
                            // If the device's notes contain this prompt, a single raw ESC byte is
                            // sent without multiplex framing before the timeout is raised.
                            if ( notes.Contains("Press ESC to exit"))
                            {
                                //Tell them to cleanup
                                var d = new byte[]{0x01B};
                                SendMessage(d,0, d.Length);
                            }

                            throw new TimeoutException(currentRequest.Notes);
                        }
                        throw new TimeoutException(currentRequest.Notes);
                    }
                }

                throw new TimeoutException();
            }
            finally
            {
                // Do any cleanup we might need
                currentRequest = null;
            }
        }


        public override void LoadWorkspace(bool loadingProject)
        {
            // Does nothing when the device was created without a shell.
            if ( shell == null ) return;
            LoadUI(shell.Ribbon);
    
        }

        public override void UnloadWorkspace(bool unloadingProject)
        {
            if ( shell == null ) return;
            UnloadUI(shell.Ribbon);
        }

        public void LoadUI(IRibbon ribbon)
        {
            viewWindowsGroup = ribbon.FindOrCreateGroup(LocalizedResources.Strings.View,
                LocalizedResources.Strings.Windows, 0);

            
            // The Id joins the device Id with "Dashboard"; label and tooltip follow Name and are
            // refreshed by OnConfigurationChanged.
            dashboardButton = new ButtonData()
            {
                Command = new DelegateResultCommand(AddDashboardView),
                SmallImageSource = new IconRotate3Axes().GetImageSource(),
                LargeImageSource = new IconRotate3Axes().GetImageSource(),
                Id = Id + "Dashboard",
                Label =  this.Name,
                ToolTipTitle =  $"{ Name} Dashboard",
            };

            viewWindowsGroup.Add(dashboardButton);

               // Listen for changes in the device configuration
            this.ConfigurationChanged += OnConfigurationChanged;
        }

 

        /// <summary>
        /// Expects LoadUI to have run, since it uses the group and button that LoadUI stored.
        /// </summary>
        public void UnloadUI(IRibbon ribbon)
        {
              this.ConfigurationChanged -= OnConfigurationChanged;
              viewWindowsGroup.Remove(dashboardButton);
        }

        private void OnConfigurationChanged(object sender, EventArgs e)
        {
           
 
            if (dashboardButton != null)
            {
                dashboardButton.Label = Name;
                dashboardButton.ToolTipTitle = $"{ Name} Dashboard";
            }          
        }
        private IEnumerable<IResult> AddDashboardView()
        {
            // Opens a DashboardViewModel tool and hands it this device.
            yield return Framework.Results.Show.Tool<DashboardViewModel>(null, vm =>
            {
                vm.Lodestar = this;
            });
        }


        /// <summary>
        /// Stamps the item with UTC time and queues it for the one-second loop; any failure is
        /// ignored, so logging never interrupts a command.
        /// </summary>
        public void AddLogItem(string message, string category = "")
        {
            try
            {
                var logItem = new LogItem(DateTime.UtcNow, category, message);
                itemsToProcess.Enqueue(logItem);
            }
            catch (Exception )
            {
                //ignored
            }
        }

        public ObservableLinkedList<LogItem> LogItems { get;  }

        /// <summary>
        /// Upper bound on the entries kept in LogItems.
        /// </summary>
        const int MaxSize = 250;
        private readonly ConcurrentQueue<LogItem> itemsToProcess;

        private Task ProcessLogItems()
        {
            try
            {
               
                // Drains everything queued so far into one batch, so about a second of log lines
                // reaches the UI in one dispatcher call.
                var logItems = new List<LogItem>();
                while (true)
                {
                    if (!itemsToProcess.TryDequeue(out var item))
                    {
                        break;
                    }
                    logItems.Add(item); 
                }
               UpdateUi(logItems);
            }
            catch 
            {
                // ignored
            }
            return Task.CompletedTask;
        }

        private void UpdateUi(IReadOnlyList<LogItem> items)
        {
            if ( !items.Any() )
            {
                return;
            }
            Application app = Application.Current;
            // With no WPF Application running, the batch already dequeued is dropped.
            if (app == null)
            {
                return;
            }

            app.Dispatcher.InvokeWithoutBlocking(() =>
            {
                try
                {
                    foreach (var item in items)
                    {
                        // Newest first: each item goes to the front and the oldest are removed
                        // from the end until 250 remain, so adding 3 items to a full list drops
                        // the 3 oldest.
                        LogItems.AddFirst(item); //new = 0
                        
                        while ( LogItems.Count > MaxSize)
                        {
                            LogItems.PopLast();
                        }
                    }    
                }
                catch
                {
                    // ignored
                }
            } );
        }
    }
}
