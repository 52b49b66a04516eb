/*
 * Lets a pane location be set inline on a MapViewModel, returning the same instance for chaining.
 */
using ElleVo.Framework.Services;

namespace ElleVo.Maps.ViewModels
{
    public static class Extensions
    {
        public static MapViewModel WithPaneLocation(this MapViewModel vm, PaneLocation location)
        {
            vm.SetPaneLocation(location);
            return vm;
        }
    }
}
