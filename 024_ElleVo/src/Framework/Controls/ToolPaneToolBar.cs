/*
 * A ToolBar subtype with its own default style key. Each instance never moves items into the
 * overflow menu, and it is locked in its ToolBarTray so it cannot be dragged.
 */
using System.Windows;
using System.Windows.Controls;

namespace ElleVo.Framework.Controls
{
    public class ToolPaneToolBar : ToolBar
    {
        static ToolPaneToolBar()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ToolPaneToolBar),
                new System.Windows.FrameworkPropertyMetadata(typeof(ToolPaneToolBar)));
            
        }

        public ToolPaneToolBar() : base()
        {
            ToolBar.SetOverflowMode(this, OverflowMode.Never);
            ToolBarTray.SetIsLocked(this, true);
        }
    }

  
}
