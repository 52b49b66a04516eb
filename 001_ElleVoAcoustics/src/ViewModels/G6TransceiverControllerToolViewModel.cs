using ElleVo.Acoustics.Models;
using ElleVo.Framework;
using ElleVo.Framework.Services;

namespace ElleVo.Acoustics.ViewModels
{
  /// <summary>
  /// Tool pane that hosts one transceiver controller view and owns its lifetime.
  /// </summary>
  public class G6TransceiverControllerToolViewModel : Tool
  {
    public G6TransceiverControllerToolViewModel(G6TransceiverController transceiverController)
    {
      DisplayName = LocalizedResources.Strings.TransceiverController;
      // The inner view model is created once here and never replaced, so disposing it ends this
      // tool's use of the controller.
      G6TransceiverControllerViewModel = new G6TransceiverControllerViewModel(transceiverController);
    }

    public G6TransceiverControllerViewModel G6TransceiverControllerViewModel { get; private set; }

    /// <summary>
    /// Called when this item is deactivated. Ensure the IO devices get closed if close is true.
    /// </summary>
    /// <param name="close"></param>
    protected override void OnDeactivate(bool close)
    {
      // Dispose only on a real close; a plain deactivation keeps the devices open so the pane can
      // be reactivated.
      if (close)
        G6TransceiverControllerViewModel.Dispose();
      base.OnDeactivate(close);
    }

    /// <summary>
    /// Gets the preferred pane location.
    /// </summary>
    /// <value>The preferred location.</value>
    public override PaneLocation PreferredLocation
    {
      get { return PaneLocation.FloatingOrDockable; }
    }

    /// <summary>
    /// Gets the preferred width.
    /// </summary>
    /// <value>The width of the preferred.</value>
    public override double PreferredWidth
    {
      get { return 300; }
    }
  }
}
