using Caliburn.Micro;

using ElleVo.Framework.ViewModels;

namespace ElleVo.Framework
{
  /// <summary>
  /// A Window similar to WizardWindow but that is not modeled after Wizard
  /// </summary>
  public abstract class WindowBase : Screen, IWindow
  {
  }
}
