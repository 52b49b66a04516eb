/*
 * Edits one beacon and talks to it through a selected transceiver. RevertChanges copies the
 * model's address, sensor flags, configuration status, secure configuration and acoustic link data
 * into editable copies. SaveChanges writes back only the address, transceiver and sensor flags, so
 * configuration edits reach the model only through a successful device request. Every request goes
 * through one shared G6RequestProgressViewModel. A good status response replaces that part of the
 * model, calls NotifyChanged and then RevertChanges, so the copies show what the device reported.
 * Most failures show a Yes/No box, and Yes runs the same method again.
 */
namespace ElleVo.Acoustics.ViewModels
{
  using System;
  using System.Collections.Generic;
  using System.ComponentModel;
  using System.Diagnostics;
  using System.Linq;
  using System.Runtime.CompilerServices;
  using System.Text;
  using System.Threading.Tasks;
  using System.Windows.Input;
  using Caliburn.Micro;
  using Common;
  using Common.Commands;
  using Common.Interfaces;
  using Common.SeaWaterCalcs;
  using Common.Time;
  using Common.Units;
  using Common.ViewModel;
  using Configuration;
  using Framework;
  using IO.G6Transceiver;
  using IO.G6Transceiver.ViewModels;
  using Models;

  /// <summary>
  /// Validation through IDataErrorInfo covers the Name property only; the object-level Error is
  /// always null.
  /// </summary>
  public class Compatt6ViewModel : BeaconViewModel, IDataErrorInfo
  {
    /// <summary>
    /// Edited address. It is compared with the model's address in HasChanges and copied to the
    /// model only by SaveChanges.
    /// </summary>
    string address;
    /// <summary>
    /// Editable copy of the model's configuration status, built with the copy constructor in
    /// RevertChanges. CanSetCs and SetCsAsync compare it with the model to decide what to send.
    /// </summary>
    ConfigurationStatus6G configurationStatus;
    /// <summary>
    /// Editable copy of the model's secure configuration. The compare-and-send logic matches the
    /// configuration status copy, but it is sent by SetScAsync.
    /// </summary>
    SecureConfiguration secureConfiguration;
    ConfigurationStatus6GViewModel configurationStatusViewModel;
    SecureConfigurationViewModel secureConfigurationViewModel;
    /// <summary>
    /// Every request in this class is sent through this one instance. Cancel, CanCancel and
    /// HasChanges also ask it whether a request can still be cancelled.
    /// </summary>
    private readonly G6RequestProgressViewModel requestProgressVM;
    private bool isOffice;
    AcousticLinkData acousticLinkData;
    AcousticLinkDataViewModel acousticLinkDataViewModel;
    /// <summary>
    /// Backing field for IsBusy. CanGet, CanSetCs, CanTurnGyroOn and the other predicates read it
    /// to keep commands disabled while a request runs.
    /// </summary>
    bool isBusy;
    /// <summary>
    /// The five sensor flags are editable copies of the model's flags. RevertChanges loads them,
    /// and SaveChanges turns them into a FixedStatusSensors mask.
    /// </summary>
    bool hasGyro;
    bool hasInclinometer;
    bool hasSoundVelocimeter;
    bool hasPressureSensor;
    bool hasTemperatureSensor;

    AsyncDelegateCommand turnGyroOnCommand;
    AsyncDelegateCommand turnGyroOffCommand;
    AsyncDelegateCommand setBatteryOverrideCommand;
    AsyncDelegateCommand getCommand;
    AsyncDelegateCommand setCsCommand;
    AsyncDelegateCommand fsCompattCommand;
    AsyncDelegateCommand vsCompattCommand;
    AsyncDelegateCommand getCsCommand;
    AsyncDelegateCommand<LinkStatusOption> getLinkStatusCommand;

    /// <summary>
    /// One bit per validated property. Only Name is defined, with value 1, so the mask is either 0
    /// or 1.
    /// </summary>
    [Flags]
    private enum PropertyFields
    {
      Name = 1,
    }

    /// <summary>
    /// Accumulates the error bits set by the indexer. The error flag is derived from it each time
    /// the indexer runs.
    /// </summary>
    PropertyFields propertyError;
    bool error;

    AsyncDelegateCommand<string> getSensorCommand;


    /// <summary>
    /// The field setup order matters. RevertChanges calls AvailablePowerList.Reset when the model
    /// has a transducer, so the list must exist before that call.
    /// </summary>
    public Compatt6ViewModel(Models.Compatt6 beacon, DialogButtons buttons)
      : base(beacon, buttons)
    {
      this.DisplayName = this.GetDisplayName();
      AvailablePowerList = new AddRangeObservableCollection<int>();
      
      // Created before RevertChanges runs. RevertChanges reaches CanCancel, which reads this
      // field.
      this.requestProgressVM = new G6RequestProgressViewModel(true);
      // RevertChanges is sealed, so this constructor call cannot run an override from a further
      // subclass. On this first call the address field is still null, so the Address setter skips
      // the channel reset.
      RevertChanges();
      // RevertChanges does not touch the gyro status text, so its starting values are set here
      // after the load.
      SettledString = "Unknown";
      GyroDataUpdateMessage = "Gyro has not been queried";
    }

    /// <summary>
    /// Returns null when Beacon is some other beacon type, because the cast uses as.
    /// </summary>
    public Models.Compatt6 Compatt6
    {
      get
      { 
        return this.Beacon as Models.Compatt6;
      }
    }

    /// <summary>
    /// Communication controls are hidden when the editor is read-only or when isOffice is set.
    /// </summary>
    public bool HideCommsItems
    {
      get
      {
        return this.IsReadOnly || this.isOffice;
      }
    }

    public bool ShowCommsItems
    {
      get
      {
        return !this.HideCommsItems;
      }
    }



    /// <summary>
    /// For example, a Name of "B1" and an Address of "1203" give "B1 (1203)".
    /// </summary>
    public string NameAddress
    {
      get
      {
        return string.Format("{0} ({1})", this.Name, this.Address);
      }
    }


    /// <summary>
    /// Holds the edited address as text. Only SaveChanges copies it to the model.
    /// </summary>
    public string Address
    {
      get
      {
        return this.address;
      }

      set
      {
        // Assigning the same string does nothing and raises no notification.
        if (value != this.address)
        {
          // The old value is kept so the setter can tell whether the address crossed the 5000
          // boundary.
          var currentAddress = this.address;
          this.address = value;
          int newIntAddress;
          int oldIntAddress;
          // Both the old and the new address must parse as integers. If either is null or not
          // numeric, the channel list is left alone and only Address is notified.
          if (Int32.TryParse(value, out newIntAddress) && Int32.TryParse(currentAddress, out oldIntAddress))
          {
            // Crossing the boundary in either direction switches
            // AvailableCommonInterrogationSignals to the other list. For example, going from
            // "4999" to "5000" switches to the wideband list.
            if (oldIntAddress < 5000 && newIntAddress >= 5000)
            {
              this.NotifyOfPropertyChange(() => this.AvailableCommonInterrogationSignals);
              // The selected channel may not exist in the new list, so it is reset to the first
              // entry's value. This assumes ConfigurationStatusViewModel has already been built.
              this.ConfigurationStatusViewModel.CISChannel = this.AvailableCommonInterrogationSignals.First().Item1;
            }
            else if (oldIntAddress >= 5000 && newIntAddress < 5000)
            {
              this.NotifyOfPropertyChange(() => this.AvailableCommonInterrogationSignals);
              this.ConfigurationStatusViewModel.CISChannel = this.AvailableCommonInterrogationSignals.First().Item1;            
            }
          }
          // Raised after any channel reset, so bindings see the reset channel together with the
          // new address.
          this.NotifyOfPropertyChange(() => this.Address);
        }
      }
    }

    /// <summary>
    /// Address choices come from a static list on the model type, shared by all instances.
    /// </summary>
    public IList<string> AvailableAddresses
    {
      get
      {
        return Compatt6.AddressOptions;
      }
    }

    /// <summary>
    /// Shows "--" when there is no fixed status or no transducer. Otherwise it shows the band and
    /// type separated by a space.
    /// </summary>
    public string Frequency
    {
      get
      {
        if (!this.Compatt6.HasFixedStatus || this.Compatt6.FixedStatus.Transducer == null)
        {
          return "--";
        }

        return string.Format("{0} {1}", this.Compatt6.FixedStatus.Transducer.Band, this.Compatt6.FixedStatus.Transducer.Type);
      }
    }

    public string Firmware
    {
      get
      {
        if (!this.Compatt6.HasFixedStatus)
        {
          return "--";
        }

        return this.Compatt6.FixedStatus.FirmwareVersion;
      }
    }

    public string UID
    {
      get
      {
        if (!this.Compatt6.HasFixedStatus)
        {
          return "--";
        }

        return this.Compatt6.FixedStatus.UID;
      }
    }

    /// <summary>
    /// "--" means no volatile status has been read yet. The wake-up tone text is also placed in the
    /// gyro on and off command strings.
    /// </summary>
    public string WakeUpTone
    {
      get
      {
        if (!this.Compatt6.HasVolatileStatus)
        {
          return "--";
        }

        return this.Compatt6.VolatileStatus.WakeUpTone.ToString();
      }
    }

    /// <summary>
    /// Shows the HPR channel from the last volatile status reply, or "--" before one has been read.
    /// </summary>
    public string HPRChannel
    {
      get
      {
        if (!this.Compatt6.HasVolatileStatus)
        {
          return "--";
        }

        return this.Compatt6.VolatileStatus.HprChannel;
      }
    }

    public bool HasFixedStatus
    {
      get
      {
        return this.Compatt6.HasFixedStatus;
      }
    }

    /// <summary>
    /// The sensor panel needs fixed status and at least one sensor flag. Each sensor flag setter
    /// notifies this property.
    /// </summary>
    public bool ShowSensorsView
    {
      get
      {
        return this.HasFixedStatus && (this.HasPressureSensor || this.HasInclinometer || this.HasGyro || this.HasSoundVelocimeter || this.HasTemperatureSensor);
      }
    }

