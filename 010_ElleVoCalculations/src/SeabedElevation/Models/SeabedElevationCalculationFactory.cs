/*
 * Makes seabed elevation calculations, either new with an id and default name or rebuilt from an
 * XML element, and is exported through MEF as an ICalculationFactory.
 */
using System;
using System.ComponentModel.Composition;
using System.Xml.Linq;
using ElleVo.Calculations.Models;

namespace ElleVo.Calculations.SeabedElevation.Models;

[Export(typeof(ICalculationFactory))]
internal class SeabedElevationCalculationFactory : ICalculationFactory
{
    public string TypeName => SeabedElevationCalculation.CalculationTypeDisplayName;

    public string TypeDescription => "Calculates seabed elevation using vehicle mounted altitude sensor.";

    public string LicenseGroup => string.Empty;

    public ICalculation CreateCalculation(Guid id, string defaultName)
    {
        return new SeabedElevationCalculation(id) { Name = defaultName };
    }

    public ICalculation? CreateCalculation(XElement element)
    {
        // Only an element whose Type attribute equals CalculationType is handled; any other
        // element gives null.
        var type = (string?)element.Attribute("Type");
        if (type == SeabedElevationCalculation.CalculationType)
        {
            // Casting a missing Id attribute to Guid throws. The id goes to the constructor before
            // FromXElement loads the rest.
            var id = (Guid)element.Attribute("Id");
            var result = new SeabedElevationCalculation(id);
            result.FromXElement(element);
            return result;
        }

        return null;
    }
}
