/*
 * Exported ICalculationFactory for the dynamic-body relative-position calculation. It either
 * builds a fresh instance with one remote target named Target and an empty code, or rebuilds an
 * instance from saved XML.
 */
using System.ComponentModel.Composition;
using System.Xml.Linq;
using ElleVo.Calculations;
using ElleVo.Calculations.Models;

namespace ElleVo.RelativePosition.Models
{
    [Export(typeof(ICalculationFactory))]
    internal class RelativePositionDynamicBodyCalculationFactory : ICalculationFactory
    {
        public string TypeName => "Relative Position (Dynamic body)";
        public string TypeDescription => "Calculates the position of a remote target from a dynamic body";
        public string LicenseGroup => string.Empty;

        public ICalculation CreateCalculation(System.Guid id, string defaultName)
        {
            return new RelativePositionDynamicBody(id)
            {
                Name = defaultName
            }.WithTargets(new RemoteTarget(System.Guid.NewGuid())
            {
                Code = string.Empty,
                Name = "Target",
            });
        }
        
        public ICalculation? CreateCalculation(XElement element)
        {
            // A missing Type attribute casts to null and matches nothing, so only elements tagged
            // with RelativePositionDynamicBody's type are rebuilt; all others give null.
            var bodyType = (string)element.Attribute("Type");
            if (bodyType == RelativePositionDynamicBody.CalculationType)
            {
                return new RelativePositionDynamicBody(element);
            }
            
            return null;
        }
    }
}
