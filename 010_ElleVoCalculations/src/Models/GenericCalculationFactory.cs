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

namespace ElleVo.Calculations.Models
{
    /// <summary>
    /// Factory for creating a calculation that evaluates equations over one or more inputs.
    /// </summary>
    [Export(typeof(ICalculationFactory))]
    public class GenericCalculationFactory : ICalculationFactory
    {
        /// <inheritdoc />
        public string TypeName { get { return GenericCalculation.CalculationType; } }

        /// <inheritdoc />
        public string TypeDescription { get { return "Calculates an output given one or more inputs and a specified equation."; } }

        /// <inheritdoc />
        public string LicenseGroup { get { return string.Empty; } }

        /// <inheritdoc />
        public ICalculation CreateCalculation(Guid id, string defaultName)
        {
            // The default name overrides the one the constructor assigns.
            return new GenericCalculation(id) { Name = defaultName };
        }

        /// <summary>
        /// Creates a calculation with the provided configuration.
        /// </summary>
        /// <param name="element">The configuration.</param>
        /// <returns>The calculation.</returns>
        public ICalculation CreateCalculation(XElement element)
        {
            // Returns null for any other Type so another exported factory can claim the element; a
            // missing Type attribute casts to null and is rejected too.
            if ((string)element.Attribute("Type") != GenericCalculation.CalculationType)
                return null;

            // The element must carry an Id attribute, which the calculation constructor casts to a
            // Guid.
            return new GenericCalculation(element);
        }
    }
}
