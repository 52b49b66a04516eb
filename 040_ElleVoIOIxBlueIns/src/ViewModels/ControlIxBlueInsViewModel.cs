/*
 * Lets the user edit an INS unit's position, depth and DVL sources and filters, its zero-velocity
 * update mode, the auto position-switch depth and a UTC time-sync flag, and sends the edits to the
 * device on save. UpdateFromModel copies the device config into a local copy and reads each
 * current value from the shared InsState. It stores every value twice: once as the editable
 * property and once as an "original" baseline. HasChanges compares the edits, the local config and
 * the time-sync flag against the device. SetStateAsync sends only the settings whose edit differs
 * from its baseline. Activation and the device's ConfigurationChanged event both run
 * GetStateAsync, which queries the unit and then reloads every value, replacing any unsaved edits.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using ElleVo.Common.Commands;
using ElleVo.Common.Extensions;
using ElleVo.Common.Helpers;
using ElleVo.Common.Units;
using ElleVo.Framework;
using ElleVo.IO.IxBlueIns.DataSentences;
using ElleVo.IO.IxBlueIns.Models;
using MessageBox = ElleVo.Framework.MessageBox;
using MessageBoxButton = ElleVo.Framework.MessageBoxButton;
using MessageBoxImage = ElleVo.Framework.MessageBoxImage;
using MessageBoxResult = ElleVo.Framework.MessageBoxResult;

namespace ElleVo.IO.IxBlueIns.ViewModels
{
    public class ControlIxBlueInsViewModel : SaveableScreen
    {
        private readonly InsState state; // take a reference in case things get nulled later.
        private readonly IxBlueIns insDevice;

        private bool isBusy;
        /// <summary>
        /// Held here and written to the decode strategy only on save, so toggling it alone makes
        /// HasChanges report a change.
        /// </summary>
        private bool syncToUtcTime;

        /// <summary>
        /// Each original* field holds the value last read from or sent to the unit, and its partner
        /// holds the pending edit. A difference between the two marks that setting for sending in
        /// SetStateAsync and for HasChanges.
        /// </summary>
        private PositionSource originalPositionSource;
        private PositionSource positionSource;

        private Filter originalPositionFilter;
        private Filter positionFilter;

        private Filter originalDepthFilter;
        private Filter depthFilter;

        private Filter originalDvlFilter;
        private Filter dvlFilter;

        private AltitudeMode originalDepthSource;
        private AltitudeMode depthSource;

        private DvlSource originalDvlSource;
        private DvlSource dvlSource;

        private PhinsZuptMode originalZuptMode;
        private PhinsZuptMode zuptMode;

        /// <summary>
        /// Working copy of the device config that AutoPositionDepth edits. HasChanges compares it
        /// with Equals, SaveChanges hands it to UpdateConfig, and every UpdateFromModel replaces it
        /// with a fresh copy.
        /// </summary>
        private IxBlueInsConfig localConfig;

        public ControlIxBlueInsViewModel(IxBlueIns ins)
            : base(DialogButtons.Close)
        {
            DisplayName = "Control";
            insDevice = ins;
            state = ins.State;
            // Loads values once here so bindings have data before OnActivate queries the unit;
            // Save is added to the dialog buttons after this load.
            UpdateFromModel(ins);
            DialogButtons = DialogButtons.Close | DialogButtons.Save;
        }

        public bool IsBusy
        {
            get => isBusy;
            set
            {
                isBusy = value;
                NotifyOfPropertyChange(nameof(IsBusy));
            }
        }

        /// <summary>
        /// True only when every filter sentence has been received and at least one USBL filter
        /// sentence exists. HasStateToolTip checks the same sentences, so the two must be kept in
        /// step when a sentence is added.
        /// </summary>
        public bool HasState =>
            state is not null && state.GpsFilterSentence is not null &&
            state.UsblFilterSentences.Any() && state.WaterTrackFilterSentence is not null &&
            state.BottomTrackFilterSentence is not null && state.DepthSensorFilterSentence is not null &&
            state.AltitudeCalculationModeSentence is not null;


        public string HasStateToolTip
        {
            get
            {
                if (HasState)
                {
                    return "Filter states are valid";
                }

                // This path runs only when HasState is false. If state itself is null, no state
                // object is available at all.
                if (state is null)
                {
                    return "No state is available";
                }

                // Each missing item gets its own line under the header. For example, with only the
                // GPS and depth sensor sentences missing, the text is the header, then "GPS
                // Filter", then "Depth Sensor Filter".
                var sb = new StringBuilder();
                sb.AppendLine("The following states are missing:");

                if (state.GpsFilterSentence is null)
                {
                    sb.AppendLine("GPS Filter");
                }

                if (!state.UsblFilterSentences.Any())
                {
                    sb.AppendLine("USBL Filters");
                }

                if (state.WaterTrackFilterSentence is null)
                {
                    sb.AppendLine("Water Track Filter");
                }

                if (state.BottomTrackFilterSentence is null)
                {
                    sb.AppendLine("Bottom Track Filter");
                }

                if (state.DepthSensorFilterSentence is null)
                {
                    sb.AppendLine("Depth Sensor Filter");
                }

                if (state.AltitudeCalculationModeSentence is null)
                {
                    sb.AppendLine("Altitude Calculation Mode");
                }


                return sb.ToString();
            }
        }

        public bool SyncToUtcTime
        {
            get => syncToUtcTime;
            set
            {
                if (value != syncToUtcTime)
                {
                    syncToUtcTime = value;
                    NotifyOfPropertyChange(nameof(SyncToUtcTime));
                    // SyncToUtcTimeNot is derived from this value, so its binding is refreshed
                    // here as well.
                    NotifyOfPropertyChange(nameof(SyncToUtcTimeNot));
                }
            }
        }

        public bool SyncToUtcTimeNot => !SyncToUtcTime;

        /// <summary>
        /// Value and label pairs for a selector. Auto is listed here but is never read back from
        /// the unit; UpdateFromModel chooses it only from the config's AutoModeEnabled flag.
        /// </summary>
        public IEnumerable<Tuple<PositionSource, string>> AvailablePositionSources
        {
            get
            {
                yield return Tuple.Create(PositionSource.GPS, LocalizedResources.Strings.Gps);
                yield return Tuple.Create(PositionSource.USBL, LocalizedResources.Strings.Usbl);
                yield return Tuple.Create(PositionSource.Auto, "Auto");
            }
        }

        public PositionSource PositionSource
        {
            get => positionSource;
            set
            {
                positionSource = value;
                NotifyOfPropertyChange(nameof(PositionSource));
                // IsInAutoMode is computed from positionSource, so it must be re-notified whenever
                // the source changes.
                NotifyOfPropertyChange(() => IsInAutoMode);
            }
        }

        public Length AutoPositionDepth
        {
            get => localConfig.AutoPositionSwitchDepthThreshold;
            set
            {
                // Clamped to 0–100 m: 150 m is stored as 100 m and -5 m as 0 m. The value goes
                // straight into localConfig, so HasChanges picks it up through Equals.
                localConfig.AutoPositionSwitchDepthThreshold = value.Clamp(Length.FromMetres(0.0), Length.FromMetres(100.0));
                NotifyOfPropertyChange(nameof(AutoPositionDepth));
            }
        }

        public bool IsInAutoMode => positionSource == PositionSource.Auto;

        /// <summary>
        /// The position and depth selectors offer only On and Forced, while the DVL list below also
        /// offers Off.
        /// </summary>
        public IEnumerable<Tuple<Filter, string>> AvailableFilterOptions
        {
            get
            {
                yield return Tuple.Create(Filter.On, "On");
                yield return Tuple.Create(Filter.ForcedMode, "Forced");
            }
        }

        public IEnumerable<Tuple<Filter, string>> AvailableDvlFilterOptions
        {
            get
            {
                yield return Tuple.Create(Filter.On, "On");
                yield return Tuple.Create(Filter.Off, "Off");
                yield return Tuple.Create(Filter.ForcedMode, "Forced");
            }
        }

        public Filter PositionFilter
        {
            get => positionFilter;
            set
            {
                positionFilter = value;
                NotifyOfPropertyChange(nameof(PositionFilter));
            }
        }

        public Filter DepthFilter
        {
            get => depthFilter;
            set
            {
                depthFilter = value;
                NotifyOfPropertyChange(nameof(DepthFilter));
            }
        }

        public Filter DvlFilter
        {
            get => dvlFilter;
            set
            {
                dvlFilter = value;
                NotifyOfPropertyChange(nameof(DvlFilter));
            }
        }

        public IEnumerable<Tuple<AltitudeMode, string>> AvailableAltitudeModes
        {
            get
            {
                yield return Tuple.Create(AltitudeMode.GPS, "GPS");
                yield return Tuple.Create(AltitudeMode.Depth, "Depth");
            }
        }

        public AltitudeMode DepthSource
        {
            get => depthSource;
            set
            {
                depthSource = value;
                NotifyOfPropertyChange(nameof(DepthSource));
            }
        }

        public IEnumerable<Tuple<DvlSource, string>> AvailableDvlSources
        {
            get
            {
                yield return Tuple.Create(DvlSource.Bottom, "Bottom Tracking");
                yield return Tuple.Create(DvlSource.WaterColumn, "Water Column");
            }
        }

        public DvlSource DvlSource
        {
            get => dvlSource;
            set
            {
                dvlSource = value;
                NotifyOfPropertyChange(nameof(DvlSource));
            }
        }

        public IEnumerable<Tuple<PhinsZuptMode, string>> AvailableZuptOptions
        {
            get
            {
                yield return Tuple.Create(PhinsZuptMode.None, "None");
                yield return Tuple.Create(PhinsZuptMode.Static10Ms, "Static 10 m/s");
                yield return Tuple.Create(PhinsZuptMode.Static0P1Ms, "Static 0.1 m/s");
                yield return Tuple.Create(PhinsZuptMode.AutoStatic0P01Ms, "Auto Static 0.01 m/s");
                yield return Tuple.Create(PhinsZuptMode.AutoStaticBench0P01Ms, "Auto Static Bench 0.01 m/s");
                yield return Tuple.Create(PhinsZuptMode.FixedPosition, "Fixed Position");
            }
        }

        public PhinsZuptMode ZuptMode
        {
            get => zuptMode;
            set
            {
                // Skipping an equal value avoids a redundant change notification.
                if (value == zuptMode)
                {
                    return;
                }

                zuptMode = value;
                NotifyOfPropertyChange(nameof(ZuptMode));
            }
        }

        /// <summary>
        /// This is async void, so the base activation runs only after the state query finishes.
        /// An exception not caught by GetStateAsync is not observed by any caller.
        /// </summary>
        protected override async void OnActivate()
        {
            // Subscribed before the first query so config changes that arrive meanwhile reach
            // OnConfigChanged. OnDeactivate removes the handler again.
            insDevice.ConfigurationChanged += OnConfigChanged;

            // Without a working control port no query is made, and the dialog shows the values
            // loaded in the constructor.
            if (insDevice.IsControlPortOk())
            {
                await GetStateAsync();
                UpdateFromModel(insDevice);
            }

            base.OnActivate();
        }

        protected override void OnDeactivate(bool close)
        {
            insDevice.ConfigurationChanged -= OnConfigChanged;
            base.OnDeactivate(close);
        }

        /// <summary>
        /// Fired by the device when its configuration changes. It re-queries the unit and reloads,
        /// so any pending edits in the dialog are replaced by the unit's values.
        /// </summary>
        private async void OnConfigChanged(object sender, EventArgs e)
        {
            if (insDevice.IsControlPortOk())
            {
                await GetStateAsync();
                UpdateFromModel(insDevice);
            }
        }

        /// <summary>
        /// Returns false whenever the state is null, whatever has been edited. Otherwise it returns
        /// true if any of the seven edit and baseline pairs differ. The parameter is only
        /// null-checked; the comparisons use this view model's fields.
        /// </summary>
        private bool IsChangedFromModel(InsState value)
        {
            if (value is null)
            {
                return false;
            }

            return (originalPositionSource != positionSource ||
                    originalPositionFilter != positionFilter ||
                    originalDepthSource != depthSource ||
                    originalDepthFilter != depthFilter ||
                    originalDvlSource != dvlSource ||
                    originalZuptMode != zuptMode ||
                    originalDvlFilter != dvlFilter);
        }

        /// <summary>
        /// Each value is set through its property so bindings are notified, then copied into its
        /// baseline so the pair compares equal. If state is null, only the time-sync flag and
        /// localConfig are refreshed, and all edits and baselines keep their previous values.
        /// </summary>
        private void UpdateFromModel(IxBlueIns value)
        {
            SyncToUtcTime = value.IxBlueInsDecodeStrategy.SyncToUtcTime;
            localConfig = new IxBlueInsConfig(value.Config);

            if (state is not null)
            {
                // Auto wins when the config enables it. Otherwise GPS is chosen if the observed
                // sources include the GPS flag, and USBL if not. For example, observed GPS plus
                // USBL yields GPS.
                PositionSource = value.Config.AutoModeEnabled
                    ? PositionSource.Auto :
                     state.ObservedPositionSource().HasFlag(ObservedPositionSources.GPS) ? PositionSource.GPS : PositionSource.USBL;

                originalPositionSource = positionSource;

                PositionFilter = state.PositionFilterState();

                originalPositionFilter = positionFilter;

                DepthSource = state.GetDepthSource();

                originalDepthSource = depthSource;

                DepthFilter = state.GetDepthFilterState();

                originalDepthFilter = depthFilter;

                DvlSource = state.GetDvlSource();

                originalDvlSource = dvlSource;

                DvlFilter = state.GetDvlFilterState();

                originalDvlFilter = dvlFilter;

                ZuptMode = state.GetZuptMode();

                originalZuptMode = zuptMode;

                // HasState and HasStateToolTip are computed from the state's sentences, so they
                // are refreshed after each reload.
                NotifyOfPropertyChange(() => HasState);
                NotifyOfPropertyChange(() => HasStateToolTip);
            }
        }

        public override bool HasChanges()
        {
            // Reports a change when the config copy differs, when any source, filter or ZUPT edit
            // differs from its baseline, or when the time-sync flag differs from the decode
            // strategy.
            return !localConfig.Equals(insDevice.Config) || IsChangedFromModel(insDevice.State) ||
                   insDevice.IxBlueInsDecodeStrategy.SyncToUtcTime != SyncToUtcTime;
        }

        public override async void SaveChanges()
        {
            // The config is pushed first. The AutoModeEnabled flag that SetStateAsync writes to
            // insDevice.Config is therefore applied after this update.
            insDevice.UpdateConfig(localConfig, true);

            if (insDevice.IsControlPortOpen())
            {
                // SetStateAsync also writes the time-sync flag and saves the device, so the else
                // branch does both only when the port is closed.
                await SetStateAsync();
            }
            else
            {
                // Without an open control port, filter and source edits are not sent. Only the
                // config, time-sync flag and device are saved, and UpdateFromModel then resets the
                // edits to the unit's last known state.
                insDevice.IxBlueInsDecodeStrategy.SyncToUtcTime = syncToUtcTime;
                insDevice.Save();
            }

            // Reloading resets every baseline from the device, so HasChanges reads false unless
            // the device itself still differs.
            UpdateFromModel(insDevice);
            Refresh();
        }

        /// <summary>
        /// Discards edits by re-reading values. With an open port the unit is queried first;
        /// otherwise the last cached state is reloaded.
        /// </summary>
        public override async void RevertChanges()
        {
            if (insDevice.IsControlPortOpen())
            {
                await GetStateAsync();
            }

            UpdateFromModel(insDevice);
            Refresh();
        }

        /// <summary>
        /// The command is created on first access and reused. Its CanExecute delegates to the
        /// device's CanReboot.
        /// </summary>
        public ICommand RebootCommand => rebootCommand ?? (rebootCommand = new AsyncDelegateCommand(RebootAsync, CanReboot));
        private AsyncDelegateCommand rebootCommand;

        private async Task RebootAsync()
        {
            // The device is rebooted only when the user answers Yes.
            if (MessageBox.Show(
                    "This will reset the INS Device, and start a new alignment. Are you sure you wish to proceed?",
                    "Reboot Confirm",
                    MessageBoxButton.YesNo, MessageBoxImage.None) == MessageBoxResult.Yes)
            {
                await insDevice.RebootAsync();
            }
        }

        public bool CanReboot()
        {
            return insDevice.CanReboot();
        }

        public IAsyncCommand GetStateCommand =>
            getStateCommand ?? (getStateCommand = new AsyncDelegateCommand(GetStateAsync, CanGetState));

        /// <summary>
        /// Queries the position filter, altitude mode and DVL source in that order. The first
        /// failure skips the remaining queries and is shown in a message box. The finally block
        /// always clears IsBusy and reloads all values. It then asks WPF to re-evaluate command
        /// CanExecute on the UI dispatcher, so the buttons bound to CanGetState and CanReboot
        /// update.
        /// </summary>
        private async Task GetStateAsync()
        {
            try
            {
                IsBusy = true;

                await insDevice.GetPositionFilterAsync();

                await insDevice.GetAltitudeModeAsync();

                await insDevice.GetDvlSourceAsync();
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
            }
            finally
            {
                IsBusy = false;
                UpdateFromModel(insDevice);
                Application.Current.Dispatcher.InvokeWithoutBlocking(CommandManager.InvalidateRequerySuggested);
            }
        }

        /// <summary>
        /// Sends four groups of settings, each in its own try, so a failure in one group shows an
        /// error and the later groups are still sent. A baseline advances only after its send
        /// succeeds. The finally block then reloads all values and baselines from the device state.
        /// </summary>
        private async Task SetStateAsync()
        {
            try
            {
                IsBusy = true;

                try
                {
                    // A source change sends the source and the filter together, so both baselines
                    // advance; a filter-only change sends just the filter. For example, GPS/On to
                    // USBL/Forced calls SetPositionSourceAsync(USBL, Forced), and GPS/On to
                    // GPS/Forced calls SetPositionFilterAsync(Forced).
                    if (originalPositionSource != positionSource)
                    {
                        if (positionSource == PositionSource.Auto)
                        {
                            // In Auto mode no position command is sent to the unit. Only the
                            // config flag is set, and both position baselines still advance below.
                            insDevice.Config.AutoModeEnabled = true;
                        }
                        else
                        {
                            insDevice.Config.AutoModeEnabled = false;
                            await insDevice.SetPositionSourceAsync(positionSource, positionFilter);
                        }

                        originalPositionSource = positionSource;
                        originalPositionFilter = positionFilter;
                    }
                    else
                    {
                        if (originalPositionFilter != positionFilter)
                        {
                            await insDevice.SetPositionFilterAsync(positionFilter);
                            originalPositionFilter = positionFilter;
                        }
                    }
                }
#pragma warning disable CA1031
                catch (Exception e)
                {
                    MessageBox.Show(e.Message, "Error");
                }

                try
                {
                    // Follows the same source-then-filter rule as position: a depth source change
                    // carries the depth filter with it.
                    if (originalDepthSource != depthSource)
                    {
                        await insDevice.SetAltitudeModeAsync(depthSource, depthFilter);
                        originalDepthSource = depthSource;
                        originalDepthFilter = depthFilter;
                    }
                    else
                    {
                        if (originalDepthFilter != depthFilter)
                        {
                            await insDevice.SetDepthFilterAsync(depthFilter);
                            originalDepthFilter = depthFilter;
                        }
                    }
                }
                catch (Exception e)
                {
                    MessageBox.Show(e.Message, "Error");
                }

                try
                {
                    // ZUPT mode has no paired filter, so a single comparison decides whether it is
                    // sent.
                    if (originalZuptMode != zuptMode)
                    {
                        await insDevice.SetZuptModeAsync(zuptMode);
                        originalZuptMode = zuptMode;
                    }
                }
                catch (Exception e)
                {
                    MessageBox.Show(e.Message, "Error");
                }

                try
                {
                    // Follows the same source-then-filter rule for the DVL; here dvlFilter may
                    // also be Off.
                    if (originalDvlSource != dvlSource)
                    {
                        await insDevice.SetDvlSourceAsync(dvlSource, dvlFilter);
                        originalDvlSource = dvlSource;
                        originalDvlFilter = dvlFilter;
                    }
                    else
                    {
                        if (originalDvlFilter != dvlFilter)
                        {
                            await insDevice.SetDvlFilterAsync(dvlFilter);
                            originalDvlFilter = dvlFilter;
                        }
                    }
                }
                catch (Exception e)
                {
                    MessageBox.Show(e.Message, "Error");
                }

                // The flag is written to the decode strategy before SaveChangesAsync runs.
                if (insDevice.IxBlueInsDecodeStrategy.SyncToUtcTime != syncToUtcTime)
                {
                    insDevice.IxBlueInsDecodeStrategy.SyncToUtcTime = syncToUtcTime;
                }

                // Runs even when a group above failed; a failure here goes to the outer catch.
                await insDevice.SaveChangesAsync();
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
            }
            finally
            {
                IsBusy = false;
                UpdateFromModel(insDevice);
                Application.Current.Dispatcher.InvokeWithoutBlocking(CommandManager.InvalidateRequerySuggested);
            }
        }

        private bool CanGetState()
        {
            // The Get State command is enabled only when the device has a state object and a
            // working control port.
            return insDevice.State is not null && insDevice.IsControlPortOk();
        }
        private AsyncDelegateCommand getStateCommand;

        public string GetStateToolTip
        {
            get
            {
                // This checks IsControlPortOpen, while CanGetState checks IsControlPortOk, so the
                // tooltip and the button's enabled state can disagree.
                if (!insDevice.IsControlPortOpen())
                {
                    return "Cannot query state - control port is not open";
                }

                return "Get all filter states";
            }
        }
    }
}
