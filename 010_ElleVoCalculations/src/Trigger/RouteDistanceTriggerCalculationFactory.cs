/*
 * Exported through MEF as an ICalculationFactory that makes RouteDistanceTriggerCalc instances,
 * either new from an id and default name or rebuilt from a saved XML element. Each instance gets
 * the imported UserGuidanceService and a logger made from the logger factory.
 */
using System.ComponentModel.Composition;
using System.Xml.Linq;

using Microsoft.Extensions.Logging;

using ElleVo.Calculations.Models;
using ElleVo.Guidance.Models;

namespace ElleVo.Calculations.Trigger
{
    [Export(typeof(Models.ICalculationFactory))]
    internal class RouteDistanceTriggerCalculationFactory : Models.ICalculationFactory
    {
        private readonly UserGuidanceService _userGuidanceService;
        private readonly ILoggerFactory _loggerFactory;

        [ImportingConstructor]
        public RouteDistanceTriggerCalculationFactory(UserGuidanceService userGuidanceService, ILoggerFactory loggerFactory)
        {
            _userGuidanceService = userGuidanceService;
            _loggerFactory = loggerFactory;
        }

        public string TypeName => RouteDistanceTriggerCalc.CalculationTypeDisplayName;

        public string TypeDescription => RouteDistanceTriggerCalc.CalculationDescription;
        
        public string LicenseGroup => "";

        public ICalculation CreateCalculation(System.Guid id, string defaultName)
        {
            return new RouteDistanceTriggerCalc(id, _userGuidanceService, _loggerFactory.CreateLogger<RouteDistanceTriggerCalc>()).WithName(defaultName);
        }

        public Models.ICalculation CreateCalculation(XElement element)
        {
            // The string cast yields null for a missing Type attribute, so an element without one,
            // or with any other type, returns null.
            if ((string) element.Attribute("Type") == RouteDistanceTriggerCalc.CalculationType)
            {
                // The Id attribute must be present and hold a Guid, or the cast throws before any
                // calculation is built.
                var newCalculation = new RouteDistanceTriggerCalc((System.Guid) element.Attribute("Id"), _userGuidanceService, _loggerFactory.CreateLogger<RouteDistanceTriggerCalc>());
                // The instance is built first so that FromXElement can fill in the rest of its
                // settings from the same element.
                newCalculation.FromXElement(element);
                return newCalculation;
            }

            return null;
        }
    }
}
