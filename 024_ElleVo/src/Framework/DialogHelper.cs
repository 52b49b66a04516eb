using System.Windows;

using Caliburn.Micro;

namespace ElleVo.Framework
{
   /// <summary>
   /// Shows view models as modal dialogs or windows through Caliburn's IWindowManager.
   /// </summary>
   public static class DialogHelper
   {
      /// <summary>
      /// Renders the viewModel as Modal Dialog and supplied settings for Caliburn's IWindowManager
      /// </summary>
      /// <param name="viewModel">the viewModel instance to render and host in Modal Dialog</param>
      /// <param name="context">Context used to locate View from ViewModel - commonly not used.</param>
      /// <param name="settings">Dictionary of settings applied to the dialog window</param>
      public static bool? ShowDialog(object viewModel, object context = null, System.Collections.Generic.IDictionary<string, object> settings = null)
      {
         // The window manager is resolved from IoC on every call, so the container must be set up
         // before any dialog is shown.
         return IoC.Get<IWindowManager>().ShowDialog(viewModel, context, settings);
      }

      /// <summary>
      /// Unlike ShowDialog, settings is required here; a null value throws before the window
      /// manager is reached.
      /// </summary>
      public static bool? ShowDialogWithSettings(object viewModel, object context, DialogSettings settings)
      {
         return ShowDialog(viewModel, context, settings.GetSettings());
      }

      /// <summary>
      /// Returns at once; the window is shown modelessly and no result is given back.
      /// </summary>
      public static void ShowWindow(object viewModel, object context = null, System.Collections.Generic.IDictionary<string, object> settings = null)
      {
         IoC.Get<IWindowManager>().ShowWindow(viewModel, context, settings);
      }
   }
}
