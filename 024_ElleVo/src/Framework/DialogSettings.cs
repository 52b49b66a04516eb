using System.Collections.Generic;

using System.Windows;

using Caliburn.Micro;

namespace ElleVo.Framework
{
   /// <summary>
   /// Wraps up setting up IDictionary(string,object) for setup of Dialog's Window
   /// </summary>
   public class DialogSettings
   {
      /// <summary>
      /// Gets/sets a Window that will be the dialog Owner. 
      /// If not set then Application.Current.MainWindow is used.
      /// </summary>
      public Window Owner { get; set; }

      /// <summary>
      /// By default allow dialog window to size to contents.
      /// </summary>
      public SizeToContent SizeToContent { get; set; }

      /// <summary>
      /// Window's maximum size in Height or Width.
      /// When set will setup MaxHeight or MaxWidth appropriately 
      /// </summary>
      public MaxSizeType MaxSizeType { get; set; }

      /// <summary>
      /// Window's Max width
      /// </summary>
      public double? MaxWidth { get; set; }

      /// <summary>
      /// Window's maximum height.
      /// </summary>
      public double? MaxHeight { get; set; }

      /// <summary>
      /// Window style.
      /// </summary>
      public WindowStyle WindowStyle { get; set; }

      /// <summary>
      /// Show in taskbar (like Windows debug dialog)
      /// </summary>
      public bool ShowInTaskbar { get; set; }

      /// <summary>
      /// Returns the Setting Dictionary required by IWindowManager
      /// </summary>
      /// <returns></returns>
      public Dictionary<string, object> GetSettings()
      {
         // SizeToContent is always WidthAndHeight here; the SizeToContent property is never read,
         // so setting it has no effect on the dialog.
         Dictionary<string, object> settings = new Dictionary<string, object>()
         {
            { "WindowStyle", WindowStyle }
            , { "ShowInTaskbar", ShowInTaskbar }
            , { "SizeToContent", SizeToContent.WidthAndHeight }
         };

         // Application.Current.MainWindow is the owner when Owner is null, and percent sizing
         // reads its ActualHeight and ActualWidth.
         Window owner = Owner ?? Application.Current.MainWindow;

         // setup Max height based on MatchSizeType
         settings["Owner"] = owner;

         // MaxHeight is a fraction, not a percentage: with an owner 800 high and MaxHeight 0.5,
         // the dialog's MaxHeight is 400.
         if (this.MaxHeight != null && this.MaxSizeType == MaxSizeType.PercentOfOwner)
         {
            // percent of owner height
            settings["MaxHeight"] = owner.ActualHeight * this.MaxHeight.Value;
         }
         // A MaxWidth of 1.2 on an owner 1000 wide gives 1200, so values above 1 let the dialog
         // grow past its owner.
         if (this.MaxWidth != null && this.MaxSizeType == MaxSizeType.PercentOfOwner)
         {
            // percent of width .
            settings["MaxWidth"] = owner.ActualWidth * this.MaxWidth.Value;
         }

         // Fixed and PercentOfOwner exclude each other, so at most one branch writes each key; any
         // other MaxSizeType adds no Max keys.
         if (this.MaxHeight != null && this.MaxSizeType == MaxSizeType.Fixed)
         {
            settings["MaxHeight"] = this.MaxHeight.Value;
         }
         if (this.MaxWidth != null && this.MaxSizeType == MaxSizeType.Fixed)
         {
            settings["MaxWidth"] = this.MaxWidth.Value;
         }

         // Keys are applied by name as window properties, so each must match a Window property
         // name exactly.
         return settings;
      }
   }
}
