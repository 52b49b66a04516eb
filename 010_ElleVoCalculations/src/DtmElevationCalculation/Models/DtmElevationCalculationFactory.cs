/*
 * Exported through MEF as an ICalculationFactory, creating DTM elevation calculations either new
 * with an id and name or from saved XML.
 */
using System;
using System.ComponentModel.Composition;
using System.Xml.Linq;
using ElleVo.Calculations.Models;

namespace ElleVo.Calculations.DtmElevationCalculation.Models
{

    [Export(typeof(ICalculationFactory))]
    internal class DtmElevationCalculationFactory : ICalculationFactory
    {
        public string TypeName => DtmElevationCalculation.CalculationTypeDisplayName;
        public string TypeDescription => "Calculates seabed elevation for an input position.";
        public string LicenseGroup => string.Empty;

        public ICalculation CreateCalculation(Guid id, string defaultName = null)
        {
            var calculation = new DtmElevationCalculation(id);
            return calculation.WithName(defaultName);
        }

        /// <summary>
        /// Returns null when the Type attribute names another calculation type. The Id attribute is
        /// cast straight to Guid, which throws if it is missing or not a Guid. Config is loaded
        /// without binding sources.
        /// </summary>
        public ICalculation CreateCalculation(XElement element)
        {
            if ((string)element.Attribute("Type") != DtmElevationCalculation.CalculationType)
                return null;

            var calc = new DtmElevationCalculation((Guid)element.Attribute("Id"));
            calc.FromXElement(element);
            return calc;
        }
    }
}
