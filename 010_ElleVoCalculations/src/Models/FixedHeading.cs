/*
 * Simulation strategy that returns a constant configured heading each time it is asked,
 * timestamped with the current system time and ignoring the elapsed time. The heading round-trips
 * through a Heading child element in XML.
 */
using System;
using System.Xml.Linq;
using ElleVo.Common.Time;
using ElleVo.Common.Units;
using ElleVo.Common.ViewModel;
using ElleVo.NavViewCore.Observations;

namespace ElleVo.Calculations.Models
{
   public class FixedHeading : ISimulationStrategy<HeadingObservation>
   {
      public const string TypeName = "Fixed";

      public FixedHeading()
      {
         this.Heading = Angle.Empty;
      }

      public FixedHeading(XElement xElement)
          : this()
      {
         // This runs after the parameterless constructor and replaces its empty default.
         this.Heading = new Angle(xElement.Element("Heading"));
      }

      public XElement ToXElement(XName name)
      {
         return new XElement(name,
             new XAttribute("Version", "1.0"),
             new XAttribute("Type", TypeName),
             this.Heading.ToXElement("Heading"));
      }

      #region ISimulationStrategy Implementation

      public string Name => "Fixed Heading";

      public Angle Heading { get; set; }

      public SaveableViewModelBase ViewModel => null;

      public HeadingObservation DoSimulation(TimeSpan elapsed)
      {
         // The second angle is always zero degrees.
         return new HeadingObservation(TimeController.SystemNow, new Angle(this.Heading),
             Angle.FromDegrees(0));
      }

      #endregion
   }
}
