/*
 * Simulation strategy that reports the same configured elevation on every call, stamped with the
 * current system time; the elapsed time is ignored. Its XML holds the elevation in an Elevation
 * child, which the XElement constructor reads back.
 */
using System;
using System.Xml.Linq;
using ElleVo.Common.Time;
using ElleVo.Common.Units;
using ElleVo.Common.ViewModel;
using ElleVo.NavViewCore.Observations;

namespace ElleVo.Calculations.Models
{
   public class FixedElevation : ISimulationStrategy<ElevationObservation>
   {
      public const string TypeName = "Fixed";

      public FixedElevation()
      {
         // Elevation starts empty until it is set or loaded.
         this.Elevation = Length.Empty;
      }

      public FixedElevation(XElement xElement)
          : this()
      {
         // This runs after the parameterless constructor and replaces its empty default.
         this.Elevation = new Length(xElement.Element("Elevation"));
      }

      public XElement ToXElement(XName name)
      {
         return new XElement(name,
             new XAttribute("Version", "1.0"),
             new XAttribute("Type", TypeName),
             this.Elevation.ToXElement("Elevation"));
      }

      #region ISimulationStrategy Implementation

      public string Name => "Fixed Elevation";

      /// <summary>
      /// Elevation to use
      /// </summary>
      public Length Elevation { get; set; }

      public SaveableViewModelBase ViewModel => null;

      public ElevationObservation DoSimulation(TimeSpan elapsed)
      {
         // The second length is always empty.
         return new ElevationObservation(TimeController.SystemNow, Elevation, Length.Empty);
      }

      #endregion
   }
}
