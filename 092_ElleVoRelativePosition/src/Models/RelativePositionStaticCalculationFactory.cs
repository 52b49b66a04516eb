/*
 * Exported through MEF as an ICalculationFactory that creates RelativePositionStatic calculations,
 * either new with a given id and name or restored from XML.
 */
using System;
using System.ComponentModel.Composition;
using System.Xml.Linq;
using ElleVo.Calculations.Models;

namespace ElleVo.RelativePosition.Models
{
    [Export(typeof(ICalculationFactory))]
    class RelativePositionStaticCalculationFactory : ICalculationFactory
    {
        public string TypeName => "Relative Position (Static)";
        public string TypeDescription => "Calculates the position of a remote target";
        public string LicenseGroup => string.Empty;

        public ICalculation CreateCalculation(Guid id, string defaultName)
        {
            return new RelativePositionStatic(id) { Name = defaultName };
        }

        public ICalculation CreateCalculation(XElement element)
        {
            // A missing Type attribute casts to null and, like any other type name, makes this
            // return null instead of a calculation.
            if ((string)element.Attribute("Type") == RelativePositionStatic.CalculationType)
                return new RelativePositionStatic(element);
            return null;
        }
    }
}
