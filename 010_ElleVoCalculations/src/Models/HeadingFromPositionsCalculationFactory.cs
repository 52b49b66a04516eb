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
    /// Factory for creating a calculation that determines a heading based on client-defined positions.
    /// </summary>
    [Export(typeof(ICalculationFactory))]
    internal class HeadingFromPositionsCalculationFactory : ICalculationFactory
    {
        /// <inheritdoc />
        public string TypeName { get { return HeadingFromPositionsCalculation.CalculationTypeDisplayName; } }

        /// <inheritdoc />
        public string TypeDescription { get { return "Calculates a heading based on positions observed at static offsets."; } }

        /// <inheritdoc />
        public string LicenseGroup { get { return string.Empty; } }

        /// <inheritdoc />
        public ICalculation CreateCalculation(Guid id, string defaultName)
        {
            // The default name overrides the "Heading Calculation" name set in the constructor.
            return new HeadingFromPositionsCalculation(id) { Name = defaultName };
        }

        /// <summary>
        /// Creates a calculation with the provided configuration.
        /// </summary>
        /// <param name="element">The configuration.</param>
        /// <returns>The calculation.</returns>
        public ICalculation CreateCalculation(XElement element)
        {
            // Only elements whose Type matches this calculation are handled; returning null lets
            // other exported factories try.
            if ((string)element.Attribute("Type") != HeadingFromPositionsCalculation.CalculationType)
                return null;

            // The element must carry an Id attribute castable to a Guid.
            return new HeadingFromPositionsCalculation(element);
        }
    }
}