    /// <summary>
    /// Builds a new view model on every read. Bindings therefore get a fresh wrapper of the current
    /// fixed status, or null when none has been read.
    /// </summary>
    public FixedStatusViewModel FixedStatusViewModel
    {
      get
      {
        if (!this.Compatt6.HasFixedStatus)
        {
          return null;
        }

        return new FixedStatusViewModel(this.Compatt6.FixedStatus);
      }
    }

    public bool HasVolatileStatus
    {
      get
      {
        return this.Compatt6.HasVolatileStatus;
      }
    }

    /// <summary>
    /// Volatile status is shown only when it exists and isOffice is false. The configuration status
    /// block below uses the same rule.
    /// </summary>
    public bool ShowVolatileStatus
    {
      get
      {
        return this.HasVolatileStatus && !this.isOffice;
      }
    }

    /// <summary>
    /// Built new on every read, in the same way as FixedStatusViewModel.
    /// </summary>
    public VolatileStatusViewModel VolatileStatusViewModel
    {
      get
      {
        if (!this.Compatt6.HasVolatileStatus)
        {
          return null;
        }

        return new VolatileStatusViewModel(this.Compatt6.VolatileStatus);
      }
    }

    public bool HasConfigurationStatus
    {
      get
      {
        return this.Compatt6.HasConfigurationStatus;
      }
    }

    public bool ShowConfigurationStatus
    {
      get
      {
        return this.HasConfigurationStatus && !this.isOffice;
      }
    }

    /// <summary>
    /// Assigning a different value also rebuilds ConfigurationStatusViewModel from it. Every edit
    /// made through the old view model is then replaced by the new copy.
    /// </summary>
    public ConfigurationStatus6G ConfigurationStatus
    {
      get
      {
        return this.configurationStatus;
      }

      set
      {
        if (value != this.configurationStatus)
        {
          this.configurationStatus = value;
          this.NotifyOfPropertyChange(() => this.ConfigurationStatus);
          this.ConfigurationStatusViewModel = ConfigurationStatus6GViewModel.Create(this.configurationStatus);
        }
      }
    }

    /// <summary>
    /// Also notifies HasGyro, so gyro-dependent bindings are checked again when the configuration
    /// view model is swapped.
    /// </summary>
    public ConfigurationStatus6GViewModel ConfigurationStatusViewModel
    {
      get
      {
        return this.configurationStatusViewModel;
      }

      set
      {
        if (value != this.configurationStatusViewModel)
        {
          this.configurationStatusViewModel = value;
          this.NotifyOfPropertyChange(() => this.ConfigurationStatusViewModel);
          this.NotifyOfPropertyChange(() => this.HasGyro);
        }
      }
    }

    /// <summary>
    /// Assigning a different value rebuilds SecureConfigurationViewModel through its Create
    /// factory.
    /// </summary>
    public SecureConfiguration SecureConfiguration
    {
      get
      {
        return this.secureConfiguration;
      }

      set
      {
        if (this.secureConfiguration != value)
        {
          this.secureConfiguration = value;
          this.NotifyOfPropertyChange(() => this.SecureConfiguration);
          this.SecureConfigurationViewModel = SecureConfigurationViewModel.Create(this.secureConfiguration);
        }
      }
    }

    public SecureConfigurationViewModel SecureConfigurationViewModel
    {
      get
      {
        return this.secureConfigurationViewModel;
      }

      set
      {
        if (this.secureConfigurationViewModel != value)
        {
          this.secureConfigurationViewModel = value;
          this.NotifyOfPropertyChange(() => this.SecureConfigurationViewModel);
        }
      }
    }

    /// <summary>
    /// Assigning a different value rebuilds AcousticLinkDataViewModel from the new data.
    /// </summary>
    public AcousticLinkData AcousticLinkData
    {
      get
      {
        return this.acousticLinkData;
      }

      set
      {
        if (this.acousticLinkData != value)
        {
          this.acousticLinkData = value;
          this.NotifyOfPropertyChange(() => this.AcousticLinkData);
          this.AcousticLinkDataViewModel = AcousticLinkDataViewModel.Create(acousticLinkData);
        }
      }
    }

    /// <summary>
    /// Unlike the other view model setters, this one has no equality check and notifies on every
    /// assignment.
    /// </summary>
    public AcousticLinkDataViewModel AcousticLinkDataViewModel
    {
      get
      {
        return this.acousticLinkDataViewModel;
      }

      set
      {
        this.acousticLinkDataViewModel = value;
        this.NotifyOfPropertyChange(() => this.AcousticLinkDataViewModel);
      }
    }

    /// <summary>
    /// Power levels for the selection list. RevertChanges resets the list from the transducer's
    /// power options whenever fixed status includes a transducer.
    /// </summary>
    public AddRangeObservableCollection<int> AvailablePowerList { get; private set; }

    /// <summary>
    /// The gain, blocking, wait and turnaround lists below come straight from static option lists
    /// on the model type.
    /// </summary>
    public IEnumerable<int> AvailableGainList
    {
      get
      {
        return Models.Compatt6.LinearGainOptions;
      }
    }

    public IEnumerable<double> AvailableBlockingList
    {
      get
      {
        return Models.Compatt6.BlockingOptions;
      }
    }

    public IEnumerable<double> ReceiverWaitOptions
    {
      get
      {
        return Models.Compatt6.ReceiverWaitOptions;
      }
    }

    public IEnumerable<double> TransmitterWaitOptions
    {
      get
      {
        return Models.Compatt6.TransmitterWaitOptions;
      }
    }

    public IEnumerable<double> TurnAroundTimeOptions
    {
      get
      {
        return Models.Compatt6.TurnAroundTimeOptions;
      }
    }

    /// <summary>
    /// Each pair holds the value stored in the configuration and the label shown for it.
    /// </summary>
    public IEnumerable<Tuple<bool, string>> AvailableHPR400States
    {
      get
      {
        yield return Tuple.Create(true, "Enabled");
        yield return Tuple.Create(false, "Disabled");
      }
    }

    public IEnumerable<string> AvailableHPR400Channels
    {
      get
      {
        return Models.Compatt6.HPR400Channels;
      }
    }

    /// <summary>
    /// Notifies on every set. Buttons re-check their CanExecute state only when code calls
    /// InvalidateRequerySuggested after a request.
    /// </summary>
    public bool IsBusy
    {
      get
      {
        return this.isBusy;
      }

      set
      {
        this.isBusy = value;
        this.NotifyOfPropertyChange(() => this.IsBusy);
      }
    }

    /// <summary>
    /// Addresses below 5000 get the standard list and addresses of 5000 or more get the wideband
    /// list. For example, "1203" gives the standard list and "6001" the wideband one. Text that
    /// does not parse also falls back to the standard list.
    /// </summary>
    public IEnumerable<Tuple<CIS, string>> AvailableCommonInterrogationSignals
    {
      get
      {
        int intAddress;
        if (int.TryParse(Address, out intAddress))
        {
          if (intAddress < 5000)
          {
            return IxmebexCommandLanguage.AvailableCommonInterrogationSignals;
          }

          return IxmebexCommandLanguage.AvailableWideband2PlusCommonInterrogationSignals;
        }
        return IxmebexCommandLanguage.AvailableCommonInterrogationSignals;
      }
    }

    /// <summary>
    /// No separate edited copy is kept, so choosing a transceiver writes straight to the model.
    /// RevertChanges assigns the model's value back to itself.
    /// </summary>
    public IG6TransceiverControl SelectedTransceiver
    {
      get
      {
        return this.Compatt6.Transceiver;
      }

      set
      {
        this.Compatt6.Transceiver = value;
        this.NotifyOfPropertyChange(() => this.SelectedTransceiver);
      }
    }

    /// <summary>
    /// Queries the service locator on every read, so the list reflects the transceivers registered
    /// at that moment.
    /// </summary>
    public IEnumerable<IG6TransceiverControl> AvailableTransceivers
    {
      get
      {
        return ControlServiceLocator.Instance.GetServices<IG6TransceiverControl>();
      }
    }

    public G6RequestProgressViewModel RequestProgressVM
    {
      get
      {
        return this.requestProgressVM;
      }
    }

    /// <summary>
    /// Uses the model's address as it was at construction. Later address edits do not change the
    /// title.
    /// </summary>
    string GetDisplayName()
    {
      return string.Format("Compatt 6 ({0})", this.Beacon.Address);
    }

    /// <summary>
    /// Saves pending edits first, so the request is built from the saved model.
    /// </summary>
    public async Task<bool> AssignPowerAndSignalAsync(PowerGain powerGain, CIS cis)
    {
      if (HasChanges())
      {
        this.SaveChanges();
      }

      // PowerGainService turns the chosen power/gain pair and signal into a configuration status
      // request for this beacon.
      var request = PowerGainService.GetRequestForPowerAndCis(this.Compatt6, powerGain, cis);

      // GetCsAsync sends the prepared request and reads back the configuration. The result is true
      // only if that request succeeds, together with any secure configuration read that follows
      // when HPR400 ranging is enabled. IsBusy is not set here.
      return await this.GetCsAsync(request);
    }

    /// <summary>
    /// Every sensor flag setter notifies both itself and ShowSensorsView, because that property
    /// combines all five flags.
    /// </summary>
    public bool HasGyro
    {
      get
      {
        return this.hasGyro;
      }

      set
      {
        this.hasGyro = value;
        this.NotifyOfPropertyChange(() => this.HasGyro);
        this.NotifyOfPropertyChange(() => this.ShowSensorsView);
      }
    }

    public bool HasInclinometer
    {
      get
      {
        return this.hasInclinometer;
      }

      set
      {
        this.hasInclinometer = value;
        this.NotifyOfPropertyChange(() => this.HasInclinometer);
        this.NotifyOfPropertyChange(() => this.ShowSensorsView);
      }
    }

    public bool HasSoundVelocimeter
    {
      get
      {
        return this.hasSoundVelocimeter;
      }

      set
      {
        this.hasSoundVelocimeter = value;
        this.NotifyOfPropertyChange(() => this.HasSoundVelocimeter);
        this.NotifyOfPropertyChange(() => this.ShowSensorsView);
      }
    }

    public bool HasPressureSensor
    {
      get
      {
        return this.hasPressureSensor;
      }

      set
      {
        this.hasPressureSensor = value;
        this.NotifyOfPropertyChange(() => this.HasPressureSensor);
        this.NotifyOfPropertyChange(() => this.ShowSensorsView);
      }
    }

