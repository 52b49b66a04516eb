/*
 * Implements the TELVALOR Hypermag device: a UDP channel, split into ASCII lines ending in '\n',
 * feeds HandleReceivedDeviceData. That method checks the NMEA checksum, strips the framing and
 * sends HMDAT, HMCOM and HMSTK sentences to three decode strategies whose data sources sit under
 * the device's own. The HypermagConfig carries the sensor count, and both loading from XML and
 * calling UpdateConfig push it into every strategy through ApplyConfig. Control commands are ASCII
 * lines written straight to the IO strategy. While the workspace is loaded, a ribbon group offers
 * a control widget and confirmed begin and end compensation commands.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using System.Windows.Threading;
using System.Xml.Linq;
using Caliburn.Micro;
using ElleVo.Common.Commands;
using ElleVo.Common.Helpers;
using ElleVo.Common.Interfaces;
using ElleVo.Common.Time;
using ElleVo.Framework;
using ElleVo.Framework.LocalizedResources;
using ElleVo.Framework.Results;
using ElleVo.Framework.Services;
using ElleVo.IODevice;
using ElleVo.IODevice.IO;
using ElleVo.IODevice.ViewModels;
using ElleVo.IO.Telvalor.Hypermag.Models;
using ElleVo.Modules.Ribbon.Models;
using ElleVo.NavViewCore.Observations;
using ElleVo.ResourceLibrary.fa;
using MessageBox = ElleVo.Framework.MessageBox;
using MessageBoxButton = ElleVo.Framework.MessageBoxButton;
using MessageBoxImage = ElleVo.Framework.MessageBoxImage;
using MessageBoxResult = ElleVo.Framework.MessageBoxResult;
namespace ElleVo.IO.Telvalor.Hypermag
{
    /// <summary>
    /// MEF exports this factory so the device list can offer an "TELVALOR Hypermag" entry, which is
    /// created through CreateDevice.
    /// </summary>
    [Export(typeof(IDeviceFactory))]
    [DeviceMetadata(typeof(HypermagDevice), "TELVALOR Hypermag")]
    public class HypermagFactory : IDeviceFactory
    {
        /// <summary>
        /// Each call builds a new device with the given id, and the factory keeps no state of its
        /// own.
        /// </summary>
        public Device CreateDevice(Guid id) => new HypermagDevice(id);
    }

    /// <summary>
    /// ILayoutItemFactory lets a saved layout recreate this device's widget through
    /// CreateLayoutItem.
    /// </summary>
    internal class HypermagDevice : Device, ITelvalorControl, IUniqueName, ILayoutItemFactory
    {
        /// <summary>
        /// Holds the ribbon group that AddToRibbon created; null means no group is present, and
        /// this is what stops the group from being added or removed twice.
        /// </summary>
        private GroupData _hypermagGroup;
        public HypermagConfig Config { get; private set; }
        public HmdatDecodeStrategy HmdatDecodeStrategy { get; }
        public HmcomDecodeStrategy HmcomDecodeStrategy { get; }
        public HmstkDecodeStrategy HmstkDecodeStrategy { get; }

        public HypermagDevice(Guid id)
            : base(id)
        {
            Name = "Hypermag";
            // The IO id comes from the device id and the text "IO". The name is passed as a
            // delegate, so its current value is read each time it is needed rather than once here.
            IoStrategy = new IoStrategy(GuidUtility.Create(id, "IO"), () => Name, () => new UdpIOChannel(),
                io => new AsciiDataTransport(io.StreamResource, '\n'), RawFileFormat.Telvalor);

            Config = new HypermagConfig();

            // All three strategies start with the default sensor count, and a loaded or updated
            // config later resizes them through ApplyConfig.
            HmdatDecodeStrategy = new HmdatDecodeStrategy(this, Config.NumSensors);
            HmcomDecodeStrategy = new HmcomDecodeStrategy(this, Config.NumSensors);
            HmstkDecodeStrategy = new HmstkDecodeStrategy(this, Config.NumSensors);

            // Adding the strategies' sources as children puts their decoded data under this
            // device's data source.
            DataSource.AddChild(HmdatDecodeStrategy.DataSource);
            DataSource.AddChild(HmcomDecodeStrategy.DataSource);
            DataSource.AddChild(HmstkDecodeStrategy.DataSource);
        }

        public override XElement ConfigToXElement(XElement config)
        {
            // Saved under a child element named HypermagConfig, which is the name
            // ConfigFromXElement looks up when loading.
            config.Add(Config.ToXElement("HypermagConfig"));
            return config;
        }

        public override void ConfigFromXElement(XElement element)
        {
            // A null element leaves the current config and the strategies unchanged.
            if (element == null) return;

            // Config is read in place, and ApplyConfig then sends the possibly changed sensor
            // count to the strategies.
            Config.FromXElement(element.Element("HypermagConfig"));
            ApplyConfig(Config);
        }

        public override void LoadWorkspace(bool loadingProject)
        {
            base.LoadWorkspace(loadingProject);
            // Ribbon items are added after the base workspace load and removed after the base
            // unload.
            AddToRibbon();
        }

        public override void UnloadWorkspace(bool unloadingProject)
        {
            base.UnloadWorkspace(unloadingProject);
            RemoveFromRibbon();
        }

        public void UpdateConfig(HypermagConfig config)
        {
            // A null config, or one equal to the current one, is ignored, so an unchanged dialog
            // neither resizes the strategies nor raises a change notification.
            if (config == null || Config.Equals(config)) return;

            // The strategies are resized first, and then Config is replaced with a new instance
            // built from the argument.
            ApplyConfig(config);
            Config = new HypermagConfig(config);

            // The ribbon label is refreshed only while the group exists.
            if (_hypermagGroup != null)
                _hypermagGroup.Label = Name;

            NotifyConfigurationChanged();
        }

        private void ApplyConfig(HypermagConfig config)
        {
            HmdatDecodeStrategy.UpdateSensorCount(config.NumSensors);
            HmcomDecodeStrategy.UpdateSensorCount(config.NumSensors);
            HmstkDecodeStrategy.UpdateSensorCount(config.NumSensors);
        }

        protected override void HandleReceivedDeviceData(RawDataReceivedEventArgs e)
        {
            try
            {
                // The whole received line is read as ASCII, and its checksum is checked on this
                // raw text before any framing is removed.
                var str = Encoding.ASCII.GetString(e.Data, e.Offset, e.Count);
                if (!NmeaSentence.IsChecksumValid(str))
                {
                    // A line that fails the checksum is logged as a decode error and is not
                    // counted as a sentence.
                    DecodeStatus.UpdateErrors(TimeController.UtcFromSystem(e.SysTime), $"{Name} - Checksum for NMEA message failed", $"{e}");
                    return;
                }

                // For example, "$HMDAT,1,2*hh\r\n" becomes "HMDAT,1,2", and its first
                // comma-separated field chooses the strategy.
                str = str.TrimStart('$');
                str = str.TrimEnd('\r', '\n');
                if (str.Contains("*"))
                {
                    var index = str.IndexOf('*');
                    str = str.Substring(0, index);
                }

                var segments = str.Split(',');
                bool messageDecoded;
                switch (segments[0])
                {
                    case "HMDAT":
                        messageDecoded = HmdatDecodeStrategy.Decode(e.SysTime, segments);
                        break;
                    case "HMCOM":
                        messageDecoded = HmcomDecodeStrategy.Decode(e.SysTime, segments);
                        break;
                    case "HMSTK":
                        messageDecoded = HmstkDecodeStrategy.Decode(e.SysTime, segments);
                        break;
                    default:
                        // An unknown prefix throws, and the catch below records it as a decode
                        // exception, so the error stays inside the receive path.
                        throw new ArgumentException("Hypermag input message has invalid prefix: " + segments[0]);
                }

                // When a strategy returns false, the sentence count, the last decode time and
                // PetTheDog are all left untouched.
                if (!messageDecoded)
                    return; // don't count this as a valid message

                DecodeStatus.Sentences++;
                DecodeStatus.LastDecodeSysTime = e.SysTime;
                DecodeStatus.PetTheDog();
            }
            catch (Exception ex)
            {
                // Any exception from parsing or decoding is recorded with the line's receive time,
                // and the lines that follow are still handled.
                DecodeStatus.UpdateExceptions(TimeController.UtcFromSystem(e.SysTime), ex.Message);
            }
        }

        public override ResourceDictionary Resources => null;

        public override DeviceViewModel CreateViewModel() => new ViewModels.MainViewModel(this);

        public Task SendSaveAsync()
        {
            // The save, reset, stop and restart commands are ASCII lines followed by a blank line.
            // The write call is made synchronously, so the returned task is always already
            // complete.
            var cmd = Encoding.ASCII.GetBytes("TELVALOR,save\r\n\r\n");
            IoStrategy.WriteData(cmd, 0, cmd.Length, false);
            return Task.CompletedTask;
        }

        public Task SendResetAsync()
        {
            var cmd = Encoding.ASCII.GetBytes("TELVALOR,reset\r\n\r\n");
            IoStrategy.WriteData(cmd, 0, cmd.Length, false);
            return Task.CompletedTask;
        }

        public Task SendStopAsync()
        {
            var cmd = Encoding.ASCII.GetBytes("TELVALOR,stop\r\n\r\n");
            IoStrategy.WriteData(cmd, 0, cmd.Length, false);
            return Task.CompletedTask;
        }

        public Task SendRestartAsync()
        {
            var cmd = Encoding.ASCII.GetBytes("TELVALOR,restart\r\n\r\n");
            IoStrategy.WriteData(cmd, 0, cmd.Length, false);
            return Task.CompletedTask;
        }

        public Task SendBeginCompAsync(string suffix)
        {
            // A suffix is dropped if it is longer than 8 characters or holds anything other than
            // letters and digits, and BeginComp is then sent with an empty last field; for
            // example, "L12" is sent but "L-12" is not.
            bool validSuffix = suffix.Length <= 8 && suffix.All(char.IsLetterOrDigit);
            var cmd = Encoding.ASCII.GetBytes(
                "$POFG,Cmd,BeginComp," + (validSuffix ? suffix : string.Empty) + "\r\n");
            IoStrategy.WriteData(cmd, 0, cmd.Length, false);
            // Raising both Can properties makes bound controls check again whether the channel is
            // open.
            NotifyOfPropertyChange(nameof(CanBeginCompensation));
            NotifyOfPropertyChange(nameof(CanEndCompensation));
            return Task.CompletedTask;
        }

        /// <summary>
        /// Both compensation commands are enabled whenever the IO channel is open, and neither one
        /// tracks whether compensation is already running.
        /// </summary>
        public bool CanBeginCompensation => IoStrategy.IOChannel.IsOpen;

        public Task SendEndCompAsync()
        {
            var cmd = Encoding.ASCII.GetBytes("$POFG,Cmd,EndComp\r\n");
            IoStrategy.WriteData(cmd, 0, cmd.Length, false);
            NotifyOfPropertyChange(nameof(CanBeginCompensation));
            NotifyOfPropertyChange(nameof(CanEndCompensation));
            return Task.CompletedTask;
        }

        public bool CanEndCompensation => IoStrategy.IOChannel.IsOpen;

        public Task SendNewDataFileAsync(string lineNumber = null, string lineTag = null)
        {
            // A missing argument becomes an empty field, so the line always keeps both commas;
            // with no arguments it is "$POFG,Cmd,NewFile,,\r\n".
            var cmd = Encoding.ASCII.GetBytes(
                "$POFG,Cmd,NewFile," + 
                (lineNumber ?? string.Empty) + "," + 
                (lineTag    ?? string.Empty) + "\r\n");
            IoStrategy.WriteData(cmd, 0, cmd.Length, false);
            return Task.CompletedTask;
        }

        public Task SendNewLoggingPathAsync(string path)
        {
            // Invalid path characters are replaced with '_', and the result is passed through
            // Truncate with a limit of 255 before it is sent.
            var validPath = FileHelpers.MakeValidPath(path, '_');
            var cmd = Encoding.ASCII.GetBytes(
                "$POFG,Cmd,NewPath," + FileHelpers.Truncate(validPath, 255) + "\r\n");
            IoStrategy.WriteData(cmd, 0, cmd.Length, false);
            return Task.CompletedTask;
        }

        AsyncDelegateCommand _startCompensationCommand;
        /// <summary>
        /// Created on first access and reused, so the ribbon button and TelvalorControlInterface
        /// share a single command instance.
        /// </summary>
        public AsyncDelegateCommand StartCompensationCommand 
            => _startCompensationCommand ?? (_startCompensationCommand =
                new AsyncDelegateCommand(
                    BeginCompensationAsync,
                    () => CanBeginCompensation));
        
        private Task BeginCompensationAsync()
        {
            // If the user declines the prompt, the method completes without sending anything.
            var result = MessageBox.Show(
                $"Begin Compensation?", 
                $"Confirmation", 
                MessageBoxButton.YesNo, 
                MessageBoxImage.Asterisk);

            if (result != MessageBoxResult.Yes)
                return Task.CompletedTask;

            // The ribbon's Start Comp button always begins compensation with an empty suffix.
            return SendBeginCompAsync(string.Empty);
        }

        AsyncDelegateCommand _endCompensationCommand;
        public AsyncDelegateCommand EndCompensationCommand 
            => _endCompensationCommand ?? (_endCompensationCommand =
                new AsyncDelegateCommand(
                    EndCompensationAsync,
                    () => CanEndCompensation));

        private Task EndCompensationAsync()
        {
            var result = MessageBox.Show(
                $"End Compensation?", 
                $"Confirmation", 
                MessageBoxButton.YesNo, 
                MessageBoxImage.Asterisk);

            if (result != MessageBoxResult.Yes)
                return Task.CompletedTask;

            return SendEndCompAsync();
        }

        private void AddToRibbon()
        {
            // Guards against adding the group a second time when the workspace is loaded again
            // without being unloaded.
            if (_hypermagGroup != null)
                return; // already added

            try
            {
                // The group is found or created on the View tab under the device name. The field
                // is set before the null check, so a failed lookup leaves it null and a later load
                // can try again.
                var group = _hypermagGroup = Shell.Ribbon.FindOrCreateGroup(Strings.View, Name);
                if (group == null)
                    return;

                var searchIcon = ImageAwesome.CreateImageSource(FontAwesomeIcon.Search, Brushes.Black);
                // The Control button opens this device's widget, or shows it again if it already
                // exists, through AddWidgetView.
                group.ControlDataCollection.Add(new ButtonData
                {
                    Label = "Control",
                    Command = new DelegateResultCommand(() => AddWidgetView()),
                    SmallImageSource = searchIcon,
                    LargeImageSource = searchIcon
                });

                var startCompIcon = ImageAwesome.CreateImageSource(FontAwesomeIcon.Exchange, Brushes.Black);
                group.ControlDataCollection.Add(new ButtonData()
                {
                    Label = "Start Comp",
                    Command = StartCompensationCommand,
                    SmallImageSource = startCompIcon,
                    LargeImageSource = startCompIcon,
                    ToolTipTitle = "Start compensation"
                });

                // The end icon combines a ban symbol with the same exchange symbol used for Start
                // Comp.
                var endCompIcon = ImageAwesome.CreateImageSource(new[] { FontAwesomeIcon.Exchange, FontAwesomeIcon.Ban }, Brushes.Black);
                group.ControlDataCollection.Add(new ButtonData
                {
                    Label = "End Comp",
                    Command = EndCompensationCommand,
                    SmallImageSource = endCompIcon,
                    LargeImageSource = endCompIcon,
                    ToolTipTitle = "End compensation"
                });
            }
            catch (Exception e)
            {
                // Errors are only traced. A group that was only partly built stays in
                // _hypermagGroup and is removed on unload.
                Trace.WriteLine("Error adding hypermag ribbon items: " + e.Message);
            }
        }

        private void RemoveFromRibbon()
        {
            if (_hypermagGroup == null)
                return;

            Shell.Ribbon.RemoveGroup(Strings.View, _hypermagGroup);
            // Clearing the field allows the next workspace load to add the group again.
            _hypermagGroup = null;
        }

        /// <summary>
        /// The shell is fetched from the IoC container on first use instead of at construction.
        /// </summary>
        private readonly Lazy<IShell> _lazyShell = new Lazy<IShell>(()
            => IoC.Get<IShell>());

        private IShell Shell => _lazyShell.Value;

        private IEnumerable<IResult> AddWidgetView()
        {
            // Looks for a widget already open for this device by matching device ids, so an
            // existing widget is shown again instead of a duplicate being opened.
            var widgetView = Shell.ActiveItem
                .Tools.OfType<ViewModels.WidgetViewModel>()
                .FirstOrDefault(i => i.Device.Id == this.Id);
            if (widgetView != null)
            {
                yield return Show.Tool<ViewModels.WidgetViewModel>(widgetView);
                yield break;
            }

            yield return Show.Tool(CreateWidgetTool());
        }

        private ViewModels.WidgetViewModel CreateWidgetTool()
        {
            return new ViewModels.WidgetViewModel(this);
        }

        // Enable persisting/restoring the widget view
        // as part of the layout
        public ILayoutItem CreateLayoutItem(Type type, string contentId)
        {
            // Only a widget view whose content id, read as a Guid, equals this device's layout id
            // is recreated; every other request returns null.
            if (type == typeof(ViewModels.WidgetViewModel))
            {
                if (new Guid(contentId) == ViewModels.WidgetViewModel.CreateLayoutItemId(this))
                    return new ViewModels.WidgetViewModel(this);
            }

            return null;
        }
    }
}
