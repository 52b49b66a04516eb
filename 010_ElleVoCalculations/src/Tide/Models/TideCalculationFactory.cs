/*
 * Exported through MEF as an ICalculationFactory for tide calculations; it creates new ones from
 * an id and name, or rebuilds them from XML.
 */
using System;
using System.ComponentModel.Composition;
using System.Xml.Linq;
using ElleVo.Calculations.Models;

namespace ElleVo.Calculations.Tide.Models
{
    #region TideCalculationFactory

    [Export(typeof(ICalculationFactory))]
    internal class TideCalculationFactory : ICalculationFactory
    {
        public string TypeName => TideCalculation.CalculationTypeDisplayName;

        public string TypeDescription => "Calculates seabed elevation for an input position.";

        public string LicenseGroup => string.Empty;

        public ICalculation CreateCalculation(Guid id, string defaultName)
        {
            return new TideCalculation(id).WithName(defaultName);
        }

        /// <summary>
        /// Returns null unless the element's Type attribute names the tide calculation. A missing
        /// or malformed Id attribute makes the Guid conversion throw.
        /// </summary>
        public ICalculation CreateCalculation(XElement element)
        {
            if ((string)element.Attribute("Type") == TideCalculation.CalculationType)
            {
                var calculation = new TideCalculation((Guid)element.Attribute("Id"));
                calculation.FromXElement(element);
                return calculation;
            }

            return null;
        }
    }

    #endregion
}