    public bool HasTemperatureSensor
    {
      get
      {
        return this.hasTemperatureSensor;
      }

      set
      {
        this.hasTemperatureSensor = value;
        this.NotifyOfPropertyChange(() => this.HasTemperatureSensor);
        this.NotifyOfPropertyChange(() => this.ShowSensorsView);
      }
    }

    /// <summary>
    /// Shows a Yes/No error box. Every caller treats Yes as a request to send the same command
    /// again.
    /// </summary>
    MessageBoxResult ShowRetryErrorMessage(string messageText, string caption = "Command Failed")
    {
      messageText = "Command failed, would you like to retry?";
      return MessageBox.Show(messageText, caption, MessageBoxButton.YesNo, MessageBoxImage.Error);
    }

    /// <summary>
    /// Used in place of the box above when the caller passes commandsFollow; it has the same
    /// buttons and result.
    /// </summary>
    MessageBoxResult ShowRetryContinueErrorMessage(string messageText, string caption = "Command Failed")
    {
      messageText = "Command Failed, would you like to retry?";
      return MessageBox.Show(messageText, caption, MessageBoxButton.YesNo, MessageBoxImage.Error);
    }

    /// <summary>
    /// Commands need a selected transceiver with an open link and a non-empty address.
    /// </summary>
    bool IsTransceiverCommsOk()
    {
      return SelectedTransceiver != null && SelectedTransceiver.IsCommsOpen && !string.IsNullOrEmpty(Address);
    }


    /// <summary>
    /// Created on first use and cached, so the same command instance is used from then on.
    /// </summary>
    public ICommand TurnGyroOnCommand
    {
      get
      {
        if (this.turnGyroOnCommand == null)
        {
          this.turnGyroOnCommand = new AsyncDelegateCommand(this.TurnGyroOnAsync, this.CanTurnGyroOn);
        }

        return this.turnGyroOnCommand;
      }
    }

    /// <summary>
    /// Sends a user-defined sensor power-on command, updates the gyro status text, and offers a
    /// retry on failure.
    /// </summary>
    async Task TurnGyroOnAsync()
    {
      if (HasChanges())
      {
        this.SaveChanges();
      }

      bool commandSuccessful = false;
      var msgResult = MessageBoxResult.None;

      // With an empty address nothing is sent and no message is shown.
      if (!string.IsNullOrEmpty(Address))
      {
        // For example, Address "1203" and WakeUpTone "7" give "SENS:1203;7,PWR;ON;HRP".
        string tailCmdStr = $"SENS:{Address};{WakeUpTone},PWR;ON;HRP";
        var request = new UserDefinedRequest(tailCmdStr) { Timeout = SelectedTransceiver.TransceiverCommandTimeout(), RetryAttempts = 3};

        try
        {
          IsBusy = true;
          await requestProgressVM.SendRequestAsync(SelectedTransceiver, request, forceSend: true);

          // A null response counts as a failure, just like a bad status.
          if (request.Response != null && request.Response.ResponseStatus == ResponseStatus.Good)
          {
            MessageBox.Show("Lodestar enabled");
            SettledString = "On";
            GyroDataUpdateMessage = $"Gyro enabled at {TimeController.UtcNow.ToUserString()}";
            RevertChanges();
            commandSuccessful = true;
          }
          else
          {
            SettledString = "Unknown";
            GyroDataUpdateMessage = $"{TimeController.UtcNow.ToUserString()}: Failed to turn on Lodestar Gyro";
            msgResult = ShowRetryErrorMessage("Failed to turn on Lodestar Gyro");
          }
        }
        catch (Exception ex)
        {
          var sb = new StringBuilder();
          sb.AppendLine("Failed to turn on Lodestar Gyro");
          sb.AppendLine(ex.Message);
          SettledString = "Unknown";
          GyroDataUpdateMessage = $"{TimeController.UtcNow.ToUserString()}: Failed to turn on Lodestar Gyro";
          msgResult = ShowRetryErrorMessage(sb.ToString());
        }
        finally
        {
          IsBusy = false;
          // Runs on the UI dispatcher so WPF queries every command's CanExecute again now that
          // IsBusy is false.
          System.Windows.Application.Current.Dispatcher.Invoke(System.Windows.Input.CommandManager.InvalidateRequerySuggested);
        }

        // The retry happens after the finally block, so IsBusy has been cleared and the request is
        // built again. Each Yes adds one more nested call.
        if (!commandSuccessful && msgResult == MessageBoxResult.Yes)
        {
          await this.TurnGyroOnAsync();
        }
      }
    }

    public bool CanTurnGyroOn()
    {
      return !this.isBusy && this.IsTransceiverCommsOk();
    }

    /// <summary>
    /// Uses the same enablement as GetCommand: comms must be ready and no request can be running.
    /// </summary>
    public ICommand TurnGyroOffCommand
    {
      get
      {
        if (this.turnGyroOffCommand == null)
        {
          this.turnGyroOffCommand = new AsyncDelegateCommand(
              () => this.TurnGyroOff(),
              () => this.CanGet);
        }

        return this.turnGyroOffCommand;
      }
    }

    /// <summary>
    /// Follows the same flow as TurnGyroOnAsync but sends OFF. On success SettledString becomes
    /// "Off".
    /// </summary>
    async Task TurnGyroOff()
    {
      bool commandSuccessful = false;
      var msgResult = MessageBoxResult.None;
      if (!string.IsNullOrEmpty(Address))
      {
        string tailCmdStr = $"SENS:{Address};{WakeUpTone},PWR;OFF;HRP";
        var request = new UserDefinedRequest(tailCmdStr) { Timeout = SelectedTransceiver.TransceiverCommandTimeout(), RetryAttempts = 3 };

        try
        {
          await requestProgressVM.SendRequestAsync(SelectedTransceiver, request, forceSend: true);

          if (request.Response.ResponseStatus == ResponseStatus.Good)
          {
            MessageBox.Show("Lodestar disabled");
            SettledString = "Off";
            GyroDataUpdateMessage = $"{TimeController.UtcNow.ToUserString()}: Lodestar Gyro successfully turned off";
            RevertChanges();
            commandSuccessful = true;
          }
          else
          {
            msgResult = ShowRetryErrorMessage("Failed to turn off Lodestar Gyro");
            SettledString = "Unknown";
            GyroDataUpdateMessage = $"{TimeController.UtcNow.ToUserString()}: Failed to turn off Lodestar Gyro";
          }
        }
        catch (Exception ex)
        {
          var sb = new StringBuilder();
          sb.AppendLine("Failed to turn off Lodestar Gyro");
          sb.AppendLine(ex.Message);
          SettledString = "Unknown";

          GyroDataUpdateMessage = $"{TimeController.UtcNow.ToUserString()}: Failed to turn off Lodestar Gyro";
          msgResult = ShowRetryErrorMessage(sb.ToString());
        }
        finally
        {
          this.IsBusy = false;
          System.Windows.Application.Current.Dispatcher.Invoke(System.Windows.Input.CommandManager.InvalidateRequerySuggested);
        }

        if (!commandSuccessful && msgResult == MessageBoxResult.Yes)
        {
          await this.TurnGyroOff();
        }
      }
    }






    public ICommand SetBatteryOverrideCommand
    {
      get
      {
        if (this.setBatteryOverrideCommand == null)
        {
          this.setBatteryOverrideCommand = new AsyncDelegateCommand(
              () => this.SetBatteryOverride(),
              () => this.CanGet);
        }

        return this.setBatteryOverrideCommand;
      }
    }

    /// <summary>
    /// Asks the beacon to set its battery override. The model's override flag is set only when the
    /// reply echoes the override token.
    /// </summary>
    async Task SetBatteryOverride()
    {

      if (HasChanges())
      {
        this.SaveChanges();
      }
      bool commandSuccessful = false;
      var msgResult = MessageBoxResult.None;
      // Both the address and the UID text must be non-empty. Otherwise an explanatory box is shown
      // and nothing is sent.
      if (!string.IsNullOrEmpty(Address) && !string.IsNullOrEmpty(UID))
      {
        // For example, address "1203" and UID "A1" give "SC:1203,UA1,OV1".
        string tailCmdStr = $"SC:{Address},U{UID},OV1";
        var request = new UserDefinedRequest(tailCmdStr) { Timeout = SelectedTransceiver.TransceiverCommandTimeout(), RetryAttempts = 3 };

        try
        {
          await requestProgressVM.SendRequestAsync(SelectedTransceiver, request, forceSend: true);

          if (request.Response.ResponseStatus == ResponseStatus.Good)
          {
            // A good reply that does not contain "OV1" still reverts the edits. commandSuccessful
            // stays false and msgResult stays None, so there is no retry prompt and the override
            // flag is not changed.
            if (request.Response.Data.Contains("OV1"))
            {
              this.Compatt6.VolatileStatus.Override = true;
              Compatt6.NotifyChanged();
              commandSuccessful = true;
            }

            // Runs for any good reply, so the copies are reloaded from the model either way.
            RevertChanges();
          }
          else
          {
            msgResult = ShowRetryErrorMessage("Failed to set battery override.");
          }
        }
        catch (Exception ex)
        {
          var sb = new StringBuilder();
          sb.AppendLine("Failed to set battery override");
          sb.AppendLine(ex.Message);
          msgResult = ShowRetryErrorMessage(sb.ToString());
        }
        finally
        {
          this.IsBusy = false;
          System.Windows.Application.Current.Dispatcher.Invoke(System.Windows.Input.CommandManager.InvalidateRequerySuggested);
        }

        if (!commandSuccessful && msgResult == MessageBoxResult.Yes)
        {
          await this.SetBatteryOverride();
        }
      }
      else
      {
        MessageBox.Show("Unique ID and Address of the compatt must be known in order to set the battery override", "Error");
      }
    }

    /// <summary>
    /// Runs the full refresh chain in GetAsync.
    /// </summary>
    public ICommand GetCommand
    {
      get
      {
        if (this.getCommand == null)
        {
          this.getCommand = new AsyncDelegateCommand(
              () => this.GetAsync(),
              () => this.CanGet);
        }

        return this.getCommand;
      }
    }

