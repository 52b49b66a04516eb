/*
 * Exported through MEF as a calculation factory that creates angular-acceleration calculations,
 * either new or from saved XML.
 */
using System;
using ElleVo.Calculations.Models;
using System.Xml.Linq;
using System.ComponentModel.Composition;

namespace ElleVo.RemoteMotion.Models
{
    [Export(typeof(ICalculationFactory))]
    class AngularAccelerationCalculationFactory : ICalculationFactory
    {
        public string TypeName { get { return "Angular Acceleration Algorithm"; } }
        public string TypeDescription { get { return "Calculates angular acceleration given angular velocity"; } }
        public string LicenseGroup { get { return string.Empty; } }

        public ICalculation CreateCalculation(Guid id, string defaultName)
        {
            // The given name replaces the default name set by the constructor.
            return new AngularAccelerationCalculation(id) { Name = defaultName } ;
        }

        public ICalculation CreateCalculation(XElement element)
        {
            // A missing Type attribute or one naming another calculation type gives null; only
            // elements carrying this class's CalculationType are built.
            if ((string)element.Attribute("Type") == AngularAccelerationCalculation.CalculationType)
            {
                return new AngularAccelerationCalculation(element);
            }
            return null;
        }
    }
}
