/*
 * Exported through MEF as an ICalculationFactory, it builds lever-arm geo-referencing Calculation
 * objects in one of two ways: new from an id and a default name, or restored from an XML element.
 * Each one gets the imported calculation provider and logger factory.
 */
using System.ComponentModel.Composition;
using System.Xml.Linq;
using ElleVo.Calculations.Models;
using Microsoft.Extensions.Logging;

namespace ElleVo.Calculations.GeoRefLeverArm.Models
{
    [Export(typeof(ICalculationFactory))]
    internal class CalculationFactory : ICalculationFactory
    {
        private readonly ICalculationProvider _calculationProvider;
        private readonly ILoggerFactory _loggerFactor;

        [ImportingConstructor]
        private CalculationFactory(ICalculationProvider calculationProvider, ILoggerFactory loggerFactor)
        {
            _calculationProvider = calculationProvider;
            _loggerFactor = loggerFactor;
        }

        public string TypeName => Calculation.CalculationTypeDisplayName;

        public string TypeDescription => @"Calculates geo-referenced positions for lever arm observations.";

        public string LicenseGroup => string.Empty;

        public ICalculation CreateCalculation(System.Guid id, string defaultName)
        {
            return new Calculation(new CalculationConfig { Id = id, Name = defaultName }, _calculationProvider, _loggerFactor);
        }

        public ICalculation CreateCalculation(XElement element)
        {
            // Casting a missing Type attribute yields null, so an element without it, like one of
            // another type, returns null instead of a calculation.
            if ((string)element.Attribute(nameof(CalculationConfig.Type)) != Calculation.CalculationType) { return null; }
            return new Calculation(CalculationConfig.Create(element), _calculationProvider, _loggerFactor);
        }
    }
}