    /// <summary>
    /// The shared predicate for most request commands. It needs comms ready and no request running.
    /// </summary>
    bool CanGet
    {
      get { return (this.IsTransceiverCommsOk() && !IsBusy); }
    }

    /// <summary>
    /// Reads three statuses in a fixed order. Each later read runs only if the previous one
    /// returned true, so declining a retry stops the chain. IsBusy covers the whole chain, because
    /// the inner methods do not set it.
    /// </summary>
    public async Task GetAsync()
    {
      if (HasChanges())
      {
        this.SaveChanges();
      }

      this.IsBusy = true;
      // GetFsAsync is called without commandsFollow, so a failure that is not retried returns
      // false and stops the chain here.
      if (await GetFsAsync())
      {
        if (await GetVsAsync())
        {
          // GetCsAsync also reads the secure configuration when the refreshed copy has HPR400
          // ranging enabled.
          await this.GetCsAsync();
        }
      }

      this.IsBusy = false;
      System.Windows.Application.Current.Dispatcher.Invoke(System.Windows.Input.CommandManager.InvalidateRequerySuggested);
    }

    /// <summary>
    /// Sends the edited configuration and, where needed, the secure configuration. The button is
    /// enabled only when CanSetCs finds a difference.
    /// </summary>
    public ICommand SetCSCommand
    {
      get
      {
        return this.setCsCommand ?? (this.setCsCommand = new AsyncDelegateCommand(this.SetCsNoReturnAsync, () => this.CanSetCs));
      }
    }

    /// <summary>
    /// Returns true when the edited configuration differs from the model by Equals. It also returns
    /// true when an edited secure configuration differs. A missing configuration copy, a running
    /// request or comms not ready all give false.
    /// </summary>
    bool CanSetCs
    {
      get
      {
        if (this.configurationStatus == null || this.IsBusy || !this.IsTransceiverCommsOk())
        {
          return false;
        }

        // Any configuration difference is enough, even if the secure configuration matches.
        if (!this.configurationStatus.Equals(this.Compatt6.ConfigurationStatus))
        {
          return true;
        }

        // A null secure copy never counts as a change.
        if (this.secureConfiguration != null && !this.secureConfiguration.Equals(this.Compatt6.SecureConfiguration))
        {
          return true;
        }

        return false;
      }
    }

    /// <summary>
    /// Sends the configuration first and the secure configuration last. The final step checks the
    /// ranging flag on the copy that has already been refreshed from the device.
    /// </summary>
    private async Task SetCsNoReturnAsync()
    {
      var success = true;
      // The set and the read below rebuild the edited copies from the model, so an edited secure
      // configuration is kept here and put back after them.
      var editedSecureConfiguration = this.secureConfiguration != null && !this.secureConfiguration.Equals(this.Compatt6.SecureConfiguration) ? this.secureConfiguration : null;
      // When only the secure configuration differs, the configuration set and the read are both
      // skipped and the method goes straight to the final check.
      if (!this.configurationStatus.Equals(this.Compatt6.ConfigurationStatus))
      {
        success = await this.SetCsAsync();

        // A successful SetCsAsync has already reloaded configurationStatus from the device reply,
        // so this tests the ranging state the beacon accepted. The read fills the model's secure
        // configuration, which SetScAsync compares against.
        if (this.configurationStatus.EnableHPR400Ranging && success == true)
        {
          success = await this.GetScAsync();
        }

        if (editedSecureConfiguration != null)
        {
          this.SecureConfiguration = editedSecureConfiguration;
        }
      }

      // The secure configuration is sent only when every earlier step succeeded, ranging is on,
      // and the kept copy still differs from the model. With ranging off, secure edits are never
      // sent.
      if (success && this.configurationStatus.EnableHPR400Ranging && this.secureConfiguration != null && !this.secureConfiguration.Equals(this.Compatt6.SecureConfiguration))
      {
        await this.SetScAsync();
      }
    }

    /// <summary>
    /// Sends a configuration request in which only the fields that differ from the model are set.
    /// It returns true when the beacon replied good, either on the first attempt or on a retry the
    /// user accepted.
    /// </summary>
    private async Task<bool> SetCsAsync()
    {
      // SaveChanges does not write configuration fields, so the edited configuration is still
      // pending afterwards and the differences below remain visible.
      if (HasChanges())
      {
        this.SaveChanges();
      }

      bool commandSuccessful = false;
      var msgResult = MessageBoxResult.None;

      this.IsBusy = true;
      var request = new RequestConfigurationStatus(this.Compatt6);
      request.Timeout = SelectedTransceiver.TransceiverCommandTimeout();
      request.RetryAttempts = 3;

      // Each comparison sets a field only if it changed. For example, if only LinearGain was
      // edited, the request carries just that field.
      if (this.ConfigurationStatus.NavigationPowerLevel != this.Compatt6.ConfigurationStatus.NavigationPowerLevel)
      {
        request.NavigationPowerLevel = this.ConfigurationStatus.NavigationPowerLevel;
      }

      if (this.ConfigurationStatus.TelemetryDataPowerLevel != this.Compatt6.ConfigurationStatus.TelemetryDataPowerLevel)
      {
        request.TelemetryDataPowerLevel = this.ConfigurationStatus.TelemetryDataPowerLevel;
      }

      if (this.ConfigurationStatus.LinearGain != this.Compatt6.ConfigurationStatus.LinearGain)
      {
        request.LinearGain = this.ConfigurationStatus.LinearGain;
      }

      if (this.ConfigurationStatus.BlockingDelay != this.Compatt6.ConfigurationStatus.BlockingDelay)
      {
        request.BlockingDelay = this.ConfigurationStatus.BlockingDelay;
      }

      if (this.ConfigurationStatus.ReceiverWait != this.Compatt6.ConfigurationStatus.ReceiverWait)
      {
        request.ReceiverWait = this.ConfigurationStatus.ReceiverWait;
      }

      if (this.ConfigurationStatus.TransmitterWait != this.Compatt6.ConfigurationStatus.TransmitterWait)
      {
        request.TransmitterWait = this.ConfigurationStatus.TransmitterWait;
      }

      if (this.ConfigurationStatus.TurnAroundTime != this.Compatt6.ConfigurationStatus.TurnAroundTime)
      {
        request.TurnAroundTime = this.ConfigurationStatus.TurnAroundTime;
      }

      if (this.ConfigurationStatus.CISChannel != this.Compatt6.ConfigurationStatus.CISChannel)
      {
        request.CIS = this.ConfigurationStatus.CISChannel;
      }

      // Changing the ranging flag also sets the activity time. Turning ranging on sets Permanent,
      // and turning it off sets H16.
      if (this.ConfigurationStatus.EnableHPR400Ranging != this.Compatt6.ConfigurationStatus.EnableHPR400Ranging)
      {
        request.EnableHPRInterrogation = this.ConfigurationStatus.EnableHPR400Ranging;
        if (request.EnableHPRInterrogation == true)
        {
          request.ActivityTime = ActivityTime.Permanent;
        }
        else if (request.EnableHPRInterrogation == false)
        {
          request.ActivityTime = ActivityTime.H16;
        }
      }

      try
      {
        await requestProgressVM.SendRequestAsync(this.SelectedTransceiver, request, forceSend: true);

        if (request.ConfigurationStatusResponse.ResponseStatus == ResponseStatus.Good)
        {
          // The device's reply replaces the model's configuration. RevertChanges then rebuilds the
          // edited copy from that reply.
          this.Compatt6.ConfigurationStatus = request.ConfigurationStatusResponse.ConfigurationStatus;
          Compatt6.NotifyChanged();
          RevertChanges();
          commandSuccessful = true;
        }
        else
        {
          msgResult = ShowRetryErrorMessage("Failed to set configuration status.");
        }
      }
      catch (Exception ex)
      {
        var sb = new StringBuilder();
        sb.AppendLine("Failed to set configuration status.");
        sb.AppendLine(ex.Message);
        msgResult = ShowRetryErrorMessage(sb.ToString());
      }
      finally
      {
        this.IsBusy = false;
        System.Windows.Application.Current.Dispatcher.Invoke(System.Windows.Input.CommandManager.InvalidateRequerySuggested);
      }

      // On failure the edited copy has not been reverted, so the retry rebuilds the same field
      // differences.
      if (!commandSuccessful && msgResult == MessageBoxResult.Yes)
      {
        commandSuccessful = await this.SetCsAsync();
      }

      return commandSuccessful;
    }

    public ICommand FsCompattCommand
    {
      get
      {
        return this.fsCompattCommand ?? (this.fsCompattCommand = new AsyncDelegateCommand(this.GetFsNoReturnAsync, () => this.CanGet));
      }
    }

    /// <summary>
    /// Wraps a single fixed status read in IsBusy. The dispatcher requery happens inside
    /// GetFsAsync.
    /// </summary>
    private async Task GetFsNoReturnAsync()
    {
      if (HasChanges())
      {
        this.SaveChanges();
      }

      this.IsBusy = true;
      await this.GetFsAsync();
      this.IsBusy = false;
    }

    /// <summary>
    /// Reads the beacon's fixed status. It returns true when the read succeeds on the first try or
    /// on a retry accepted with Yes. commandsFollow only switches which error box is shown and is
    /// passed on to retries.
    /// </summary>
    private async Task<bool> GetFsAsync(bool commandsFollow = false)
    {
      bool commandSuccessful = false;
      var msgResult = MessageBoxResult.None;

      string errorMessage = "Failed to get fixed status";
      try
      {
        var request = new RequestFixedStatus(this.Compatt6);
        request.Timeout = SelectedTransceiver.TransceiverCommandTimeout();
        request.RetryAttempts = 3;

        await this.requestProgressVM.SendRequestAsync(this.SelectedTransceiver, request, forceSend: true);

        if (request.FixedStatusResponse.ResponseStatus == ResponseStatus.Good)
        {
          // New fixed status changes Frequency, Firmware and UID, and through RevertChanges it
          // also resets AvailablePowerList from the transducer.
          this.Compatt6.FixedStatus = request.FixedStatusResponse.FixedStatus;
          this.Compatt6.NotifyChanged();
          RevertChanges();
          commandSuccessful = true;
        }
        else
        {
          msgResult = commandsFollow ? ShowRetryContinueErrorMessage(errorMessage) : ShowRetryErrorMessage(errorMessage);
        }
      }
      catch (Exception ex)
      {
        var sb = new StringBuilder();
        sb.AppendLine(errorMessage);
        sb.AppendLine(ex.Message);
        msgResult = commandsFollow ? ShowRetryContinueErrorMessage(sb.ToString()) : ShowRetryErrorMessage(sb.ToString());
      }
        finally
      {
        System.Windows.Application.Current.Dispatcher.Invoke(System.Windows.Input.CommandManager.InvalidateRequerySuggested);
      }

      if (!commandSuccessful && msgResult == MessageBoxResult.Yes)
      {
        commandSuccessful = await GetFsAsync(commandsFollow);
      }
      return commandSuccessful || (commandsFollow && msgResult == MessageBoxResult.None);

    }

