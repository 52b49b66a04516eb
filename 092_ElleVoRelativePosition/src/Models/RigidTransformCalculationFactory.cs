/*
 * Exported through MEF as an ICalculationFactory for RigidTransform calculations, taking its name
 * and description from RigidTransform.
 */
using ElleVo.Calculations.Models;
using System;
using System.ComponentModel.Composition;
using System.Xml.Linq;

namespace ElleVo.RelativePosition.Models
{
    [Export(typeof(ICalculationFactory))]
    class RigidTransformCalculationFactory : ICalculationFactory
    {
        public string TypeName => RigidTransform.CalculationTypeDisplayName;
        public string TypeDescription => RigidTransform.CalculationDescription;
        public string LicenseGroup => String.Empty;

        public ICalculation CreateCalculation(Guid id, string defaultName)
        {
            // New calculations start with two references, each with a fresh Guid, named Reference
            // 1 and Reference 2.
            return new RigidTransform(id) { Name = defaultName }.WithReferences(new RigidTransformReference(Guid.NewGuid()) { Name = "Reference 1" },
                new RigidTransformReference(Guid.NewGuid()) { Name = "Reference 2" });
        }

        public ICalculation CreateCalculation(XElement element)
        {
            // Only elements whose Type attribute equals RigidTransform.CalculationType are loaded;
            // any other element returns null.
            if ((string)element.Attribute("Type") == RigidTransform.CalculationType)
                return new RigidTransform(element);
            return null;
        }
    }
}
