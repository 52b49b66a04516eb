/*
 * Backs the Innovator settings dialog with an editable copy of the decode strategy's latency,
 * units and inversion flags. Values are copied in when the strategy is assigned and edited through
 * bound properties. They are written back only by Save, which the OK command runs before setting a
 * true dialog result. Save changes the strategy's shared options object in place. The next
 * sentences decoded use the new units and flags, and sentences already published use the new
 * flags. Persisting to config is left to the caller.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Input;
using ElleVo.Common.Commands;
using ElleVo.Common.Helpers;
using ElleVo.Common.Time;
using ElleVo.Common.Units;
using ElleVo.Common.ViewModel;
using ElleVo.IODevice;

namespace ElleVo.IO.InnovatorROV.ViewModels
{
  public class InnovatorDecodeStrategyViewModel : ViewModelBase
  {
    /// <summary>
    /// Throws ArgumentOutOfRangeException for a null strategy instead of building a view model with
    /// nothing to edit.
    /// </summary>
    public static InnovatorDecodeStrategyViewModel Create(InnovatorROVDecodeStrategy decodeStrategy)
    {
      if (decodeStrategy != null)
        return new InnovatorDecodeStrategyViewModel(decodeStrategy);

      throw new ArgumentOutOfRangeException();
    }

    public InnovatorDecodeStrategyViewModel(InnovatorROVDecodeStrategy innovatorDecodeStrategy)
    {
      UnitOfMeasureOptions = new ObservableCollection<Tuple<LengthUnit, string>>(LengthUnits.LengthUnitOptions);
      InnovatorDecodeStrategy = innovatorDecodeStrategy;
    }

    public InnovatorROVDecodeStrategy InnovatorDecodeStrategy
    {
      get => innovatorDecodeStrategy;
      protected set
      {
        // The latency field is set directly without a change notification, while the unit and flag
        // properties raise their own.
        if (value != innovatorDecodeStrategy)
        {
          innovatorDecodeStrategy = value;
          latency = innovatorDecodeStrategy.Latency;
          DepthUnit = innovatorDecodeStrategy.InnovatorROVOptions.DepthUnit;
          AltitudeUnit = innovatorDecodeStrategy.InnovatorROVOptions.AltitudeUnit;
          InvertPitch = innovatorDecodeStrategy.InnovatorROVOptions.InvertPitch;
          InvertRoll = innovatorDecodeStrategy.InnovatorROVOptions.InvertRoll;
        }
      }
    }

    public string Latency
    {
      // Shown as seconds with three decimals. Input that does not parse is ignored, and parsed
      // values are clamped to the device's latency range, so a value above Device.MaximumLatency
      // is stored as that maximum.
      get => latency.ToAgeSecondsString(3);
      set
      {
        if (value.ParseStringToTimeSpan() is {} latencyValue && latencyValue != latency)
        {
          latency = latencyValue.Clamp(
            Device.MinimumLatency, 
            Device.MaximumLatency);
          OnPropertyChanged(nameof(Latency));
        }
      }
    }

    public ObservableCollection<Tuple<LengthUnit, string>> UnitOfMeasureOptions { get; }

    public LengthUnit DepthUnit
    {
      get => depthUnit;
      set
      {
        if (value != depthUnit)
        {
          depthUnit = value;
          RaisePropertyChanged(nameof(DepthUnit));
        }
      }
    }
    
    public LengthUnit AltitudeUnit
    {
      get => altitudeUnit;
      set
      {
        if (value != altitudeUnit)
        {
          altitudeUnit = value;
          RaisePropertyChanged(nameof(AltitudeUnit));
        }
      }
    }

    public bool InvertPitch
    {
      get => invertPitch;
      set
      {
        // Raises a change notification even when the value is unchanged.
        invertPitch = value;
        RaisePropertyChanged(nameof(InvertPitch));
      }
    }

    public bool InvertRoll
    {
      get => invertRoll;
      set
      {
        invertRoll = value;
        RaisePropertyChanged(nameof(InvertRoll));
      }
    }

    public virtual bool IsValid()
    {
      return true;
    }

    public virtual void Save()
    {
      // Each field is written only when it differs from the strategy's current value.
      if (innovatorDecodeStrategy.Latency != latency)
      {
        innovatorDecodeStrategy.Latency = latency;
      }

      if (innovatorDecodeStrategy.InnovatorROVOptions.DepthUnit != DepthUnit)
      {
        innovatorDecodeStrategy.InnovatorROVOptions.DepthUnit = DepthUnit;
      }

      if (innovatorDecodeStrategy.InnovatorROVOptions.AltitudeUnit != AltitudeUnit)
      {
        innovatorDecodeStrategy.InnovatorROVOptions.AltitudeUnit = AltitudeUnit;
      }

      if (innovatorDecodeStrategy.InnovatorROVOptions.InvertPitch != InvertPitch)
      {
        innovatorDecodeStrategy.InnovatorROVOptions.InvertPitch = InvertPitch;
      }

      if (innovatorDecodeStrategy.InnovatorROVOptions.InvertRoll != InvertRoll)
      {
        innovatorDecodeStrategy.InnovatorROVOptions.InvertRoll = InvertRoll;
      }
    }

    public virtual void Revert()
    {
      InnovatorDecodeStrategy = innovatorDecodeStrategy;
    }

    public ICommand OkCommand => okCommand ?? (okCommand = new RelayCommand(param => OnOk(), param => true));

    private void OnOk()
    {
      Save();
      // ConfigureDeviceSettings checks for this true result before saving the device.
      DialogResult = true;
    }

    private InnovatorROVDecodeStrategy innovatorDecodeStrategy;
    /// <summary>
    /// Edit buffer for latency; it reaches the strategy only through Save.
    /// </summary>
    TimeSpan latency;

    private LengthUnit depthUnit;
    private LengthUnit altitudeUnit;
    private bool invertPitch;
    private bool invertRoll;

    private RelayCommand okCommand;
  }
}
