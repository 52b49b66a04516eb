/*
 * Exported through MEF as a calculation factory for the remote heave calculation, creating it
 * either new or from saved XML.
 */
using System;
using System.Linq;
using ElleVo.Calculations.Models;
using System.ComponentModel.Composition;
using System.Xml.Linq;

namespace ElleVo.RemoteMotion.Models
{
    [Export(typeof(ICalculationFactory))]
    class CalculationFactory : ICalculationFactory
    {
        public string TypeName { get { return "Remote Motion Algorithm"; } }
        public string TypeDescription { get { return "Calculates heave at a point remote from sensors"; } }
        public string LicenseGroup { get { return string.Empty; } }

        public ICalculation CreateCalculation(Guid id, string defaultName)
        {
            // The object initializer sets the name after the constructor has run.
            return new MotionCalculation(id) { Name = defaultName } ;
        }

        public ICalculation CreateCalculation(XElement element)
        {
            // Any element whose Type is missing or differs from MotionCalculation.CalculationType
            // yields null.
            if ((string)element.Attribute("Type") == MotionCalculation.CalculationType)
            {
                return new MotionCalculation(element);
            }
            return null;
        }
    }
}