    /// <summary>
    /// Its enable test is written inline but matches CanGet.
    /// </summary>
    public ICommand VsCompattCommand
    {
      get
      {
        return this.vsCompattCommand ?? (this.vsCompattCommand = new AsyncDelegateCommand(this.GetVsNoReturnAsync, () => (this.IsTransceiverCommsOk() && !this.IsBusy)));
      }
    }

    private async Task GetVsNoReturnAsync()
    {
      if (HasChanges())
      {
        this.SaveChanges();
      }

      this.IsBusy = true;
      await this.GetVsAsync();
      this.IsBusy = false;
    }

    /// <summary>
    /// Reads volatile status with the same prompt and return rules as GetFsAsync, but without a
    /// finally block.
    /// </summary>
    private async Task<bool> GetVsAsync(bool commandsFollow = false)
    {
      bool commandSuccessful = false;
      var msgResult = MessageBoxResult.None;

      string errorMessage = "Failed to get volatile status.";
      try
      {
        var request = new RequestVolatileStatus(this.Compatt6);
        request.RetryAttempts = 3;
        request.Timeout = SelectedTransceiver.TransceiverCommandTimeout();
        await requestProgressVM.SendRequestAsync(this.SelectedTransceiver, request, forceSend: true);

        if (request.VolatileStatusResponse.ResponseStatus == ResponseStatus.Good)
        {
          // The replaced volatile status supplies WakeUpTone and HPRChannel, which the gyro
          // commands also use.
          this.Compatt6.VolatileStatus = request.VolatileStatusResponse.VolatileStatus;
          this.Compatt6.NotifyChanged();
          RevertChanges();
          commandSuccessful = true;
        }
        else
        {
          msgResult = commandsFollow ? ShowRetryContinueErrorMessage(errorMessage) : ShowRetryErrorMessage(errorMessage);
        }
      }
      catch (Exception ex)
      {
        var sb = new StringBuilder();
        sb.AppendLine(errorMessage);
        sb.AppendLine(ex.Message);
        msgResult = commandsFollow ? ShowRetryContinueErrorMessage(errorMessage) : ShowRetryErrorMessage(errorMessage);
      }

      if (!commandSuccessful && msgResult == MessageBoxResult.Yes)
      {
        commandSuccessful = await GetVsAsync(commandsFollow);
      }

      return commandSuccessful || (commandsFollow && msgResult == MessageBoxResult.None);

    }

    /// <summary>
    /// Always true, so HPR mode controls are always offered.
    /// </summary>
    public bool HasHprMode
    {
      get
      {
        return true;
      }
    }

    /// <summary>
    /// Reads the edited copy, not the model, so toggling the ranging flag in the editor changes
    /// this before anything is sent. It is false while no copy exists.
    /// </summary>
    public bool HprModeEnabled
    {
      get
      {
        return this.configurationStatus != null && this.configurationStatus.EnableHPR400Ranging;
      }
    }


    /// <summary>
    /// Sends the HPR and BatteryOverride values that differ from the model's secure configuration,
    /// so the model must already hold one. No value is returned; only a Yes on failure leads to a
    /// retry.
    /// </summary>
    private async Task SetScAsync()
    {
      if (HasChanges())
      {
        this.SaveChanges();
      }

      bool commandSuccessful = false;
      var msgResult = MessageBoxResult.None;

      this.IsBusy = true;
      // The request carries the UID from the edited secure configuration.
      var request = new RequestSecureConfiguration(this.Compatt6, this.SecureConfiguration.UID);
      request.Timeout = SelectedTransceiver.TransceiverCommandTimeout();
      request.RetryAttempts = 3;

      // As in SetCsAsync, only the fields that changed are set on the request.
      if (this.SecureConfiguration.HPR != this.Compatt6.SecureConfiguration.HPR)
        {
          request.HPR = SecureConfiguration.HPR;
        }

        if (this.SecureConfiguration.BatteryOverride != this.Compatt6.SecureConfiguration.BatteryOverride)
        {
          request.BatteryOverride = this.SecureConfiguration.BatteryOverride;
        }

      try
      {
        await requestProgressVM.SendRequestAsync(this.SelectedTransceiver, request, forceSend: true);

        if (request.SecureConfigurationResponse.ResponseStatus == ResponseStatus.Good)
        {
          this.Compatt6.SecureConfiguration = request.SecureConfigurationResponse.SecureConfiguration;
          Compatt6.NotifyChanged();
          RevertChanges();
          commandSuccessful = true;
        }
        else
        {
          msgResult = ShowRetryErrorMessage("Failed to set secure configuration status.");
        }
      }
      catch (Exception ex)
      {
        var sb = new StringBuilder();
        sb.AppendLine("Failed to set secure configuration status.");
        sb.AppendLine(ex.Message);
        msgResult = ShowRetryErrorMessage(sb.ToString());
      }
      finally
      {
        this.IsBusy = false;
        System.Windows.Application.Current.Dispatcher.Invoke(System.Windows.Input.CommandManager.InvalidateRequerySuggested);
      }

      if (!commandSuccessful && msgResult == MessageBoxResult.Yes)
      {
        await this.SetScAsync();
      }
    }

    /// <summary>
    /// Requires an edited secure configuration as well as ready comms and no running request.
    /// </summary>
    public bool CanSetSc()
    {
      return this.IsTransceiverCommsOk() && !this.IsBusy && this.SecureConfiguration != null;
    }

    /// <summary>
    /// Reads the configuration only; the secure configuration follows when ranging is enabled.
    /// </summary>
    public ICommand GetCSCommand
    {
      get
      {
        return this.getCsCommand ?? (this.getCsCommand = new AsyncDelegateCommand(this.GetCsNoReturnAsync, () => (this.CanGet)));
      }
    }

    private async Task GetCsNoReturnAsync()
    {
      if (HasChanges())
      {
        this.SaveChanges();
      }

      this.IsBusy = true;
      await this.GetCsAsync();
      this.IsBusy = false;
    }

    /// <summary>
    /// Sends either a plain configuration read or a request prepared by the caller, and stores the
    /// reply in the model.
    /// </summary>
    private async Task<bool> GetCsAsync(RequestConfigurationStatus request = null)
    {
      bool commandSuccessful = false;
      var msgResult = MessageBoxResult.None;

      // With no request supplied, a fresh read-only request for this beacon is built.
      if (request == null)
      {
        request = new RequestConfigurationStatus(this.Compatt6);
      }

      try
      {
        // These settings overwrite any retry count or timeout the caller put on the request.
        request.RetryAttempts = 3;
        request.Timeout = SelectedTransceiver.TransceiverCommandTimeout();
        await requestProgressVM.SendRequestAsync(this.SelectedTransceiver, request, forceSend: true);

        if (request.ConfigurationStatusResponse.ResponseStatus == ResponseStatus.Good)
        {
          this.Compatt6.ConfigurationStatus = request.ConfigurationStatusResponse.ConfigurationStatus;
          Compatt6.NotifyChanged();
          RevertChanges();
          commandSuccessful = true;
        }
        else
        {
          msgResult = ShowRetryErrorMessage("Failed to get configuration status.");
        }
      }
      catch (Exception ex)
      {
        var sb = new StringBuilder();
        sb.AppendLine("Failed to get configuration status.");
        sb.AppendLine(ex.Message);
        msgResult = ShowRetryErrorMessage(sb.ToString());
      }
      finally
      {
        System.Windows.Application.Current.Dispatcher.Invoke(System.Windows.Input.CommandManager.InvalidateRequerySuggested);
      }

      if (!commandSuccessful && msgResult == MessageBoxResult.Yes)
      {
        // The retry passes the same request, so a caller-built request (for example from
        // AssignPowerAndSignalAsync) is sent again as built.
        commandSuccessful = await this.GetCsAsync(request);
      }

      // After the configuration status is read, HPR400 ranging being enabled also triggers a
      // secure-configuration read. Its result is combined with the return value, so the caller
      // sees success only when both requests succeeded.
      if (this.ConfigurationStatus != null)
      {
        if (this.ConfigurationStatus.EnableHPR400Ranging == true)
        {
          commandSuccessful &= await this.GetScAsync();
        }
      }

      return commandSuccessful;
    }

    /// <summary>
    /// Reads the secure configuration into the model. RevertChanges then replaces the edited secure
    /// copy, which is why SetCsNoReturnAsync puts its kept copy back afterwards.
    /// </summary>
    private async Task<bool> GetScAsync()
    {
      bool commandSuccessful = false;
      var msgResult = MessageBoxResult.None;

      try
      {
        // The UID argument is null here, while SetScAsync passes the edited UID.
        var request = new RequestSecureConfiguration(this.Compatt6, null);
        request.RetryAttempts = 3;
        request.Timeout = SelectedTransceiver.TransceiverCommandTimeout();
        await requestProgressVM.SendRequestAsync(this.SelectedTransceiver, request, forceSend: true);

        if (request.SecureConfigurationResponse.ResponseStatus == ResponseStatus.Good)
        {
          this.Compatt6.SecureConfiguration = request.SecureConfigurationResponse.SecureConfiguration;
          Compatt6.NotifyChanged();
          RevertChanges();
          commandSuccessful = true;
        }
        else
        {
          msgResult = ShowRetryErrorMessage("Failed to get configuration status.");
        }
      }
      catch (Exception ex)
      {
        var sb = new StringBuilder();
        sb.AppendLine("Failed to get configuration status.");
        sb.AppendLine(ex.Message);
        msgResult = ShowRetryErrorMessage(sb.ToString());
      }
      finally
      {
        System.Windows.Application.Current.Dispatcher.Invoke(System.Windows.Input.CommandManager.InvalidateRequerySuggested);
      }

      if (!commandSuccessful && msgResult == MessageBoxResult.Yes)
      {
        commandSuccessful = await this.GetScAsync();
      }

      return commandSuccessful;
    }





