using ElleVo.Framework.ViewModels;

namespace ElleVo.Framework
{
  /// <summary>
  /// A Screen (tabbed document) that can be concurred by a SaveableScreenConductor.
  /// </summary>
  public abstract class SaveableWindow : SaveableScreen, IWindow
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="SaveableWindow"/> class.
    /// </summary>
    /// <param name="buttons">The buttons.</param>
    protected SaveableWindow(DialogButtons buttons = DialogButtons.OKCancel) : base(buttons)
    {
    }

    /// <summary>
    /// Always drops the dialog result, whatever the caller passes, so closing never sets
    /// DialogResult even inside a modal loop.
    /// </summary>
    public override void TryClose(bool? dialogResult)
    {
      base.TryClose(null);
    }
  }
}
