using System.Windows;

namespace ElleVo.IO.InnovatorROV.Views;

/// <summary>
/// Control that hosts the decode strategy settings; its look comes from the default style.
/// </summary>
public class InnovatorDecodeStrategyView : System.Windows.Controls.Control
{
  /// <summary>
  /// Points the default style key at this type, so the control takes its template from the theme or
  /// dictionary style keyed by this type. Without a matching style it renders nothing.
  /// </summary>
  static InnovatorDecodeStrategyView() =>
    DefaultStyleKeyProperty.OverrideMetadata(
      typeof(InnovatorDecodeStrategyView), 
      new FrameworkPropertyMetadata(typeof(InnovatorDecodeStrategyView)));
}
