/*
 * Holds the units for depth and altitude and the pitch and roll sign-inversion flags, and saves
 * and loads them as XML. Both units default to metres.
 */
using System.Xml.Linq;
using ElleVo.Common.Extensions;
using ElleVo.Common.Units;

namespace ElleVo.IO.InnovatorROV
{
  public class InnovatorROVOptions
  {
    public InnovatorROVOptions()
    {
      DepthUnit = LengthUnit.Metre;
      AltitudeUnit = LengthUnit.Metre;
    }

    public LengthUnit DepthUnit { get; set; }
    public LengthUnit AltitudeUnit { get; set; }

    /// <summary>
    /// The setter is internal, so only code in this assembly, such as the settings view model, can
    /// change the flag.
    /// </summary>
    public bool InvertPitch
    {
      get => invertPitch;
      internal set
      {
        if (value != invertPitch)
        {
          invertPitch = value;
        }
      }
    }

    public bool InvertRoll
    {
      get => invertRoll;
      internal set
      {
        if (value != invertRoll)
        {
          invertRoll = value;
        }
      }
    }

    public XElement ToXElement(XName name)
    {
      var xElement = new XElement(name);

      xElement.Add(new XElement("DepthUnit", DepthUnit));
      // Each unit is stored twice: as its enum name and as its EPSG unit-of-measure code.
      xElement.Add(new XElement("DepthUoM", LengthUnits.GetUnit(DepthUnit).EpsgCode));
      xElement.Add(new XElement("AltitudeUnit", AltitudeUnit));
      xElement.Add(new XElement("AltitudeUoM", LengthUnits.GetUnit(AltitudeUnit).EpsgCode));
      xElement.Add(new XElement("InvertPitch", InvertPitch));
      xElement.Add(new XElement("InvertRoll", InvertRoll));

      return xElement;
    }

    public void FromXElement(XElement xElement)
    {
      // A null element changes nothing, and each missing child keeps the current value.
      if (xElement != null)
      {
        DepthUnit = xElement.GetElementValue("DepthUnit", DepthUnit);
        // When the EPSG code is present, it overrides the unit read from the enum name just above.
        // For example, a DepthUoM code for feet wins over a DepthUnit element saying Metre.
        if ((int?)xElement.Element("DepthUoM") is int uom)
        {
          DepthUnit = LengthUnits.ToLengthUnit((LengthUoMCode)uom);
        }
        AltitudeUnit = xElement.GetElementValue("AltitudeUnit", AltitudeUnit);
        if ((int?)xElement.Element("AltitudeUoM") is int altuom)
        {
          AltitudeUnit = LengthUnits.ToLengthUnit((LengthUoMCode)altuom);
        }

        InvertPitch = (bool?)xElement.Element("InvertPitch") ?? InvertPitch;
        InvertRoll = (bool?)xElement.Element("InvertRoll") ?? InvertRoll;
      }
    }

    private bool invertPitch;
    private bool invertRoll;
  }
}
