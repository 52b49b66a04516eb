/*
 * Fluent helper that sets a map view model's pane location and returns that same instance.
 */
using ElleVo.Framework.Services;

namespace ElleVo.Maps3DX.ViewModels
{
    public static class Extensions
    {
        public static Map3DxViewModel WithPaneLocation(this Map3DxViewModel vm, PaneLocation loc) {
            vm.SetPaneLocation(loc);
            return vm;
        }
    }
}
