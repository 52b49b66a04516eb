/*
 * Exported ICalculationFactory for Rigid Transform (Local). New instances start with two
 * references named Reference 1 and Reference 2, the fewest RigidTransformLocalState accepts; the
 * factory can also rebuild an instance from XML.
 */
using System.ComponentModel.Composition;
using System.Xml.Linq;
using ElleVo.Calculations.Models;

namespace ElleVo.RelativePosition.Models
{
    [Export(typeof(ICalculationFactory))]
    internal class RigidTransformLocalCalculationFactory : ICalculationFactory
    {
        public string TypeName => RigidTransformLocal.CalculationTypeDisplayName;
        public string TypeDescription => RigidTransformLocal.CalculationDescription;
        public string LicenseGroup => string.Empty;

        public ICalculation CreateCalculation(System.Guid id, string defaultName)
        {
            return new RigidTransformLocal(id)
            {
                Name = defaultName
            }.WithReferences(new RigidTransformLocalReference(System.Guid.NewGuid()){Name = "Reference 1"}, 
                new RigidTransformLocalReference(System.Guid.NewGuid()){Name = "Reference 2"});
        }
        
        public ICalculation? CreateCalculation(XElement element)
        {
            // Any other Type, or a missing one that casts to null, returns null.
            var bodyType = (string)element.Attribute("Type");
            if (bodyType == RigidTransformLocal.CalculationType)
            {
                return new RigidTransformLocal(element);
            }
            
            return null;
        }
    }
}
