/*
 * Makes the depth-from-pressure calculation discoverable as an ICalculationFactory through the MEF
 * export. The imported sound velocity profile provider is passed to every calculation it builds,
 * whether the calculation is new or restored from XML.
 */
using ElleVo.Acoustics.Models;
using ElleVo.Common.Extensions;
using ElleVo.NavViewCore.Observations;
using System;
using System.ComponentModel.Composition;
using System.Xml.Linq;

namespace ElleVo.Calculations.Models
{
    [Export(typeof(ICalculationFactory))]
    public class DepthFromPressureCalculationFactory : ICalculationFactory
    {
        private readonly ISoundVelocityProfileProvider svpProvider;

        [ImportingConstructor]
        public DepthFromPressureCalculationFactory(ISoundVelocityProfileProvider svpProvider)
        {
            this.svpProvider = svpProvider;
        }

        public string TypeName => DepthFromPressureCalculation.CalculationType;

        public string TypeDescription => "Calculates a Depth based on input pressure, atmospheric pressure, latitude, density and chosen equation.";

        public string LicenseGroup => string.Empty;

        public ICalculation CreateCalculation(Guid id, string defaultName)
        {
            return new DepthFromPressureCalculation(id, svpProvider) { Name = defaultName };
        }

        public ICalculation CreateCalculation(XElement element)
        {
            // Returns null for elements of another type so that CalculationFactory can move on to
            // the next factory.
            if ((string)element.Attribute("Type") != DepthFromPressureCalculation.CalculationType)
                return null;

            return new DepthFromPressureCalculation(element, svpProvider);
        }
    }
}
