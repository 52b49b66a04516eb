/*
 * Exposes an NMEA device to the composition container through a factory, and implements that
 * device. Raw serial lines are framed on '\n' as ASCII, cleaned and validated, split into comma
 * fields and handed to the first configured decode strategy that matches. UpdateStrategies adds
 * and removes strategies, both for live edits and when a saved configuration is read back, and
 * keeps the device's data source tree and alarm service in step with the list. While a GSV
 * strategy is present, a combined strategy gathers GRS, GSA and GSV results and publishes on each
 * GGA, and two ribbon buttons open per-device status tools.
 */
namespace ElleVo.IO.NmeaInput
{
    #region Using Directives

    using System;
    using System.Collections.Generic;
    using System.ComponentModel.Composition;
    using System.Diagnostics;
    using System.Linq;
    using System.Text;
    using System.Windows;
    using System.Xml.Linq;
    using Caliburn.Micro;
    using Common;
    using Common.Extensions;
    using Common.Helpers;
    using Common.Interfaces;
    using Common.Time;
    using Framework;
    using Framework.LocalizedResources;
    using Framework.Results;
    using Framework.Services;
    using IODevice;
    using IODevice.IO;
    using IODevice.ViewModels;
    using Modules.Ribbon;
    using Modules.Ribbon.Models;
    using Models;
    using NavViewCore.Observations;
    using NavViewCore.Observations.DataSentences;
    using ResourceLibrary.Fonts;
    using ViewModels;
    using Views;

    #endregion

    // ReSharper disable once UnusedType.Global
    [Export(typeof(IDeviceFactory))]
    [DeviceMetadata(typeof(NmeaInput), "NMEA Input")]
    public class NmeaInputFactory : IDeviceFactory
    {
        #region IDeviceFactory Members

        /// <summary>
        /// Every call returns a new device with the given id and an empty strategy list;
        /// configuration is applied later through ConfigFromXElement or UpdateStrategies.
        /// </summary>
        public Device CreateDevice(Guid id)
        {
            return new NmeaInput(id);
        }

        #endregion
    }

    /// <summary>
    /// Per-instance state is the ordered strategy list, the optional combined strategy and the two
    /// ribbon buttons; the resource dictionary is static and shared by every instance.
    /// </summary>
    public class NmeaInput : Device
    {
        #region Fields

        /// <summary>
        /// Public and static, so one value is shared by all NmeaInput instances and can be
        /// reassigned from outside the class.
        /// </summary>
        public static NmeaMessageFormat NmeaInputMessageMask = (NmeaMessageFormat)0xfffff;
        /// <summary>
        /// Order matters: HandleReceivedDeviceData hands each line only to the first strategy in
        /// this list that matches it.
        /// </summary>
        readonly List<NmeaStrategy> decodeStrategies;
        /// <summary>
        /// Backing field for CombinedStrategy; assign through the property so the data source child
        /// is attached, and any previous instance detached and disposed.
        /// </summary>
        CombinedNmeaStrategy combinedStrategy;
        /// <summary>
        /// Null while the status button is not on the ribbon; AddGpsStatusButton creates it once
        /// and RemoveGpsStatusButton clears it.
        /// </summary>
        ButtonData gpsStatusButton;
        ButtonData? gpsSatStatusButton;
        /// <summary>
        /// Created on first access to Resources and then reused by every instance.
        /// </summary>
        static ResourceDictionary? resources = null;

        #endregion

        #region Construction

        public NmeaInput(Guid id) : base(id)
        {
            decodeStrategies = new List<NmeaStrategy>();
            Name = "NMEA Input";
            // The IO strategy id is derived from the device id and the text "IO", so it follows
            // the device id. Name is passed as a lambda, so a later rename is seen, and the
            // transport splits the serial stream into lines on '\n'.
            IoStrategy = new IoStrategy(GuidUtility.Create(id, "IO"), () => Name, () => new SerialIOChannel(),
                                        (io) => new AsciiDataTransport(io.StreamResource, '\n'), RawFileFormat.Ascii);
            gpsStatusButton = null;
        }

        #endregion

        #region Properties

        public IReadOnlyCollection<NmeaStrategy> DecodeStrategies => decodeStrategies;
        public override RawFileFormat SupportedRawFileFormats => (RawFileFormat)0x1e;

        #endregion

        #region Methods

