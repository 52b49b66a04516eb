/*
 * Exported through MEF as an ICalculationFactory, this creates GeoidTransformation calculations,
 * either new or restored from XML. Each calculation gets its own logger from the imported
 * ILoggerFactory.
 */
using System;
using System.ComponentModel.Composition;
using System.Xml.Linq;
using Microsoft.Extensions.Logging;
using ElleVo.Calculations.Geoid.ViewModels;
using ElleVo.Calculations.Models;
using ElleVo.Common.ViewModel;
using ElleVo.Framework;
using ElleVo.Modules.Explorer.Models;

namespace ElleVo.Calculations.Geoid.Models
{
    [Export(typeof(ICalculationFactory))]
    internal class GeoidTransformationFactory : ICalculationFactory
    {
        private readonly ILoggerFactory _loggerFactory;

        /// <summary>
        /// MEF supplies the logger factory when it builds this export.
        /// </summary>
        [ImportingConstructor]
        public GeoidTransformationFactory(ILoggerFactory loggerFactory)
        {
            _loggerFactory = loggerFactory;
        }

        public string TypeName => GeoidTransformation.CalculationTypeDisplayName;

        public string TypeDescription => "Transforms between ellipsoidal and orthometric heights.";

        public string LicenseGroup => string.Empty;

        public ICalculation CreateCalculation(Guid id, string defaultName)
        {
            // defaultName is not passed, so naming is left to GeoidTransformation.
            return new GeoidTransformation(id, _loggerFactory.CreateLogger<GeoidTransformation>());
        }

        public ICalculation CreateCalculation(XElement element)
        {
            // Matches against CalculationType, not the display name that TypeName returns.
            if ((string) element.Attribute("Type") != GeoidTransformation.CalculationType)
            {
                return null;
            }

            // Here the Id is a required attribute: the explicit Guid cast throws
            // ArgumentNullException if it is absent and FormatException if it is malformed, before
            // FromXElement restores the other settings.
            var calc = new GeoidTransformation((Guid) element.Attribute("Id"), _loggerFactory.CreateLogger<GeoidTransformation>());
            calc.FromXElement(element);
            return calc;
        }
    }
}
