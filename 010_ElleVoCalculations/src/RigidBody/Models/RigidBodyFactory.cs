/*
 * Creates rigid body calculations for the calculation framework and is exported through MEF as an
 * ICalculationFactory. New calculations get a config holding only the given id and name; loaded
 * ones are read from XML. Each calculation gets its own logger from the injected factory.
 */
using System;
using System.Xml.Linq;
using System.ComponentModel.Composition;
using Microsoft.Extensions.Logging;
using ElleVo.Calculations.Models;

namespace ElleVo.Calculations.RigidBody.Models
{
    [Export(typeof(ICalculationFactory))]    
    internal class RigidBodyFactory : ICalculationFactory
    {
        readonly ILoggerFactory _loggerFactory;
        [ImportingConstructor]
        public RigidBodyFactory(ILoggerFactory loggerFactory)
        {
            _loggerFactory = loggerFactory;
        }

        public string TypeName => RigidBodyCalculation.CalculationTypeDisplayName;
        public string TypeDescription => RigidBodyCalculation.CalculationDescription;

        public string LicenseGroup => string.Empty;

        public ICalculation CreateCalculation(Guid id, string defaultName)
        {
            var config = new RigidBodyConfig()
            {
                Id = id,
                Name = defaultName,
            };
            var logger = _loggerFactory.CreateLogger<RigidBodyCalculation>();
            return new RigidBodyCalculation(config, logger);
        }

        public ICalculation CreateCalculation(XElement element)
        {
            // A missing Type attribute casts to null and, like any other mismatch, makes this
            // factory return null.
            if ((string)element.Attribute("Type") != RigidBodyCalculation.CalculationType)
            {
                return null;
            }
            var logger = _loggerFactory.CreateLogger<RigidBodyCalculation>();
            // If FromConfigXElement yields null, a default config is used, so a matching element
            // always produces a calculation.
            return new RigidBodyCalculation(RigidBodyCalculation.FromConfigXElement(element) ?? new RigidBodyConfig(), logger);
        }
    }
}
