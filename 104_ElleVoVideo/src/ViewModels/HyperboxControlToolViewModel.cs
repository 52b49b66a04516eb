/*
 * Hosts the hyperbox settings editor as a bottom-docked tool pane that wraps one
 * HyperboxControlViewModel built from the given settings with OK, Cancel and Apply buttons.
 */
using ElleVo.Framework;
using ElleVo.Framework.Services;
using ElleVo.Video.Models;

namespace ElleVo.Video.ViewModels
{
    internal class HyperboxControlToolViewModel : Tool
    {
        public HyperboxControlToolViewModel(HyperboxSettings settings)
        {
            DisplayName = "Hyperbox Settings";
            ControlVM = new HyperboxControlViewModel(settings, DialogButtons.OkCancelApply);
        }

        public HyperboxControlViewModel ControlVM { get; }

        public override PaneLocation PreferredLocation => PaneLocation.Bottom;
    }
}
