/*
 * Groups the editors for one theme on a single screen. Each child view model is created once in
 * the constructor from the given theme: its default style, its expression styles, its label
 * selector together with the layer data, and its opacity mask. Each child is exposed through a
 * read-only property for binding.
 */
using Caliburn.Micro;
using ElleVo.Gis.Core;
using ElleVo.Gis.LocalizedResources;
using ElleVo.Gis.Symbology.ViewModels;


namespace ElleVo.Gis.ViewModels
{
   internal class ThemeViewModel : Screen
   {
      readonly Theme _theme;

      public ThemeViewModel(Theme theme)
      {
         DisplayName = Strings.ThemeConfig;

         _theme = theme;

         DefaultStyleViewModel = new LayerStyleViewModel(theme.DefaultStyle);

         ExpressionLayerStylesViewModel = new ExpressionLayerStylesViewModel(theme);

         LabelSelectorViewModel = new LabelSelectorViewModel(theme.LabelSelector, theme.LayerData);

         OpacityViewModel = new OpacityMaskViewModel(theme);
      }

      public LayerStyleViewModel DefaultStyleViewModel { get; }

      public ExpressionLayerStylesViewModel ExpressionLayerStylesViewModel { get; }

      public LabelSelectorViewModel LabelSelectorViewModel { get; }

      public OpacityMaskViewModel OpacityViewModel { get; }
   }
}
