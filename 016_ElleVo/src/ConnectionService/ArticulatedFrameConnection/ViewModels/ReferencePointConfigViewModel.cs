/*
 * Wraps a ReferencePointConfig for binding: name, description and X, Y, Z offsets. Each setter
 * writes into the config in place and raises a notification only when the value differs.
 */
using ElleVo.Common.Units;
using ElleVo.ConnectionService.ArticulatedFrameConnection.Models;

namespace ElleVo.ConnectionService.ArticulatedFrameConnection.ViewModels
{
  internal class ReferencePointConfigViewModel : Caliburn.Micro.PropertyChangedBase
  {
    #region Constructors

    /// <summary>
    /// Expects a non-null config, since every property reads it directly.
    /// </summary>
    public ReferencePointConfigViewModel(ReferencePointConfig config)
    {
      Config = config;
    }

    #endregion

    #region Properties

    public ReferencePointConfig Config { get; }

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

    public string Description
    {
      get => Config.Description;
      set
      {
        if (Config.Description == value)
        {
          return;
        }

        Config.Description = value;
        NotifyOfPropertyChange();
      }
    }

    /// <summary>
    /// Equality uses Length's == operator, so setting an equal length raises no notification.
    /// </summary>
    public Length X
    {
      get => Config.X;
      set
      {
        if (Config.X == value)
        {
          return;
        }

        Config.X = value;
        NotifyOfPropertyChange();
      }
    }

    public Length Y
    {
      get => Config.Y;
      set
      {
        if (Config.Y == value)
        {
          return;
        }

        Config.Y = value;
        NotifyOfPropertyChange();
      }
    }

    public Length Z
    {
      get => Config.Z;
      set
      {
        if (Config.Z == value)
        {
          return;
        }

        Config.Z = value;
        NotifyOfPropertyChange();
      }
    }

    #endregion
  }
}