    /// <summary>
    /// A new RelayCommand is built on every read instead of being cached like the other commands.
    /// </summary>
    public ICommand ConfigureTransceiverCommand
    {
      get
      {
        return new RelayCommand(
              param => this.ConfigureTransceiver(),
              param => this.CanConfigureTransceiver);
      }
    }

    /// <summary>
    /// Opens the selected transceiver's configuration view model as a modal dialog through
    /// Caliburn.Micro's IWindowManager. Any exception is only written to the trace output.
    /// </summary>
    void ConfigureTransceiver()
    {
      try
      {
        var vm = this.SelectedTransceiver.ConfigurationViewModel;
        IoC.Get<IWindowManager>().ShowDialog(vm);
      }
      catch (Exception ex)
      {
        Trace.WriteLine(ex.Message);
      }
    }

    bool CanConfigureTransceiver
    {
      get
      {
        return this.SelectedTransceiver != null && !IsBusy;
      }
    }

    /// <summary>
    /// A generic command whose parameter picks the link status option sent with the request.
    /// </summary>
    public ICommand GetLinkStatusCommand
    {
      get
      {
        return this.getLinkStatusCommand
          ?? (this.getLinkStatusCommand = new AsyncDelegateCommand<LinkStatusOption>(
            this.GetLinkStatusAsync, 
            this.CanGetLinkStatus));
      }
    }


