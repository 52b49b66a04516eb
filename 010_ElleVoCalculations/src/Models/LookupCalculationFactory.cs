using System;
using System.ComponentModel.Composition;
using System.Xml.Linq;
using ElleVo.Calculations.ViewModels;
using ElleVo.Common;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Helpers;
using ElleVo.Common.Time;
using ElleVo.Geodetics;
using ElleVo.NavViewCore.Observations;
using System.Linq;

namespace ElleVo.Calculations.Models
{
    /// <summary>
    /// Factory for creating a calculation that determines an output from a lookup table.
    /// </summary>
    [Export(typeof(ICalculationFactory))]
    public class LookupCalculationFactory : ICalculationFactory
    {
        /// <inheritdoc />
        public string TypeName { get { return LookupCalculation.CalculationType; } }

        /// <inheritdoc />
        public string TypeDescription { get { return "Calculates an output given one or more inputs and a lookup table."; } }

        /// <inheritdoc />
        public string LicenseGroup { get { return string.Empty; } }

        /// <inheritdoc />
        public ICalculation CreateCalculation(Guid id, string defaultName)
        {
            // The default name is applied after construction.
            return new LookupCalculation(id) { Name = defaultName };
        }

        /// <summary>
        /// Creates a calculation with the provided configuration.
        /// </summary>
        /// <param name="element">The configuration.</param>
        /// <returns>The calculation.</returns>
        public ICalculation CreateCalculation(XElement element)
        {
            // Any other Type returns null so a different exported factory can handle the element.
            if ((string)element.Attribute("Type") != LookupCalculation.CalculationType)
                return null;

            // The element must carry whatever LookupCalculation's XElement constructor reads.
            return new LookupCalculation(element);
        }
    }
}