        public override void AddAlarms(ICommonAlarmService service)
        {
            base.AddAlarms(service);
            // The embedded alarm is an error for as long as DecodeStatus.ValidityStatus is
            // nonzero, and its unique name combines the data source id with the current Name.
            service.AddEmbedded(new EmbeddedAlarmConfig(UniqueName.CreateForNamespace(DataSource.Id, Name), () => DecodeStatus.ValidityStatus != 0,
                                                        new EmbeddedAlarmResult(AlarmLevel.Error, "Error"), DataSource.Id));
        }

        public override void RemoveAlarms(ICommonAlarmService service)
        {
            base.RemoveAlarms(service);
            service.RemoveEmbedded(Id);
        }

        /// <summary>
        /// Null leaves the strategies unchanged, but an empty sequence removes every existing
        /// strategy, because each one is then left without a partner.
        /// </summary>
        public void UpdateStrategies(IEnumerable<NmeaStrategy>? items)
        {
            if (items == null)
            {
                return;
            }

            lock (decodeStrategies)
            {
                // The join pairs incoming and existing strategies by Id, and ToList materializes
                // the pairs before the list is changed inside the loop. Example: existing {A,B}
                // and incoming {B,C} give (null,A), which removes A; (B,B), which matches neither
                // case and keeps the existing B instance; and (C,null), which adds C.
                foreach ((var s, var t) in items.FullOuterJoin(decodeStrategies, (i, o) => i.Id == o.Id).ToList())
                {
                    switch (s)
                    {
                        case null when t != null:
                            // Runs first so that removing a GSV strategy also drops the combined
                            // strategy and a 1PPS strategy releases the serial adapter, before
                            // data source detach, alarm removal and disposal.
                            HandleRemoveStrategy(t);
                            decodeStrategies.Remove(t);
                            DataSource.RemoveChild(t.DataSource!);
                            t.RemoveAlarms(alarms);
                            t.Dispose();
                            break;
                        case not null when t == null:
                            // A strategy that HandleAddStrategy rejects is not added to the list,
                            // the data source tree or the alarms.
                            if (HandleAddStrategy(s))
                            {
                                DataSource.AddChild(s.DataSource!);
                                decodeStrategies.Add(s);
                                s.AddAlarms(alarms);
                            }
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Returns false only for a 1PPS strategy on a non-serial IO channel. Adding a GSV strategy
        /// builds the combined strategy before the GSV strategy itself joins the list.
        /// </summary>
        bool HandleAddStrategy(NmeaStrategy strategy)
        {
            switch (strategy)
            {
                case NmeaOnePpsStrategy pps:
                {
                    if (IoStrategy.IOChannel is SerialIOChannel ser)
                    {
                        // The 'as' cast gives null when the stream resource is not a
                        // SerialPortAdapter, and EnsureValid runs with whatever was assigned.
                        pps.SerialPortAdapter = ser.StreamResource as SerialPortAdapter;
                        pps.EnsureValid();
                        return true;
                    }

                    return false;
                }
                case NmeaGsvStrategy:
                    // Each GSV add replaces any existing combined strategy through the property
                    // setter, which disposes the previous one.
                    CreateCombinedStrategy();
                    break;
            }

            return true;
        }

        void HandleRemoveStrategy(NmeaStrategy strategy)
        {
            switch (strategy)
            {
                case NmeaOnePpsStrategy pps:
                {
                    if (IoStrategy.IOChannel is SerialIOChannel)
                    {
                        pps.SerialPortAdapter = null;
                    }

                    break;
                }
                case NmeaGsvStrategy:
                    // Clearing through the property detaches and disposes the combined strategy;
                    // the ribbon buttons stay until LoadWorkspace or UnloadWorkspace removes them.
                    CombinedStrategy = null;
                    break;
            }
        }

        /// <summary>
        /// True when no strategy is stale, including when the list is empty.
        /// </summary>
        bool CanIPetTheDog()
        {
            return decodeStrategies.All(i => !i.IsStale);
        }

        public override XElement ConfigToXElement(XElement config)
        {
            config.Add(new XAttribute("Version", "1.0"));
            var sstrats = new XElement("Messages");

            foreach (var strat in decodeStrategies)
            {
                // Strategies are written in list order, so reading the configuration back restores
                // the same decode priority.
                var sstrat = NmeaStrategySerializer.NmeaStrategyToXElement(strat);
                sstrats.Add(sstrat);
            }

            config.Add(sstrats);
            return config;
        }

        public override void ConfigFromXElement(XElement config)
        {
            // Without a Messages element the current strategies are left untouched.
            var messages = config.Element("Messages");
            if (messages != null)
            {
                var strategies = new List<NmeaStrategy>();
                // A failing element stops reading at that point, but the strategies already read
                // are still applied. UpdateStrategies then removes any existing strategy missing
                // from that partial list.
                try
                {
                    foreach (var xStrategy in messages.Elements())
                    {
                        var strategy = NmeaStrategySerializer.NmeaStrategyFromXElement(xStrategy, this);
                        strategies.Add(strategy);
                    }
                }
                catch (Exception)
                {
                    // Exceptions during deserialization can be safely ignored. We just won't do the old configuration
                }

                UpdateStrategies(strategies);
            }
        }

        void CreateCombinedStrategy()
        {
            CombinedStrategy = new CombinedNmeaStrategy(this);
            AddGpsStatusButton();
            AddGpsSatStatusButton();
        }

        public override void OnUnloaded()
        {
            base.OnUnloaded();
            // Disposes each strategy but leaves it in the list.
            decodeStrategies.ForEach(i => i.Dispose());
        }

        protected override void HandleReceivedDeviceData(RawDataReceivedEventArgs e)
        {
            try
            {
                // The whole received buffer is read as ASCII.
                var item = Encoding.ASCII.GetString(e.Data, 0, e.Data.Length);
                if (item.StartsWith("$,"))
                {
                    // Replace rewrites every "$," in the line, not only the leading one, so a line
                    // starting "$," is reduced to a normal "$" start.
                    item = item.Replace("$,", "$");
                }

                // An empty or null result from StartOfNmeaMessage is counted as a non-NMEA line.
                item = NmeaSentence.StartOfNmeaMessage(item);
                if (string.IsNullOrEmpty(item))
                {
                    DecodeStatus.UpdateErrors(TimeController.UtcFromSystem(e.SysTime), Name + " - Non-NMEA type message detected", e.ToString());
                    return;
                }

                // Trailing CR and LF are removed before the byte and checksum checks see the text.
                item = item.TrimEnd('\r', '\n');
                if (!NmeaSentence.CheckForInvalidBytes(item))
                {
                    DecodeStatus.UpdateErrors(TimeController.UtcFromSystem(e.SysTime), Name + " - Invalid bytes detected in message", e.ToString());
                    return;
                }

                if (!NmeaSentence.IsChecksumValid(item))
                {
                    DecodeStatus.UpdateErrors(TimeController.UtcFromSystem(e.SysTime), Name + " - Checksum for NMEA message failed", e.ToString());
                    return;
                }

                // The checksum suffix is dropped before splitting. Example:
                // "$GPGGA,123519,4807.038*47" gives args[0]="$GPGGA", args[1]="123519" and
                // args[2]="4807.038".
                var starIndex = item.IndexOf('*');
                var argsString = starIndex >= 0 ? item.Substring(0, starIndex) : item;
                var args = argsString.Split(',');

                // A header shorter than four characters, such as "$GP", is dropped without
                // touching the error counters.
                if (args.Length == 0 || args[0].Length < 4)
                {
                    return;
                }

                try
                {
                    // Only the first matching strategy is used, and the loop ends after it
                    // whatever the outcome. A failed decode skips the combined update and the
                    // sentence count, and the watchdog is petted only when no strategy is stale.
                    foreach (var strat in decodeStrategies)
                    {
                        if (!strat.IsMatch(args))
                        {
                            continue;
                        }

                        // The raw bytes are passed along with the split fields, so a strategy can
                        // keep the original line.
                        var result = strat.Decode(e.SysTime, args, e.Data);
                        if (!result)
                        {
                            break;
                        }

                        AddToCombined(e.SysTime, strat);
                        DecodeStatus.Sentences++;

                        if (CanIPetTheDog())
                        {
                            DecodeStatus.PetTheDog();
                            break;
                        }

                        break;
                    }
                }
                catch (Exception ex)
                {
                    // Exceptions from strategies are recorded with their message, while the outer
                    // catch discards anything else, including failures in the status updates
                    // themselves.
                    DecodeStatus.UpdateExceptions(TimeController.UtcFromSystem(e.SysTime), Name + " - " + ex.Message);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Does nothing without a combined strategy. GRS, GSA and GSV results are fed into it, and
        /// each decoded GGA calls Publish with whatever data arrived before it.
        /// </summary>
        void AddToCombined(TimeSpan systemTime, IAsciiSplitDecodeDataSentence strat)
        {
            if (CombinedStrategy == null)
            {
                return;
            }

            switch (strat)
            {
                case NmeaGrsStrategy grs:
                    CombinedStrategy.AddGrs(grs.NmeaGrs);
                    break;
                case NmeaGsaStrategy gsa:
                    CombinedStrategy.AddGsa(gsa.NmeaGsa);
                    break;
                case NmeaGsvStrategy gsv:
                    // GSV data is passed on only once FullGsv is set.
                    if (gsv.FullGsv != null)
                    {
                        CombinedStrategy.AddGsv(gsv.FullGsv);
                    }

                    break;
                case NmeaGgaStrategy gga:
                    CombinedStrategy.Publish(systemTime);
                    break;
            }
        }

        /// <summary>
        /// Buttons are shown when a combined strategy exists; otherwise both buttons are removed
        /// and any open status tools for this device are closed.
        /// </summary>
        public override void LoadWorkspace(bool loadingProject)
        {
            if (CombinedStrategy != null)
            {
                AddGpsStatusButton();
                AddGpsSatStatusButton();
            }
            else
            {
                RemoveGpsStatusButton();
                RemoveGpsStatusView();
                RemoveGpsSatStatusButton();
                RemoveGpsSatStatusView();
            }
        }

        /// <summary>
        /// Buttons are always removed; the tool views are closed only when the workspace, not the
        /// whole project, is unloading.
        /// </summary>
        public override void UnloadWorkspace(bool unloadingProject)
        {
            RemoveGpsStatusButton();
            RemoveGpsSatStatusButton();
            if (!unloadingProject)
            {
                RemoveGpsStatusView();
                RemoveGpsSatStatusView();
            }
        }

        /// <summary>
        /// The setter detaches and disposes a different previous instance before attaching the new
        /// one, and null simply clears it.
        /// </summary>
        internal CombinedNmeaStrategy? CombinedStrategy
        {
            get { return combinedStrategy; }
            set
            {
                if (combinedStrategy != value && combinedStrategy != null)
                {
                    DataSource.RemoveChild(combinedStrategy.DataSource!);
                    combinedStrategy.Dispose();
                }

                combinedStrategy = value!;
                if (combinedStrategy != null)
                {
                    DataSource.AddChild(combinedStrategy.DataSource!);
                }
            }
        }

        #region View Data

        public override ResourceDictionary Resources => resources ?? (resources = new Dictionary());
        public override DeviceViewModel CreateViewModel()
        {
            return new MainViewModel(this);
        }

        #region Gps Status

        /// <summary>
        /// The ribbon group is found or created, and the button is added only once; later calls
        /// just refresh the label so it follows a rename. Errors are traced rather than thrown.
        /// </summary>
        void AddGpsStatusButton()
        {
            try
            {
                var dataGroup = IoC.Get<IRibbon>().FindOrCreateGroup(Strings.View, LocalizedResources.Strings.GpsStatusLabel);
                if (gpsStatusButton == null)
                {
                    gpsStatusButton = new ButtonData
                                      {
                                          Label = $"{Name} Status",
                                          Command = new DelegateResultCommand(AddStatusView),
                                          SmallImageSource = new IconGraph().GetImageSource(),
                                          LargeImageSource = new IconGraph().GetImageSource(),
                                          ToolTipTitle = LocalizedResources.Strings.AddSatellitePlotLabel,
                                          ToolTipDescription = LocalizedResources.Strings.AddSatellitePlotToolTip,
                                          ToolTipImageSource = new IconGraph().GetImageSource()
                                      };
                    dataGroup.ControlDataCollection.Add(gpsStatusButton);
                }
                else if (!gpsStatusButton.Label.Equals($"{Name} Status"))
                {
                    gpsStatusButton.Label = $"{Name} Status";
                }
            }
            catch (Exception e)
            {
                Trace.WriteLine("Error adding GPS Status button: " + e.Message);
            }
        }

        void RemoveGpsStatusButton()
        {
            if (gpsStatusButton != null)
            {
                var ribbon = IoC.Get<IRibbon>();
                var gpsStatusGroup = ribbon.FindOrCreateGroup(Strings.View, LocalizedResources.Strings.GpsStatusLabel);
                if (gpsStatusGroup != null)
                {
                    var button = gpsStatusButton;
                    // Removal is queued on the UI dispatcher without waiting, and the local copy
                    // keeps the lambda's button after the field is cleared.
                    Application.Current.Dispatcher.InvokeWithoutBlocking(() => gpsStatusGroup.ControlDataCollection.Remove(button));
                    gpsStatusButton = null;
                }
            }
        }

        public void RemoveGpsStatusView()
        {
            var shell = IoC.Get<IShell>();
            if (shell?.ActiveItem != null)
            {
                // Only the first tool with exactly this type and this device's Id is closed.
                var tool = shell.ActiveItem.Tools.FirstOrDefault(i => i.GetType() == typeof(GpsStatusToolViewModel) && (i as GpsStatusToolViewModel).DeviceId == Id);
                tool?.TryClose();
            }
        }

        /// <summary>
        /// As an iterator, this runs only when the ribbon command executes; it brings an existing
        /// tool for this device to the front, or else creates one.
        /// </summary>
        IEnumerable<IResult> AddStatusView()
        {
            var view = IoC.Get<IShell>().ActiveItem.Tools.OfType<GpsStatusToolViewModel>()
                          .FirstOrDefault(i => i.DeviceId == Id); // We need to use DeviceId here because we don't know the name
            if (view != null)
            {
                yield return Show.Tool(view);
            }
            else
            {
                yield return Show.Tool(CreateStatusViewTool());
            }
        }

        GpsStatusToolViewModel CreateStatusViewTool()
        {
            // The new tool is bound to this device, and that binding is what the DeviceId lookups
            // later match against.
            return new GpsStatusToolViewModel { NmeaInputDevice = this };
        }

        #endregion

        #region Gps Satellite Status

        /// <summary>
        /// Same pattern as AddGpsStatusButton, but for the satellite status group, label and
        /// tooltip.
        /// </summary>
        void AddGpsSatStatusButton()
        {
            try
            {
                var dataGroup = IoC.Get<IRibbon>().FindOrCreateGroup(Strings.View, LocalizedResources.Strings.GpsSatStatusLabel);
                if (gpsSatStatusButton == null)
                {
                    gpsSatStatusButton = new ButtonData
                                         {
                                             Label = $"{Name} Sat Status",
                                             Command = new DelegateResultCommand(AddSatStatusView),
                                             SmallImageSource = new IconGraph().GetImageSource(),
                                             LargeImageSource = new IconGraph().GetImageSource(),
                                             ToolTipTitle = LocalizedResources.Strings.AddSatelliteDataLabel,
                                             ToolTipDescription = LocalizedResources.Strings.AddSatelliteDataToolTip,
                                             ToolTipImageSource = new IconGraph().GetImageSource()
                                         };
                    dataGroup.ControlDataCollection.Add(gpsSatStatusButton);
                }
                else if (!gpsSatStatusButton.Label.Equals($"{Name} Sat Status"))
                {
                    gpsSatStatusButton.Label = $"{Name} Sat Status";
                }
            }
            catch (Exception e)
            {
                Trace.WriteLine("Error adding GPS Satellite Status button: " + e.Message);
            }
        }

        void RemoveGpsSatStatusButton()
        {
            if (gpsSatStatusButton != null)
            {
                var ribbon = IoC.Get<IRibbon>();
                var gpsSatStatusGroup = ribbon.FindOrCreateGroup(Strings.View, LocalizedResources.Strings.GpsSatStatusLabel);
                if (gpsSatStatusGroup != null)
                {
                    var button = gpsSatStatusButton;
                    // Queued on the UI dispatcher as for the status button, with the button
                    // captured before the field is cleared.
                    Application.Current.Dispatcher.InvokeWithoutBlocking(() => gpsSatStatusGroup.ControlDataCollection.Remove(button));
                    gpsSatStatusButton = null;
                }
            }
        }

        public void RemoveGpsSatStatusView()
        {
            var shell = IoC.Get<IShell>();
            if (shell?.ActiveItem != null)
            {
                // Closes only the first satellite status tool belonging to this device.
                var tool = shell.ActiveItem.Tools.FirstOrDefault(i => i.GetType() == typeof(GpsSatelliteStatusToolViewModel) && (i as GpsSatelliteStatusToolViewModel).DeviceId == Id);
                tool?.TryClose();
            }
        }

        /// <summary>
        /// Reuses this device's open satellite status tool when there is one, otherwise shows a new
        /// one.
        /// </summary>
        IEnumerable<IResult> AddSatStatusView()
        {
            var view = IoC.Get<IShell>().ActiveItem.Tools.OfType<GpsSatelliteStatusToolViewModel>()
                          .FirstOrDefault(i => i.DeviceId == Id); // We need to use DeviceId here because we don't know the name
            if (view != null)
            {
                yield return Show.Tool(view);
            }
            else
            {
                yield return Show.Tool(CreateSatStatusViewTool());
            }
        }

        GpsSatelliteStatusToolViewModel CreateSatStatusViewTool()
        {
            return new GpsSatelliteStatusToolViewModel { NmeaInputDevice = this };
        }

        #endregion

        #endregion

        #endregion
    }
}