    /// <summary>
    /// Saves edits, marks the editor busy and runs the query. Failures reported by the beacon are
    /// handled with retry prompts inside QueryLinkStatusAsync. The catch here only covers
    /// exceptions that escape it.
    /// </summary>
    public async Task GetLinkStatusAsync(LinkStatusOption option)
    {
      if (HasChanges())
      {
        this.SaveChanges();
      }
      try
      {
        this.IsBusy = true;
        await this.QueryLinkStatusAsync(option);
      }
      catch 
      {
        MessageBox.Show("Error getting link status data", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
      }
      finally
      {
        this.IsBusy = false;
        System.Windows.Application.Current.Dispatcher.Invoke(System.Windows.Input.CommandManager.InvalidateRequerySuggested);
      }
    }

    private bool CanGetLinkStatus(LinkStatusOption option)
    {
      return this.CanGet;
    }

    /// <summary>
    /// Queries acoustic link data for the given option and stores the reply in the model. It offers
    /// a retry on failure and returns whether the last attempt succeeded.
    /// </summary>
    private async Task<bool> QueryLinkStatusAsync(LinkStatusOption option)
    {
      var request = new RequestAcousticLink(this.Compatt6);
      bool commandSuccessful = false;
      var msgResult = MessageBoxResult.None;

      try
      {
        request.RetryAttempts = 3;
        request.Timeout = SelectedTransceiver.TransceiverCommandTimeout();
        // The same option is kept for every retry, because each recursive call receives it again.
        request.Option = option;
        await requestProgressVM.SendRequestAsync(this.SelectedTransceiver, request, forceSend: true);

        if (request.AcousticLinkResponse.ResponseStatus == ResponseStatus.Good)
        {
          // RevertChanges then copies this data into AcousticLinkData, which rebuilds its view
          // model.
          this.Compatt6.AcousticLinkData = request.AcousticLinkResponse.AcousticLinkData;
          Compatt6.NotifyChanged();
          RevertChanges();
          commandSuccessful = true;
        }
        else
        {
          msgResult = ShowRetryErrorMessage("Failed to get acoustic link status.");
        }
      }
      catch (Exception ex)
      {
        var sb = new StringBuilder();
        sb.AppendLine("Failed to get acoustic link status.");
        sb.AppendLine(ex.Message);
        msgResult = ShowRetryErrorMessage(sb.ToString());
      }

      if (!commandSuccessful && msgResult == MessageBoxResult.Yes)
      {
        commandSuccessful = await this.QueryLinkStatusAsync(option);
      }

      return commandSuccessful;
    }

    /// <summary>
    /// Runs the base cancel, stops the running request if it can still be cancelled, and then drops
    /// all edits by reloading from the model.
    /// </summary>
    public override void Cancel()
    {
      base.Cancel();

      if (this.RequestProgressVM != null)
      {
        if (this.RequestProgressVM.CanCancel())
        {
          this.RequestProgressVM.Cancel();
        }
      }

      RevertChanges();
    }

    /// <summary>
    /// Returns true only while the shared progress view model reports a request that can be
    /// cancelled.
    /// </summary>
    public override bool CanCancel()
    {
      if (RequestProgressVM != null)
      {
        if (RequestProgressVM.CanCancel())
        {
          return true;
        }
      }

      return false;
    }
    public override void InitializeData()
    { 
    }

    /// <summary>
    /// Compares the address and the five sensor flags with the model. Configuration and secure
    /// configuration edits are not counted here; CanSetCs tracks them. A cancellable request
    /// running while busy also counts as a change.
    /// </summary>
    public override bool HasChanges()
    {
      if (base.HasChanges() || this.Compatt6.Address != this.address)
      {
        return true;
      }

      if (this.HasGyro != this.Compatt6.HasGyro)
      {
        return true;
      }

      if (this.HasInclinometer != this.Compatt6.HasInclinometer)
      {
        return true;
      }

      if (this.HasPressureSensor != this.Compatt6.HasPressureSensor)
      {
        return true;
      }

      if (this.HasSoundVelocimeter != this.Compatt6.HasSoundVelocimeter)
      {
        return true;
      }

      if (this.Compatt6.HasTemperatureSensor != this.HasTemperatureSensor)
      {
        return true;
      }

      // Both conditions are needed, so a busy state with nothing cancellable does not count as a
      // change.
      if (this.CanCancel())
      {
        if (this.IsBusy)
        {
          return true;
        }
      }

      return false;
    }

    /// <summary>
    /// Writes the address and transceiver to the model. It updates the sensor options only when at
    /// least one flag differs from the model.
    /// </summary>
    public override void SaveChanges()
    {
      base.SaveChanges();

      this.Compatt6.Address = this.address;
      this.Compatt6.Transceiver = this.SelectedTransceiver;

      var options = FixedStatusSensors.None;

      // When any flag differs, the full mask is rebuilt from all five current flags. For example,
      // gyro and pressure on with the rest off gives Gyro | Pressure, and all flags off gives
      // None.
      if (this.HasGyro != this.Compatt6.HasGyro || this.HasInclinometer != this.Compatt6.HasInclinometer || this.HasPressureSensor != this.Compatt6.HasPressureSensor || this.HasSoundVelocimeter != this.Compatt6.HasSoundVelocimeter || this.Compatt6.HasTemperatureSensor != this.HasTemperatureSensor)
      {
        if (this.HasGyro)
        {
          options |= FixedStatusSensors.Gyro;
        }

        if (this.HasInclinometer)
        {
          options |= FixedStatusSensors.Inc;
        }

        if (this.HasPressureSensor)
        {
          options |= FixedStatusSensors.Pressure;
        }

        if (this.HasSoundVelocimeter)
        {
          options |= FixedStatusSensors.SoundVelocity;
        }

        if (this.HasTemperatureSensor)
        {
          options |= FixedStatusSensors.Temperature;
        }

        // Called only inside the difference check, so saving with unchanged sensor flags leaves
        // the model's options as they were.
        this.Compatt6.SetOptions(options);
      }

      this.Compatt6.NotifyChanged();
    }

    /// <summary>
    /// The editor is valid whenever no request is running; validation errors do not affect it.
    /// </summary>
    public override bool IsValid()
    {
      return !this.IsBusy;
    }

    /// <summary>
    /// Reloads every editable copy from the model and cancels a cancellable request that is still
    /// running.
    /// </summary>
    public sealed override void RevertChanges()
    {
      base.RevertChanges();

      // When the beacon is another type, only the base revert runs.
      var compatt6 = this.Beacon as Models.Compatt6;
      if (compatt6 == null)
      {
        return;
      }

      // The transceiver is restored before the address, so the address is set against the model's
      // transceiver.
      this.SelectedTransceiver = compatt6.Transceiver;
      // If the address crosses the 5000 boundary here, the channel is reset on the current
      // configuration view model. The copy created below then replaces it when the model has a
      // configuration status.
      this.Address = compatt6.Address;

      this.HasGyro = compatt6.HasGyro;
      this.HasInclinometer = compatt6.HasInclinometer;
      this.HasPressureSensor = compatt6.HasPressureSensor;
      this.HasSoundVelocimeter = compatt6.HasSoundVelocimeter;
      this.HasTemperatureSensor = compatt6.HasTemperatureSensor;

      // The power list is reset only when a transducer is known. Otherwise it keeps its earlier
      // entries.
      if (compatt6.HasFixedStatus && compatt6.FixedStatus.Transducer != null)
      {
        this.AvailablePowerList.Reset(compatt6.FixedStatus.Transducer.Power);
      }

      // Copy constructors keep editor changes away from the model. When the model lacks a part,
      // the earlier editable copy stays in place.
      if (compatt6.HasConfigurationStatus)
      {
        ConfigurationStatus = new ConfigurationStatus6G(compatt6.ConfigurationStatus);
      }

      if (compatt6.HasSecureConfiguration)
      {
        this.SecureConfiguration = new SecureConfiguration(compatt6.SecureConfiguration);
      }

      if (compatt6.HasAcousticLinkData)
      {
        this.AcousticLinkData = new AcousticLinkData(compatt6.AcousticLinkData);
      }

      // Only a request that can be cancelled while busy is stopped, so reverting after a completed
      // request does not cancel anything.
      if (this.CanCancel())
      {
        if (this.IsBusy)
        {
          RequestProgressVM.Cancel();
        }
      }

      this.NotifyOfPropertyChange(string.Empty);

    }

    /// <summary>
    /// No object-level error is reported; errors come only from the per-property indexer.
    /// </summary>
    public string Error
    {
      get
      {
        return null;
      }
    }

    /// <summary>
    /// Shows the result of the last indexer run. A field that has never been validated leaves it
    /// false.
    /// </summary>
    public bool IsError()
    {
      return error;
    }

    /// <summary>
    /// Only "Name" is checked. For any other property the indexer returns null and leaves the mask
    /// as it is.
    /// </summary>
    public string this[string property]
    {
      get
      {
        string message = null;
        switch (property)
        {
          case "Name":
            if (string.IsNullOrEmpty(this.Name))
            {
              message = "Name cannot be empty!";
              propertyError |= PropertyFields.Name;
            }
            else
              propertyError &= ~PropertyFields.Name;
            break;
        }

        // For example, an empty Name sets bit 1, so the mask is 1 and error becomes true. A later
        // non-empty Name clears the bit, so the mask returns to 0 and error becomes false.
        error = (propertyError > 0);
        return message;
      }
    }

    /// <summary>
    /// The command parameter is the sensor name string that GetSensorAsync matches.
    /// </summary>
    public ICommand GetSensorCommand
    {
      get
      {
        return this.getSensorCommand
            ?? (this.getSensorCommand = new AsyncDelegateCommand<string>(
                    this.GetSensorAsync,
                    param => this.CanGet));
      }
    }

    /// <summary>
    /// Saves edits, marks the editor busy and reads the one sensor named by param. The names
    /// "Gyro", "Inclinometer", "Pressure", "Temperature" and "SoundVelocimeter" must match exactly.
    /// Any other value sends nothing but still toggles IsBusy.
    /// </summary>
    private async Task GetSensorAsync(string param)
    {
      if (HasChanges())
      {
        this.SaveChanges();
      }
      try
      {
        this.IsBusy = true;
        if (param == "Gyro")
        {
          await this.GetGyroDataAsync();
        }
        
        if (param == "Inclinometer")
        {
          await this.GetInclinometerDataAsync();
        }

        if (param == "Pressure")
        {
          await this.GetPressureDataAsync();
        }

        if (param == "Temperature")
        {
          await this.GetTemperatureDataAsync();
        }

        if (param == "SoundVelocimeter")
        {
          await this.GetVelocimeterDataAsync();
        }
      }
      catch
      {
        MessageBox.Show("Error getting sensor data", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
      }
      finally
      {
        this.IsBusy = false;
        System.Windows.Application.Current.Dispatcher.Invoke(System.Windows.Input.CommandManager.InvalidateRequerySuggested);
      }
    }

    /// <summary>
    /// Reads heading, roll and pitch over a 20-second window. It then sets the angles, the settled
    /// flag and the status texts according to the data's age and the error flags in the reply.
    /// </summary>
    private async Task GetGyroDataAsync()
    {
      try
      {
        // Cleared before the request, so a failed read leaves the gyro reported as not settled.
        IsGyroSettled = false;
        var gettingDataDuration = TimeSpan.FromSeconds(20);
        RequestSensorData request = new RequestSensorData(this.Compatt6, SensorType.HeadingRollPitch, gettingDataDuration);
        // The timeout covers the transceiver's own timeout plus the collection window. For
        // example, 5 s plus 20 s gives 25 s.
        request.Timeout = SelectedTransceiver.TransceiverCommandTimeout() + gettingDataDuration;
        request.RetryAttempts = 3;
        await this.requestProgressVM.SendRequestAsync(this.SelectedTransceiver, request, forceSend: true);

        if (request.SensorDataResponse != null && !request.SensorDataResponse.HasErrors)
        {
          if (request.SensorDataResponse.ResponseStatus == ResponseStatus.Good)
          {
            // Only the first heading/roll/pitch record is used. If none is present, the displayed
            // values are left unchanged.
            var data = request.SensorDataResponse.SensorData.FirstOrDefault(s => s is HeadingRollPitchData) as HeadingRollPitchData;
            if (data != null)
            {
              PitchSensorData = data.Pitch;
              RollSensorData = data.Roll;
              HeadingSensorData = data.Heading;

              // If data age > 10 sec, GyroDataUpdateMessage = "AGE WARNING: Age of Data..."
              if (data.Age < TimeSpan.FromSeconds(10))
              {
                // For example, data that is 4 s old counts as fresh. The settled flag from the
                // device then decides between "On, Settled" and "On, UNSETTLED".
                GyroDataUpdateMessage = $"Updated at {data.Time.ToDateTimeUserString()}, No errors, Age of Data: {data.Age.ToAgeString()}, {(data.IsSettled ? "Settled" : "UNSETTLED")}";
                IsGyroSettled = data.IsSettled;
                SettledString = IsGyroSettled ? "On, Settled" : "On, UNSETTLED";
              }
              else
              {
                GyroDataUpdateMessage = $"Updated at {data.Time.ToDateTimeUserString()}, AGE WARNING: Age of Data: {data.Age.ToAgeString()}"; 
                SettledString = "Unknown";
                IsGyroSettled = false;
              }
            }
          }
        }
        else
        {
          // With an error reply or no reply, the angles are cleared before the error flags are
          // checked.
          InvalidateGyroSensorData();
          if (request.SensorDataResponse != null)
          {
            var sb = new StringBuilder();
            sb.Append($"Updated at {TimeController.UtcNow.ToDateTimeUserString()}, ");
            sb.Append("Errors: ");
            // The age error flag sets the status to "Off". The decode error only changes the
            // message text, and if both flags are set the decode text wins.
            if (request.SensorDataResponse.Error.HasFlag(SensorError.AgeOlderThan60s))
            {
              sb.Append("ER1 (Age older than 60 seconds), ");
              SettledString = "Off";
              GyroDataUpdateMessage = $"{TimeController.UtcNow.ToUserString()}: Attempt to read gyro resulted in ER1 - Gyro is off";
            }

            if (request.SensorDataResponse.Error.HasFlag(SensorError.DecodeError))
            {
              sb.Append("Decode Error");

              GyroDataUpdateMessage = $"{TimeController.UtcNow.ToUserString()}: Error decoding gyro response.";
            }

            if (request.SensorDataResponse.SensorData != null)
            {
              var gyroData = request.SensorDataResponse.SensorData.FirstOrDefault(s => s is HeadingRollPitchData) as HeadingRollPitchData;
              if (gyroData != null)
              {
                sb.Append($"Age of Data: {gyroData.Age.ToAgeString()}");
                if (!gyroData.IsSettled)
                {
                  sb.Append("UNSETTLED");
                }
              }
            }
          }
        }
      }
      catch
      {
        this.InvalidateGyroSensorData();
      }
    }

    /// <summary>
    /// Reads pitch and roll over a 20-second window. These are the same properties the gyro fills,
    /// so the last sensor read decides what is shown.
    /// </summary>
    private async Task GetInclinometerDataAsync()
    {
      try
      {
        var gettingDataDuration = TimeSpan.FromSeconds(20);
        RequestSensorData request = new RequestSensorData(this.Compatt6, SensorType.Inclination, gettingDataDuration);
        request.Timeout = SelectedTransceiver.TransceiverCommandTimeout() + gettingDataDuration;
        request.RetryAttempts = 3;
        await this.requestProgressVM.SendRequestAsync(this.SelectedTransceiver, request, forceSend: true);

        if (request.SensorDataResponse != null && !request.SensorDataResponse.HasErrors)
        {
          if (request.SensorDataResponse.ResponseStatus == ResponseStatus.Good)
          {
            var data = request.SensorDataResponse.SensorData.FirstOrDefault(s => s is InclinationData) as InclinationData;
            if (data != null)
            {
              PitchSensorData = data.Pitch;
              RollSensorData = data.Roll;
              // The age text uses the record's age and the current time, and is shared with the
              // gyro pitch/roll display.
              PitchRollAge = $"Data Age: {data.Age.ToAgeSecondsString()} at {TimeController.UtcNow.ToUserString()}";
            }
          }
        }
        else
        {
          this.InvalidateIncloSensorData();
        }
      }
      catch
      {
        this.InvalidateIncloSensorData();
      }
    }

    /// <summary>
    /// Reads sound velocity over a 20-second window. Any failure or exception sets the value to
    /// invalid and clears the age text.
    /// </summary>
    private async Task GetVelocimeterDataAsync()
    {
      try
      {
        var gettingDataDuration = TimeSpan.FromSeconds(20);
        RequestSensorData request = new RequestSensorData(this.Compatt6, SensorType.SoundVelocity, gettingDataDuration);
        request.RetryAttempts = 3;
        request.Timeout = SelectedTransceiver.TransceiverCommandTimeout() + gettingDataDuration;
        await this.requestProgressVM.SendRequestAsync(this.SelectedTransceiver, request, forceSend: true);

        if (request.SensorDataResponse != null && !request.SensorDataResponse.HasErrors)
        {
          if (request.SensorDataResponse.ResponseStatus == ResponseStatus.Good)
          {
            var data = request.SensorDataResponse.SensorData.FirstOrDefault(s => s is SoundVelocityData) as SoundVelocityData;
            if (data != null)
            {
              SoundVelocitySensorData = data.SoundVelocity;
              SoundVelocityAge = $"Data Age: {data.Age.ToAgeSecondsString()} at {TimeController.UtcNow.ToUserString()}";
            }
          }
        }
        else
        {
          // Error and no-reply cases clear the display. A clean reply without a matching record
          // leaves the earlier value in place.
          SoundVelocitySensorData = Speed.Invalid;
          SoundVelocityAge = string.Empty;
        }
      }
      catch
      {
        SoundVelocitySensorData = Speed.Invalid;
        SoundVelocityAge = string.Empty;
      }
    }

    /// <summary>
    /// Reads temperature over a 20-second window, handling failures the same way as the sound
    /// velocity read.
    /// </summary>
    private async Task GetTemperatureDataAsync()
    {
      try
      {
        var gettingDataDuration = TimeSpan.FromSeconds(20);
        RequestSensorData request = new RequestSensorData(this.Compatt6, SensorType.Temperature, gettingDataDuration);
        request.RetryAttempts = 3;
        request.Timeout = SelectedTransceiver.TransceiverCommandTimeout() + gettingDataDuration;
        await this.requestProgressVM.SendRequestAsync(this.SelectedTransceiver, request, forceSend: true);

        if (request.SensorDataResponse != null && !request.SensorDataResponse.HasErrors)
        {
          if (request.SensorDataResponse.ResponseStatus == ResponseStatus.Good)
          {
            var data = request.SensorDataResponse.SensorData.FirstOrDefault(s => s is TemperatureData) as TemperatureData;
            if (data != null)
            {
              // A new Temperature is built from the record's value.
              TemperatureSensorData = new Temperature(data.Temperature);
              TemperatureAge = $"Data Age: {data.Age.ToAgeSecondsString()} at {TimeController.UtcNow.ToUserString()}";
            }
          }
        }
        else
        {
          TemperatureSensorData = Temperature.Invalid;
          TemperatureAge = string.Empty;
        }
      }
      catch
      {
        TemperatureSensorData = Temperature.Invalid;
        TemperatureAge = string.Empty;
      }
    }

    /// <summary>
    /// Reads pressure over a 20-second window. Assigning PressureSensorData also works out the
    /// depth shown next to it.
    /// </summary>
    private async Task GetPressureDataAsync()
    {
      try
      {
        var gettingDataDuration = TimeSpan.FromSeconds(20);
        RequestSensorData request = new RequestSensorData(this.Compatt6, SensorType.Pressure, gettingDataDuration);
        request.RetryAttempts = 3;
        request.Timeout = SelectedTransceiver.TransceiverCommandTimeout() + gettingDataDuration;
        await this.requestProgressVM.SendRequestAsync(this.SelectedTransceiver, request, forceSend: true);

        if (request.SensorDataResponse != null && !request.SensorDataResponse.HasErrors)
        {
          if (request.SensorDataResponse.ResponseStatus == ResponseStatus.Good)
          {
            var data = request.SensorDataResponse.SensorData.FirstOrDefault(s => s is PressureData) as PressureData;
            if (data != null)
            {
              // This assignment runs the setter's depth conversion.
              PressureSensorData = data.Pressure;
              PressureAge = $"Data Age: {data.Age.ToAgeSecondsString()} at {TimeController.UtcNow.ToUserString()}";
            }
          }
        }
        else
        {
          PressureSensorData = Pressure.Invalid;
          PressureAge = string.Empty;
        }
      }
      catch
      {
        PressureSensorData = Pressure.Invalid;
        PressureAge = string.Empty;
      }
    }





    /// <summary>
    /// Also clears heading, which only the gyro supplies. The inclinometer version leaves heading
    /// alone.
    /// </summary>
    private void InvalidateGyroSensorData()
    {
      this.PitchSensorData = Angle.Invalid;
      this.RollSensorData = Angle.Invalid;
      this.HeadingSensorData = Angle.Invalid;
      this.PitchRollAge = string.Empty;
    }

    /// <summary>
    /// Clears the pitch and roll shared with the gyro, so a failed inclinometer read also blanks
    /// the gyro's pitch and roll.
    /// </summary>
    private void InvalidateIncloSensorData()
    {
      this.PitchSensorData = Angle.Invalid;
      this.RollSensorData = Angle.Invalid;
      this.PitchRollAge = string.Empty;
    }

    /// <summary>
    /// Each sensor value setter below stores the value and notifies on every assignment, even when
    /// it is unchanged.
    /// </summary>
    Angle pitchSensorData;
    public Angle PitchSensorData
    {
      get
      {
        return this.pitchSensorData;
      }

      set
      {
        pitchSensorData = value;
        NotifyOfPropertyChange(() => PitchSensorData);
      }
    }

    Angle rollSensorData;
    public Angle RollSensorData
    {
      get
      {
        return this.rollSensorData;
      }

      set
      {
        rollSensorData = value;
        NotifyOfPropertyChange(() => RollSensorData);
      }
    }

    Angle headingSensorData;
    public Angle HeadingSensorData
    {
      get
      {
        return this.headingSensorData;
      }

      set
      {
        headingSensorData = value;
        NotifyOfPropertyChange(() => HeadingSensorData);
      }
    }

    string pitchRollAge;
    public string PitchRollAge
    {
      get
      {
        return this.pitchRollAge;
      }

      set
      {
        pitchRollAge = value;
        NotifyOfPropertyChange(() => PitchRollAge);
      }
    }

    /// <summary>
    /// Set from the device's settled bit only when the data is fresh. It is set false before each
    /// gyro read and on stale data.
    /// </summary>
    bool isGyroSettled;
    public bool IsGyroSettled
    {
      get
      {
        return this.isGyroSettled;
      }

      set
      {
        isGyroSettled = value;
        NotifyOfPropertyChange(() => IsGyroSettled);
      }
    }

    /// <summary>
    /// Set across the class to one of "Unknown", "On", "Off", "On, Settled" or "On, UNSETTLED".
    /// </summary>
    string settledString;
    public string SettledString
    {
      get
      {
        return this.settledString;
      }

      set
      {
        settledString = value;
        NotifyOfPropertyChange(() => SettledString);
      }
    }

    /// <summary>
    /// The gyro status line, rewritten by the gyro on/off commands and by every gyro read.
    /// </summary>
    string gyroDataUpdateMessage;
    public string GyroDataUpdateMessage
    {
      get
      {
        return this.gyroDataUpdateMessage;
      }

      set
      {
        gyroDataUpdateMessage = value;
        NotifyOfPropertyChange(() => GyroDataUpdateMessage);
      }
    }


    /// <summary>
    /// Storing a valid pressure also updates the depth and the tooltip that explains how the depth
    /// was calculated.
    /// </summary>
    Pressure pressureSensorData;
    public Pressure PressureSensorData
    {
      get
      {
        return this.pressureSensorData;
      }

      set
      {
        pressureSensorData = value;

        // For an invalid pressure, only the depth is set to invalid and the tooltip keeps its
        // earlier text.
        if (value.IsValid)
        {
          var projectConfig = IoC.Get<IProjectConfiguration>();

          Pressure usePressure = value;

          if (projectConfig != null)
          {
            // The tooltip lists the conversion method, whether atmospheric pressure is applied,
            // the latitude, the density and the atmospheric pressure from the project
            // configuration.
            this.DepthToolTip = $"Formula:{projectConfig.Preferences.PressureToDepthMethod}\n" +
            $"Apply AtmosphericPressure:{(projectConfig.Preferences.ApplyAtmosphericPressure ? "Yes" : "No")}\n" +
            $"Latitude:{projectConfig.EnvironmentalParameters.Latitude}\n" +
            $"Density:{projectConfig.EnvironmentalParameters.MeanDensity.ToDensityDisplayString()}\n" +
            $"Atmospheric Pressure:{projectConfig.EnvironmentalParameters.AtmosphericPressure.ToPressureDisplayString()}\n";
          }

          // When the preference is on, atmospheric pressure is subtracted first. For example, a
          // reading of 150 with atmospheric pressure 10 converts 140.
          if (projectConfig != null && projectConfig.Preferences.ApplyAtmosphericPressure)
          {
            usePressure = value - projectConfig.EnvironmentalParameters.AtmosphericPressure;
          }

          // The converted pressure becomes depth using the project's latitude and mean density.
          this.PressureSensorDepth = SeaWaterCalcs.PressureToDepth(usePressure, projectConfig.EnvironmentalParameters.Latitude, projectConfig.EnvironmentalParameters.MeanDensity);
        }
        else
        {
          // An invalid pressure produces an invalid depth instead of a calculated one.
          this.PressureSensorDepth = Length.Invalid;
        }

        NotifyOfPropertyChange(() => PressureSensorData);
      }
    }

    /// <summary>
    /// Holds the explanation text built by the PressureSensorData setter.
    /// </summary>
    private string depthToolTip;
    public string DepthToolTip
    {
      get
      {
        return this.depthToolTip;
      }

      set
      {
        this.depthToolTip = value;
        this.NotifyOfPropertyChange(() => this.DepthToolTip);
      }
    }

    /// <summary>
    /// Set only by the PressureSensorData setter, from the valid reading or as invalid.
    /// </summary>
    Length pressureSensorDepth;
    public Length PressureSensorDepth
    {
      get
      {
        return this.pressureSensorDepth;
      }

      set
      {
        pressureSensorDepth = value;
        NotifyOfPropertyChange(() => PressureSensorDepth);
      }
    }

    /// <summary>
    /// The age texts below are empty after a failed read, or "Data Age: ... at ..." after a good
    /// one.
    /// </summary>
    string pressureAge;
    public string PressureAge
    {
      get
      {
        return this.pressureAge;
      }

      set
      {
        pressureAge = value;
        NotifyOfPropertyChange(() => PressureAge);
      }
    }

    /// <summary>
    /// Holds Temperature.Invalid after a failed temperature read.
    /// </summary>
    Temperature temperatureSensorData;
    public Temperature TemperatureSensorData
    {
      get
      {
        return this.temperatureSensorData;
      }

      set
      {
        temperatureSensorData = value;
        NotifyOfPropertyChange(() => TemperatureSensorData);
      }
    }

    string temperatureAge;
    public string TemperatureAge
    {
      get
      {
        return this.temperatureAge;
      }

      set
      {
        temperatureAge = value;
        NotifyOfPropertyChange(() => TemperatureAge);
      }
    }

    /// <summary>
    /// Holds Speed.Invalid after a failed sound velocity read.
    /// </summary>
    Speed soundVelocitySensorData;
    public Speed SoundVelocitySensorData
    {
      get
      {
        return this.soundVelocitySensorData;
      }

      set
      {
        soundVelocitySensorData = value;
        NotifyOfPropertyChange(() => SoundVelocitySensorData);
      }
    }

    string soundVelocityAge;
    public string SoundVelocityAge
    {
      get
      {
        return this.soundVelocityAge;
      }

      set
      {
        soundVelocityAge = value;
        NotifyOfPropertyChange(() => SoundVelocityAge);
      }
    }
  }
}
