/*
 * Screen that edits one frame's configuration directly in the FrameConfig passed in. Its setters
 * write into that object and raise a notification only when the value actually differs. The
 * constructor builds child view models for reference points, the rotation source, three
 * translation sources and graphics. Each child is handed a part of the same config object, so
 * every edit lands in the caller's config. Saving or reverting is left to whoever owns that
 * config.
 */
using System;
using System.Windows.Threading;
using Caliburn.Micro;
using ElleVo.Common.Converters;
using ElleVo.Common.Units;
using ElleVo.ConnectionService.ArticulatedFrameConnection.Models;
using ElleVo.NavViewCore.Observations;
using ElleVo.NavViewCore.Observations.ViewModels;

namespace ElleVo.ConnectionService.ArticulatedFrameConnection.ViewModels
{
  internal sealed class FrameConfigViewModel : Screen
  {
    #region Members

    private readonly Dispatcher dispatcher;

    #endregion

    #region Constructors

    public FrameConfigViewModel(FrameConfig config)
    {
      Config = config ?? throw new ArgumentNullException(nameof(config));

      DisplayName = "Configure Frame";
      dispatcher = Dispatcher.CurrentDispatcher;

      // Reference point editing works on the whole frame config, not on a sub-part.
      ReferencePoints = new ConfigureReferencePointsViewModel(Config);

      // Each pair is the axis value plus the text the picker shows; these three entries are the
      // only choices offered.
      RotationAxisOptions = new BindableCollection<Tuple<RotationAxis, string>>
      {
        Tuple.Create(RotationAxis.X, "X-Axis"),
        Tuple.Create(RotationAxis.Y, "Y-Axis"),
        Tuple.Create(RotationAxis.Z, "Z-Axis")
      };

      // Rotation values are edited as angles, translations as lengths, each with its own string
      // converter.
      var angleStringConverter = new AngleStringConverter();
      RotationConfig =
        new ObservationDataProviderExConfigViewModel<AngleObservation, Angle>(config.RotationConfig,
          angleStringConverter);

      // One length converter instance is shared by the X, Y and Z translation view models.
      var lengthStringConverter = new LengthStringConverter();
      XTranslationConfig =
        new ObservationDataProviderExConfigViewModel<DistanceObservation, Length>(config.XTranslationConfig,
          lengthStringConverter);
      YTranslationConfig =
        new ObservationDataProviderExConfigViewModel<DistanceObservation, Length>(config.YTranslationConfig,
          lengthStringConverter);
      ZTranslationConfig =
        new ObservationDataProviderExConfigViewModel<DistanceObservation, Length>(config.ZTranslationConfig,
          lengthStringConverter);

      // Graphics settings, such as colour, outline file and whether reference points are shown,
      // live under GraphicsConfig.
      FrameGraphicsConfig = new FrameGraphicsConfigViewModel(Config.GraphicsConfig);
    }

    #endregion

    #region Properties

    public FrameConfig Config { get; }

    public string Name
    {
      get => Config.Name;
      set
      {
        if (Config.Name == value)
        {
          return;
        }

        Config.Name = value;
        NotifyOfPropertyChange();
      }
    }

    public ConfigureReferencePointsViewModel ReferencePoints { get; }

    public BindableCollection<Tuple<RotationAxis, string>> RotationAxisOptions { get; }

    /// <summary>
    /// Picks which axis the observed rotation turns about; the choice is written straight into the
    /// config.
    /// </summary>
    public RotationAxis RotationAxis
    {
      get => Config.RotationAxis;
      set
      {
        if (Config.RotationAxis == value)
        {
          return;
        }

        Config.RotationAxis = value;
        NotifyOfPropertyChange();
      }
    }

    /// <summary>
    /// Each provider view model edits the matching observation source in the config: rotation as an
    /// angle, translation along each axis as a length.
    /// </summary>
    public ObservationDataProviderExConfigViewModel<AngleObservation, Angle> RotationConfig { get; }
    public ObservationDataProviderExConfigViewModel<DistanceObservation, Length> XTranslationConfig { get; }
    public ObservationDataProviderExConfigViewModel<DistanceObservation, Length> YTranslationConfig { get; }
    public ObservationDataProviderExConfigViewModel<DistanceObservation, Length> ZTranslationConfig { get; }

    public FrameGraphicsConfigViewModel FrameGraphicsConfig { get; }

    #endregion
  }
}
