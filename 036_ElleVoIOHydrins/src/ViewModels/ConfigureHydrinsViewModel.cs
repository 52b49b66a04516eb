/*
 * Dialog view model for choosing a device's Hydrins message type, latency and message-time
 * setting, plus the override flag for TmsCcvImbat. Values are copied from the device once, when
 * the constructor assigns Device, into private fields that the bound properties edit. The device
 * is not touched until OK. OnOk then removes the other strategies and either creates the selected
 * one, rebuilding the transport, or updates the existing one in place. It then closes the dialog
 * with a true result.
 */
using Caliburn.Micro;
using ElleVo.Common.Commands;
using ElleVo.Common.Helpers;
using ElleVo.Common.Time;
using ElleVo.IO.Hydrins.LocalizedResources;
using ElleVo.IO.Hydrins.Models;
using ElleVo.IODevice;
using System;
using System.Collections.Generic;
using System.Windows.Input;

namespace ElleVo.IO.Hydrins.ViewModels
{
  public class ConfigureHydrinsViewModel : Screen
  {
    #region Constructor

    public ConfigureHydrinsViewModel(Hydrins device)
    {
      Device = device;
      DisplayName = LocalizedResources.Strings.ConfigureHydrins;
    }

    #endregion Constructor

    #region Private Data Members

    private Hydrins device;
    private bool isUseMessageTime;
    private TimeSpan latency;
    private HydrinsMessageType selectedMessageType;
    private bool overrideInvalidStatus;

    private RelayCommand okCommand;

    #endregion

    #region Private Properties

    /// <summary>
    /// Reads the first non-null strategy in the order TAH, SubB, StdBin, TmsCcvImbat. The fields
    /// are set directly without notification, which is enough because this runs from the
    /// constructor. With no strategy, message time is off, latency is zero and the message type
    /// keeps its default value.
    /// </summary>
    private Hydrins Device
    {
      get
      {
        return device;
      }
      set
      {
        if (value != device)
        {
          device = value;
          if (device == null)
          {
            return;
          }

          HydrinsStrategy strategy = null;
          if (device.TahStrategy != null)
          {
            strategy = device.TahStrategy;
            selectedMessageType = HydrinsMessageType.TAH;
          }
          else if (device.SubBStrategy != null)
          {
            strategy = device.SubBStrategy;
            selectedMessageType = HydrinsMessageType.SubB;
          }
          else if (device.StdBinStrategy != null)
          {
            strategy = device.StdBinStrategy;
            selectedMessageType = HydrinsMessageType.StdBin;
          }
          else if (device.TmsCcvImbatStrategy != null)
          {
            strategy = device.TmsCcvImbatStrategy;
            // Only the TmsCcvImbat strategy carries this flag; for other types it stays false.
            OverrideInvalidStatus = device.TmsCcvImbatStrategy.OverrideInvalidStatus;
            selectedMessageType = HydrinsMessageType.TmsCcvImbat;
          }

          isUseMessageTime = strategy?.UseSentenceTime ?? false;
          latency = strategy?.Latency ?? TimeSpan.Zero;
        }
      }
    }

    #endregion 

    #region Public Properties

    /// <summary>
    /// Gets/Sets a value indicating whether to use the message timing or not.
    /// </summary>
    public bool IsUseMessageTime
    {
      get { return isUseMessageTime; }
      // The read-only state, tooltip and latency text all depend on this flag, so they are
      // re-notified too.
      set
      {
        if (value != isUseMessageTime)
        {
          isUseMessageTime = value;
          NotifyOfPropertyChange("IsUseMessageTime");
          NotifyOfPropertyChange("IsLatencyReadOnly");
          NotifyOfPropertyChange("LatencyToolTip");
          NotifyOfPropertyChange("Latency");
        }
      }
    }

    public bool ShowOverride
    {
      get
      {
        return SelectedMessageType == HydrinsMessageType.TmsCcvImbat;
      }
    }

