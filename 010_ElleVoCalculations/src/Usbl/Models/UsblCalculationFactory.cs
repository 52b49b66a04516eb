/*
 * Creates UsblCalculation instances and is exported through MEF as an ICalculationFactory. It
 * holds the beacon service, calculation provider and logger factory, and passes them with a new
 * logger into each calculation it builds. A calculation is created either fresh from an id and
 * default name, or from saved XML.
 */
using ElleVo.Acoustics;
using ElleVo.Acoustics.Interfaces;
using ElleVo.Calculations.Models;
using Microsoft.Extensions.Logging;
using System;
using System.ComponentModel.Composition;
using System.Xml.Linq;

namespace ElleVo.Calculations.Usbl.Models
{
    /// <summary>
    /// USBL Calculation Factory
    /// </summary>
    [Export(typeof(ICalculationFactory))]
    class UsblCalculationFactory : ICalculationFactory
    {
        private readonly IBeaconService beaconService;
        private readonly ICalculationProvider calculationProvider;
        private readonly ILoggerFactory loggerFactory;

        [ImportingConstructor]
        public UsblCalculationFactory(IBeaconService beaconService, ICalculationProvider calculationProvider, ILoggerFactory loggerFactory)
        {
            this.beaconService = beaconService;
            this.calculationProvider = calculationProvider;
            this.loggerFactory = loggerFactory;
        }

        public string TypeName => UsblCalculation.CalculationTypeDisplayName;

        public string TypeDescription => "Calculates positions of USBL beacons.";

        public string LicenseGroup => string.Empty;

        /// <summary>
        /// A fresh calculation keeps the config constructor defaults except for the supplied id and
        /// name.
        /// </summary>
        public ICalculation CreateCalculation(Guid id, string defaultName)
        {
            var config = new UsblCalculationConfig(id)
            {
                Name = defaultName
            };

            var logger = loggerFactory.CreateLogger<UsblCalculation>();

            var calc = new UsblCalculation(config, beaconService, calculationProvider, logger);

            return calc;
        }

        public ICalculation CreateCalculation(XElement element)
        {
            // Only XML whose Type attribute equals UsblCalculation.CalculationType is accepted;
            // anything else, including a missing attribute, returns null. A null element throws
            // here.
            if ((string)element.Attribute("Type") == UsblCalculation.CalculationType)
            {

                // The Id is parsed first so the config is constructed with it, and then
                // FromXElement overlays the remaining saved fields.
                var id = UsblCalculationConfig.ParseId(element);
                var config = new UsblCalculationConfig(id);
                config.FromXElement(element);

                var logger = loggerFactory.CreateLogger<UsblCalculation>();

                var calc = new UsblCalculation(config, beaconService, calculationProvider, logger);

                return calc;
            }

            return null;
        }
    }
}
