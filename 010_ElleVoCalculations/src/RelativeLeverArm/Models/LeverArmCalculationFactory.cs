/*
 * MEF-exported factory for relative lever-arm calculations. It creates them either new, from an id
 * and a name, or from saved XML whose Type attribute matches LeverArmCalculation.CalculationType.
 */
using ElleVo.Calculations.Models;
using System;
using System.ComponentModel.Composition;
using System.Xml.Linq;

namespace ElleVo.Calculations.RelativeLeverArm.Models
{
    [Export(typeof(ICalculationFactory))]
    internal class LeverArmCalculationFactory : ICalculationFactory
    {
        public string TypeName => LeverArmCalculation.CalculationTypeDisplayName;

        public string TypeDescription => "Calculates the relative lever arm between a measured position and a reference body.";

        public string LicenseGroup => string.Empty;

        /// <summary>
        /// Setting Name writes through to the new calculation's config.
        /// </summary>
        public ICalculation CreateCalculation(Guid id, string defaultName)
        {
            return new LeverArmCalculation(id)
            {
                Name = defaultName,
            };
        }

        /// <summary>
        /// Returns null for any other Type. Casting the Id attribute to Guid throws if the
        /// attribute is missing or malformed.
        /// </summary>
        public ICalculation CreateCalculation(XElement element)
        {
            if ((string)element.Attribute("Type") == LeverArmCalculation.CalculationType)
            {
                var calculation = new LeverArmCalculation((Guid)element.Attribute("Id"));
                calculation.FromXElement(element);
                return calculation;
            }

            return null;
        }
    }
}
