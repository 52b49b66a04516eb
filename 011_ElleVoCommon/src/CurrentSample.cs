/*
 * Holds one current measurement: depth, speed, heading and standard deviation. It can be read from
 * and written to an XML element whose child names match the property names.
 */
using System.Xml.Linq;
using ElleVo.Common.Units;

namespace ElleVo.Common {
  public class CurrentSample {
    public CurrentSample (Length d, Speed v, Angle h) {
      Depth = d;
      Velocity = v;
      Heading = h;
      StdDev = Speed.Zero;
    }

    public CurrentSample (Length d, Speed v, Angle h, Speed stdDev) {
      Depth = d;
      Velocity = v;
      Heading = h;
      StdDev = stdDev;
    }

    /// <summary>
    /// If the Depth, Velocity or Heading element is missing, the fallback value passed to that
    /// unit's constructor is used.
    /// </summary>
    public CurrentSample(XElement xElement) {
      Depth = new Length (xElement.Element ("Depth"), Length.Empty);
      Velocity = new Speed (xElement.Element ("Velocity"), Speed.Zero);
      Heading = new Angle (xElement.Element ("Heading"), 0);

      // StdDev is optional in the XML. When it is absent, StdDev is left unset here instead of
      // being set to Speed.Zero as the three-argument constructor does.
      var xStdDev = xElement.Element ("StdDev");
      
      if (xStdDev != null)
        StdDev = new Speed (xStdDev, Speed.Zero);
    }

    public XElement ToXElement () {
      var xElement = new XElement ("CurrentSample");
      xElement.Add (Depth.ToXElement ("Depth"));
      xElement.Add (Velocity.ToXElement ("Velocity"));
      xElement.Add (Heading.ToXElement ("Heading"));
      xElement.Add (StdDev.ToXElement ("StdDev"));
      
      return xElement;
    }

    public Length Depth { get; set; }
    public Speed Velocity { get; set; }
    public Angle Heading { get; set; }
    public Speed StdDev { get; set; }
  }
}