    public bool OverrideInvalidStatus
    {
      get { return overrideInvalidStatus; }
      set
      {
        overrideInvalidStatus = value;
        NotifyOfPropertyChange("OverrideInvalidStatus");
      }
    }

    /// <summary>
    /// Gets a value indicating whether the latency is read only.
    /// </summary>
    public bool IsLatencyReadOnly
    {
      get { return IsUseMessageTime; }
    }

    /// <summary>
    /// Gets/Sets the Latency value in seconds.
    /// </summary>
    public string Latency
    {
      get
      {
        return latency.ToAgeSecondsString(3);
      }
      set
      {
        // Text that does not parse is ignored and the old latency is kept. A parsed value is
        // clamped to the device-wide minimum and maximum, so an out-of-range entry is stored as
        // the nearest limit. The change test uses the unclamped value.
        var newLatency = value.ParseStringToTimeSpan();
        if (newLatency.HasValue && newLatency != latency)
        {
          latency = newLatency.Value.Clamp(ElleVo.IODevice.Device.MinimumLatency, ElleVo.IODevice.Device.MaximumLatency);

          // Update computed properties
          NotifyOfPropertyChange("Latency");
        }
      }
    }

    public string LatencyToolTip
    {
      get
      {
        return IsLatencyReadOnly ? Strings.CalculatedLatencyToolTip : Strings.EnterLatencyToolTip;
      }
    }

    public IEnumerable<Tuple<HydrinsMessageType, string>> MessageTypeOptions
    {
      get
      {
        // Each enumeration yields a new sequence of the four type and label pairs.
        yield return new Tuple<HydrinsMessageType, string>(HydrinsMessageType.TAH, Strings.TAHMessage);
        yield return new Tuple<HydrinsMessageType, string>(HydrinsMessageType.SubB, Strings.SubBMessage);
        yield return new Tuple<HydrinsMessageType, string>(HydrinsMessageType.StdBin, Strings.StdBinMessage);
        yield return new Tuple<HydrinsMessageType, string>(HydrinsMessageType.TmsCcvImbat, Strings.TmsCcvImbatMessage);
      }
    }

    public HydrinsMessageType SelectedMessageType
    {
      get 
      { 
        return selectedMessageType; 
      }
      set
      { 
        if (value != selectedMessageType)
        {
          selectedMessageType = value;
          NotifyOfPropertyChange("SelectedMessageType");
        }

        // Raised even when the value is unchanged, so the override control's visibility refreshes
        // on every selection.
        NotifyOfPropertyChange("ShowOverride");
      }
    }

    public ICommand OkCommand
    {
      get
      {
        if (okCommand == null)
        {
          // Created once on first access; the CanExecute delegate always returns true, so OK is
          // never disabled.
          okCommand = new RelayCommand((param) => OnOk(), (param) => true);
        }
        return okCommand;
      }
    }

    /// <summary>
    /// A message type outside the four cases changes nothing but still closes with a true result,
    /// which makes MainViewModel save.
    /// </summary>
    private void OnOk()
    {
      switch (selectedMessageType)
      {
        case HydrinsMessageType.TAH:
          SetTAH();
          break;
        case HydrinsMessageType.SubB:
          SetSubB();
          break;
        case HydrinsMessageType.StdBin:
          SetStdBin();
          break;
        case HydrinsMessageType.TmsCcvImbat:
          SetTmsCcvImbat();
          break;
      }

      TryClose(true);
    }

    /// <summary>
    /// The other strategies are cleared first because CreateTransport gives StdBin priority over
    /// TAH, so a remaining StdBin strategy would keep its transport. Clearing also disposes those
    /// strategies and detaches their data sources. A missing TAH strategy is created with the
    /// dialog's values and gets a rebuilt transport. An existing one is only updated, with no
    /// rebuild.
    /// </summary>
    private void SetTAH()
    {
      // Turn off decoders
      if (device.StdBinStrategy != null)
      {
        device.StdBinStrategy = null;
      }

      if (device.SubBStrategy != null)
      {
        device.SubBStrategy = null;
      }

      if (device.TmsCcvImbatStrategy != null)
      {
        device.TmsCcvImbatStrategy = null;
      }

      if (device.TahStrategy == null)
      {
        // Setup the Tah Strategy using the current configuration UI.
        var tahStrategy = new TahStrategy(device)
        {
          UseSentenceTime = isUseMessageTime,
          Latency = latency
        };
        // The property setter registers the data source and sets the NMEA format before
        // SwitchTransport reads it.
        device.TahStrategy = tahStrategy;

        // Force extension to be recreated
        device.SwitchTransport();
      }
      else
      {
        device.TahStrategy.UseSentenceTime = isUseMessageTime;
        device.TahStrategy.Latency = latency;
      }
    }

