/*
 * Fluent helper: sets a Map3DViewModel's pane location and returns the same instance for chaining.
 */
using ElleVo.Framework.Services;

namespace ElleVo.Maps3D.ViewModels
{
   public static class Extensions
   {
      public static Map3DViewModel WithPaneLocation(this Map3DViewModel vm, PaneLocation loc)
      {
         vm.SetPaneLocation(loc);
         return vm;
      }
   }
}
