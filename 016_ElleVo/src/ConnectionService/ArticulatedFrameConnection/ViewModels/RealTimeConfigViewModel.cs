/*
 * Screen that edits a RealTimeConfig in place: the reference body data source, the rotation
 * sequence and the update interval. Setters write straight into Config. The source list and the
 * current selection are resolved once, in the constructor.
 */
using Caliburn.Micro;
using ElleVo.ConnectionService.ArticulatedFrameConnection.Models;
using ElleVo.MathEx;
using ElleVo.NavViewCore.Observations;
using System;

namespace ElleVo.ConnectionService.ArticulatedFrameConnection.ViewModels
{
  internal sealed class RealTimeConfigViewModel : Screen
  {
    #region Members

    private DataSource referenceBodyStateSource;

    #endregion

    #region Constructors

    public RealTimeConfigViewModel(RealTimeConfig config)
    {
      Config = config ?? throw new ArgumentNullException();

      DisplayName = "Origin";

      // Filled once from the observation service, so sources registered later do not appear until
      // a new screen is built.
      AvailableBodyDataSources =
        new BindableCollection<BodyStateDataSource>(RealTimeObservationService.Instance.AllBodyStateDataSources());
      // Turns the stored id back into a source object so the picker can show the current choice.
      referenceBodyStateSource =
        RealTimeObservationService.FindBodyStateDataSource(config.ReferenceBodyDataSourceId);

      RotationSequenceOptions = new BindableCollection<Tuple<RotationSequence, string>>(BodyCartesian.RotationSequenceOptions);
    }

    #endregion

    #region Properties

    public RealTimeConfig Config { get; private set; }

    public BindableCollection<BodyStateDataSource> AvailableBodyDataSources { get; }

    public DataSource ReferenceBodyDataSource
    {
      get => referenceBodyStateSource;
      set
      {
        if (referenceBodyStateSource == value)
        {
          return;
        }

        referenceBodyStateSource = value;
        // Clearing the selection stores Guid.Empty as the id.
        Config.ReferenceBodyDataSourceId = referenceBodyStateSource?.Id ?? Guid.Empty;
        NotifyOfPropertyChange();
      }
    }

    public RotationSequence RotationSequence
    {
      get => Config.RotationSequence;
      set
      {
        if (Config.RotationSequence == value)
        {
          return;
        }

        Config.RotationSequence = value;
        NotifyOfPropertyChange();
      }
    }

    public TimeSpan UpdateInterval
    {
      get => Config.UpdateInterval;
      set
      {
        // Unlike the other setters, this one always writes and notifies, even when the value is
        // unchanged.
        Config.UpdateInterval = value;
        NotifyOfPropertyChange();
      }
    }

    public BindableCollection<Tuple<RotationSequence, string>> RotationSequenceOptions { get; }

    #endregion
  }
}
