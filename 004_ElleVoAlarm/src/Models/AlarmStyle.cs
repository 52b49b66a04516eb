/*
 * Describes how an alarm is drawn: foreground and background colours, font size and a flashing
 * flag. Each colour keeps a brush that is rebuilt whenever the colour changes. The factory methods
 * layer OK, warning and error presets on the defaults of white text on a transparent background at
 * size 12. Styles round-trip through XML, and two styles compare equal by their values.
 */
using System;
using System.Windows.Media;
using System.Xml.Linq;

using ElleVo.Common.Extensions;

namespace ElleVo.Alarm.Models
{
   internal class AlarmStyle : IAlarmStyle, IEquatable<IAlarmStyle>
   {
      private Color foreground;
      private Color background;
      
      public static AlarmStyle CreateDefaultOkStyle()
      {
         // Only the foreground changes, so the background stays transparent.
         return new AlarmStyle{ Foreground = Colors.Green};
      }
      public static AlarmStyle CreateDefaultWarningStyle()
      {
         return new AlarmStyle{ Background = Colors.Yellow, Foreground = Colors.Black };
      }
      public static AlarmStyle CreateDefaultErrorStyle()
      {
         return new AlarmStyle { Background = Colors.Red };
      }

      /// <summary>
      /// The colours are assigned through their setters so that both brushes are built here.
      /// </summary>
      public AlarmStyle()
      {
         Foreground = Colors.White;
         Background = Colors.Transparent;
         IsFlashing = false;
         FontSize = 12.0;
      }

      public AlarmStyle(XElement element)
         : this()
      {
         FromXElement(element);
      }

      #region IXSerializable Interface
      public XElement ToXElement(XName name)
      {
         return new XElement(name, 
            Foreground.ToXElement("Foreground"),
            Background.ToXElement("Background"),
            new XElement("FontSize", FontSize),
            new XElement("IsFlashing", IsFlashing));
      }

      public void FromXElement(XElement element)
      {
         if (element == null)
            return;

         var x = element.Element("Foreground");
         // When a colour element is missing, the current colour is kept, and it is also passed to
         // the helper as the fallback.
         Foreground = x == null ? Foreground : ColorExtensions.FromXElement(x, Foreground);
         var y = element.Element("Background");
         Background = y == null ? Background : ColorExtensions.FromXElement(y, Background);

         // Unlike the colours, these two take fixed defaults (12.0 and false) instead of the
         // values already held.
         FontSize = element.GetElementValue("FontSize", 12.0);
         IsFlashing = element.GetElementValue("IsFlashing", false);
      }
      #endregion

      public Color Foreground
      {
         get => foreground;
         set
         {
            // Assigning the same colour skips rebuilding the brush, so bound brush instances stay
            // the same.
            if (foreground == value)
               return;

            foreground = value;
            ForegroundBrush = new SolidColorBrush(foreground);
         }
      }

      public SolidColorBrush ForegroundBrush { get; private set; }

      public Color Background
      {
         get => background;
         set
         {
            if (background == value)
               return;
            
            background = value;
            BackgroundBrush = new SolidColorBrush(background);
         }
      }
         
      public SolidColorBrush BackgroundBrush { get; private set; }
      
      public double FontSize { get; set; }
      public bool IsFlashing { get; set; }

      #region IEquatable
      public bool Equals(IAlarmStyle other)
      {
         // Font sizes within 1E-06 count as equal, e.g. 12.0 and 12.0000005. Brushes are not
         // compared, only the colours they come from.
         const double tolerance = 1E-06;
         return other.IsFlashing == IsFlashing && 
                Math.Abs(other.FontSize - FontSize) < tolerance && 
                other.Foreground == Foreground && 
                other.Background == Background;
      }
      #endregion
   }
}
