/*
 * Coordinates the aiding side of a Lodestar system: it owns the aiding configuration and four
 * sub-components (position aiding switching, elevation aiding, SVS aiding and ZDA output). It
 * hands each sub-component its section of the config and drives their Initialize and Cleanup in a
 * fixed order. Every outgoing message sent through it is also recorded as a LogItem on a queue,
 * which a one-second loop drains onto the WPF dispatcher into LogItems, newest first and capped at
 * MaxSize. InitializeAiding sends the INS defaults once, resets velocity aiding and runs each
 * sub-component's aiding setup when aiding is enabled. It then always requests the status and
 * observation logs.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Xml.Linq;
using ElleVo.Common;
using ElleVo.Common.Collections;
using ElleVo.Common.Extensions;
using ElleVo.Common.Time;

namespace ElleVo.IO.Lodestar.Models
{
    internal class LodestarAiding
    {
        /// <summary>
        /// Loop that calls ProcessLogItems once a second; it is started in the constructor, so
        /// logging works before Initialize is ever called.
        /// </summary>
        private readonly AsyncProcessingLoop periodicAsync;
        /// <summary>
        /// Any thread writes to this queue through AddLogItem, and only ProcessLogItems reads from
        /// it; the queue is created with a size of 100.
        /// </summary>
        private readonly ConcurrentQueue<LogItem> itemsToProcess = new FixedSizedConcurrentQueue<LogItem>(100);
        /// <summary>
        /// Upper bound on LogItems; once a batch pushes the count past this, the oldest entries are
        /// popped from the tail.
        /// </summary>
        private const int MaxSize = 250;

        /// <summary>
        /// Sub-components receive this instance so they can reach LodestarSystem and send messages
        /// that get logged; Config starts at its disabled defaults until UpdateConfig or
        /// FromXElement changes it.
        /// </summary>
        public LodestarAiding(LodestarSystem lodestarSystem)
        {
            LodestarSystem = lodestarSystem;
            Config = new LodestarAidingConfig();

            PositionAidingSwitching = new PositionAidingSwitching(this);
            ElevationAiding = new ElevationAiding(this);
            SvsAiding = new SvsAiding(this);
            ZdaOutput = new ZdaOutput(this);

            periodicAsync = new AsyncProcessingLoop { Interval = TimeSpan.FromSeconds(1) };
            periodicAsync.Start(ProcessLogItems, CancellationToken.None);
        }

        /// <summary>
        /// Only Config is persisted; nothing about the sub-components' runtime state is written.
        /// </summary>
        public XElement ToXElement(XName name)
        {
            return new XElement(name,
                new[]
                {
                    Config.ToXElement("Config"),
                }
            );
        }

        /// <summary>
        /// A null element leaves Config untouched. Values are loaded into Config in place without
        /// calling UpdateConfig, so sub-components only receive them on the next Initialize or
        /// UpdateConfig.
        /// </summary>
        public void FromXElement(XElement element)
        {
            if (element == null)
            {
                return;
            }

            Config.FromXElement(element.Element("Config"));
        }

        public LodestarSystem LodestarSystem { get; }

        public LodestarAidingConfig Config { get; private set; }

        public PositionAidingSwitching PositionAidingSwitching { get; }

        public ElevationAiding ElevationAiding { get; }

        public SvsAiding SvsAiding { get; }

        public ZdaOutput ZdaOutput { get; }

        /// <summary>
        /// Cleanup runs first so re-initializing stops the running ZDA loop before it is started
        /// again. UpdateConfig comes after the sub-components are initialized and before ZdaOutput
        /// starts, so the first ZDA tick already sees the current config.
        /// </summary>
        public void Initialize()
        {
            Cleanup();
            PositionAidingSwitching.Initialize();
            ElevationAiding.Initialize();
            SvsAiding.Initialize();

            UpdateConfig(Config);
            ZdaOutput.Initialize();
        }

        public void Cleanup()
        {
            PositionAidingSwitching.Cleanup();
            ElevationAiding.Cleanup();
            SvsAiding.Cleanup();
            ZdaOutput.Cleanup();
        }

        /// <summary>
        /// A null config is ignored. When IsEnabled is false, the sub-components keep whatever
        /// config they had before and only the stored copy changes. Storing a copy keeps later
        /// edits to the caller's object from leaking into Config, and listeners are notified only
        /// after the new copy is in place.
        /// </summary>
        public void UpdateConfig(LodestarAidingConfig config)
        {
            if (config == null)
            {
                return;
            }

            if (config.IsEnabled)
            {
                PositionAidingSwitching.UpdateConfig(config.SwitchingConfig);
                ElevationAiding.UpdateConfig(config.ElevationAidingConfig);
                ZdaOutput.UpdateConfig(config.ZdaOutputConfig);
                SvsAiding.UpdateConfig(config.SvsAidingConfig);
            }

            Config = new LodestarAidingConfig(config);
            LodestarSystem.NotifyConfigurationChanged();
        }

        /// <summary>
        /// The readable messageString is logged, not the raw bytes, and it is queued before the
        /// bytes are sent.
        /// </summary>
        public void SendMessageNoReply(byte[] buffer, int offset, int count, string messageString)
        {
            AddLogItem(messageString);
            LodestarSystem.LodestarIO.SendMessageNoReply(buffer, offset, count);
        }

        public Task<bool> SendMessageNoReplyAsync(byte[] buffer, int offset, int count, string messageString)
        {
            AddLogItem(messageString);
            return LodestarSystem.LodestarIO.SendMessageNoReplyAsync(buffer, offset, count);
        }

        /// <summary>
        /// Any failure while building or queuing the item is swallowed, so logging can never break
        /// the send that called it.
        /// </summary>
        public void AddLogItem(string message, string category = "")
        {
            try
            {
                LogItem logItem = new LogItem(TimeController.UtcNow, category, message);
                itemsToProcess.Enqueue(logItem);
            }
            catch (Exception)
            { }
        }

        public ObservableLinkedList<LogItem> LogItems { get; } = new ObservableLinkedList<LogItem>();

        /// <summary>
        /// Drains everything queued at this tick into one batch, so the UI gets at most one
        /// dispatcher call per second. Errors are swallowed and the method always returns a
        /// completed task, so the loop keeps running.
        /// </summary>
        private Task ProcessLogItems()
        {
            try
            {
                var newItems = new List<LogItem>();
                while (itemsToProcess.TryDequeue(out var newItem))
                {
                    newItems.Add(newItem);
                }

                UpdateUi(newItems);
            }
            catch
            {
                // Ignored because we're just processing UI updates here
            }

            return Task.CompletedTask;
        }

        /// <summary>
        /// Empty batches skip the dispatcher entirely. Without a current Application the batch is
        /// dropped. LogItems is only changed inside the dispatcher callback.
        /// </summary>
        private void UpdateUi(IReadOnlyList<LogItem> items)
        {
            if (!items.Any())
            {
                return;
            }

            var application = Application.Current;
            if (application == null)
            {
                return;
            }

            application.Dispatcher.InvokeWithoutBlocking(() =>
            {
                try
                {
                    foreach (var item in items)
                    {
                        // Each item goes to the head, so the newest entry is first. With 250
                        // entries already present, a batch of 10 pops one tail entry after each
                        // add, and the count stays at 250.
                        LogItems.AddFirst(item);
                        while (LogItems.Count > MaxSize)
                        {
                            LogItems.PopLast();
                        }
                    }
                }
                catch
                {
                    // Ignored because we're just processing UI updates here
                }
            });
        }

        /// <summary>
        /// Set before any command is sent and never reset, so the defaults are attempted only once
        /// per instance, even if that attempt fails.
        /// </summary>
        private bool sentConfig;
        private async Task ConfigureINS()
        {
            if (sentConfig)
            {
                // Only need to do this once...we must set it on start up since we don't
                // know what the ini may contain
                return;
            }

            sentConfig = true;

            // Commands go out one after another, each awaited. The first one that throws skips all
            // the remaining commands and only leaves a trace line.
            try
            {
                // Default INS Aiding Sources Config
                await LodestarSystem.LodestarIO.SendCommandAndGetReplyAsync("INS SUSBL KFHPOS 0.0 0");
                await LodestarSystem.LodestarIO.SendCommandAndGetReplyAsync("INS SUSBL KFQMIN 0.0 0");
                await LodestarSystem.LodestarIO.SendCommandAndGetReplyAsync("INS SUSBL USEVERTICAL 0");

                await LodestarSystem.LodestarIO.SendCommandAndGetReplyAsync("INS GPS KFHPOS 0.0 0");
                await LodestarSystem.LodestarIO.SendCommandAndGetReplyAsync("INS GPS KFVPOS 0.0");
                await LodestarSystem.LodestarIO.SendCommandAndGetReplyAsync("INS GPS HDOPMAX 5.0");
                await LodestarSystem.LodestarIO.SendCommandAndGetReplyAsync("INS GPS USEVERTICAL 0");
                await LodestarSystem.LodestarIO.SendCommandAndGetReplyAsync("INS GPS ENHANCED 0");


                await LodestarSystem.LodestarIO.SendCommandAndGetReplyAsync("INS XPOS KFHPOS 0.0 0");
                await LodestarSystem.LodestarIO.SendCommandAndGetReplyAsync("INS XPOS KFVPOS 0.0");
                await LodestarSystem.LodestarIO.SendCommandAndGetReplyAsync("INS XPOS USEVERTICAL 0");
            }
            catch
            {
                Trace.WriteLine("Error setting INS Defaults");
            }
        }

        /// <summary>
        /// The order is INS defaults, then velocity aiding, then the sub-components' aiding setup
        /// only when enabled, then the log requests, which always run. The 30-second timeout is
        /// used only for the log message request.
        /// </summary>
        public async Task InitializeAiding()
        {
            var timeout = TimeSpan.FromSeconds(30);

            await ConfigureINS();

            Trace.WriteLine("Initialize Aiding - setup Velocity Aiding");
            await SetupVelocityAiding();

            if (Config.IsEnabled)
            {
                // Position aiding switching sends its own commands
                await PositionAidingSwitching.InitializeAidingAsync();

                // Setup Elevation Aiding source if we are enabled
                await ElevationAiding.InitializeAidingAsync();

                // Setup SVS Aiding source if we are enabled
                await SvsAiding.InitializeAidingAsync();
            }

            // Always enable the OBX messages so that the imaging application will work no matter what the config is
            Trace.WriteLine("INitialize Aiding - setup OBS output logs");
            await SetupSystemMessagesAsync(timeout);
        }

        /// <summary>
        /// ZUPT and DVL are both removed before Config is checked, so disabling aiding or switching
        /// the option never leaves the old source active. After that, only the selected source is
        /// added; Off adds none.
        /// </summary>
        private async Task SetupVelocityAiding()
        {
            // Make sure ZUPT is not enabled
            await RemoveInsAidingSourceAsync("ZUPT");
            await RemoveInsAidingSourceAsync("DVL");

            if (!Config.IsEnabled)
            {
                return;
            }

            switch (Config.VelocityAidingOption)
            {
                case VelocityAidingOption.Off:
                    break;
                case VelocityAidingOption.DVL:
                    await AddInsAidingSourceAsync("DVL");
                    break;
                case VelocityAidingOption.ZUPT:
                    await AddInsAidingSourceAsync("ZUPT");
                    break;
            }
        }

        /// <summary>
        /// LNAVUTC is requested from the AHRS source at a rate of 1.0. All the listed log names are
        /// then sent in a single request that uses the optional timeout.
        /// </summary>
        private async Task SetupSystemMessagesAsync(TimeSpan? timeout = null)
        {
            // Set the rate of these messages to 1 second to reduce network traffic for status
            await LodestarSystem.Config.PortManager.AddMultiplexOutputMessageAsync("LNAVUTC", 1.0, ElleVo.IO.Lodestar.Config.MessageSource.AHRS);

            var logArguments = new List<string>
            {
                "SVS",
                "DVL",
                "TMS",
                "ALARM",
                "TXT",
                "SETTINGS",
                "OINSCOR",
                // Log obs strings so we can see our statistics

                "OBSTZMD",

                "OBSTVUSBL",
                "OBSTGPSPOS",
                "OBSTGPSVEL",
                "OBSTSUSBL",
                "OBSTXPOS",
                "OBSTPDEPTH",
                "OBSTSVS",
                "OBSTDVL",
                "OBSTLBL",
                "OBSTZUPT"
            };
            await LodestarSystem.Config.PortManager.AddMultiplexLogMessageAsync(logArguments.ToArray(), timeout);
        }

        /// <summary>
        /// Nothing is sent if the INS config already lists the source, although the trace line is
        /// still written.
        /// </summary>
        public async Task AddInsAidingSourceAsync(string sourceName)
        {
            Trace.WriteLine("Adding INS Aiding Source: " + sourceName);
            var currentSources = LodestarSystem.Config.Ins.Config.AidingSources;
            if (currentSources.Contains(sourceName))
            {
                return;
            }

            await LodestarSystem.Config.Ins.AddAidingSourceAsync(sourceName);

        }

        /// <summary>
        /// Checks only the locally held INS config list; no command is sent to the device.
        /// </summary>
        public bool HasAidingSource(string sourceName)
        {
            var currentSources = LodestarSystem.Config.Ins.Config.AidingSources;
            return currentSources.Contains(sourceName);
        }

        /// <summary>
        /// Removal is skipped when the source is not listed, so calling this for an absent source
        /// sends no command.
        /// </summary>
        public async Task RemoveInsAidingSourceAsync(string sourceName)
        {
            var currentSources = LodestarSystem.Config.Ins.Config.AidingSources;
            if (!currentSources.Contains(sourceName))
            {
                return;
            }

            await LodestarSystem.Config.Ins.RemoveAidingSourceAsync(sourceName);

        }
    }
}