    /// <summary>
    /// Same steps as SetTAH; here TAH and StdBin both outrank SubB in CreateTransport, so both must
    /// be cleared.
    /// </summary>
    private void SetSubB()
    {
      // Turn off decoders
      if (device.StdBinStrategy != null)
      {
        device.StdBinStrategy = null;
      }

      if (device.TahStrategy != null)
      {
        device.TahStrategy = null;
      }

      if (device.TmsCcvImbatStrategy != null)
      {
        device.TmsCcvImbatStrategy = null;
      }

      if (device.SubBStrategy == null)
      {
        // Setup the SubB Strategy using the current configuration UI.
        var subBStrategy = new SubmergenceBStrategy(device)
        {
          UseSentenceTime = isUseMessageTime,
          Latency = latency
        };
        device.SubBStrategy = subBStrategy;

        // Force extension to be recreated
        device.SwitchTransport();
      }
      else
      {
        device.SubBStrategy.UseSentenceTime = isUseMessageTime;
        device.SubBStrategy.Latency = latency;
      }
    }

    /// <summary>
    /// Same steps as SetTAH, applied to the StdBin strategy.
    /// </summary>
    private void SetStdBin()
    {
      // Turn off decoders
      if (device.TahStrategy != null)
      {
        device.TahStrategy = null;
      }

      if (device.SubBStrategy != null)
      {
        device.SubBStrategy = null;
      }

      if (device.TmsCcvImbatStrategy != null)
      {
        device.TmsCcvImbatStrategy = null;
      }

      if (device.StdBinStrategy == null)
      {
        // Setup the StdBin Strategy using the current configuration UI.
        var StdBinStrategy = new StdBin.StdBinStrategy(device)
        {
          UseSentenceTime = isUseMessageTime,
          Latency = latency
        };
        device.StdBinStrategy = StdBinStrategy;

        // Force extension to be recreated
        device.SwitchTransport();
      }
      else
      {
        device.StdBinStrategy.UseSentenceTime = isUseMessageTime;
        device.StdBinStrategy.Latency = latency;
      }
    }

    /// <summary>
    /// Same steps as SetTAH, except that all three others outrank TmsCcvImbat; the override flag is
    /// copied as well.
    /// </summary>
    private void SetTmsCcvImbat()
    {
      // Turn off decoders
      if (device.TahStrategy != null)
      {
        device.TahStrategy = null;
      }

      if (device.SubBStrategy != null)
      {
        device.SubBStrategy = null;
      }

      if (device.StdBinStrategy != null)
      {
        device.StdBinStrategy = null;
      }

      if (device.TmsCcvImbatStrategy == null)
      {
        // Setup the TmsCcvImbat Strategy using the current configuration UI.
        var TmsCcvImbatStrategy = new TmsCcvImbatStrategy(device)
        {
          UseSentenceTime = isUseMessageTime,
          Latency = latency,
          OverrideInvalidStatus = OverrideInvalidStatus
        };
        device.TmsCcvImbatStrategy = TmsCcvImbatStrategy;

        // Force extension to be recreated
        device.SwitchTransport();
      }
      else
      {
        device.TmsCcvImbatStrategy.UseSentenceTime = isUseMessageTime;
        device.TmsCcvImbatStrategy.Latency = latency;
        device.TmsCcvImbatStrategy.OverrideInvalidStatus = OverrideInvalidStatus;
      }
    }

    #endregion
  }
}
