/*
 * Exported through MEF as an ICalculationFactory that builds threshold calculations, either new
 * with a given id and name or from saved XML. The XML overload returns null for any element whose
 * Type attribute is not "Threshold".
 */
using System;
using System.ComponentModel.Composition;
using System.Xml.Linq;

using ElleVo.Acoustics.Models;
using ElleVo.Common.Interfaces;


namespace ElleVo.Calculations.Models
{
    [Export(typeof(ICalculationFactory))]
    public class ThresholdCalculationFactory : ICalculationFactory
    {
        private readonly ISoundVelocityProfileProvider svpProvider;

        [ImportingConstructor]
        public ThresholdCalculationFactory()
        {
        }

        public string TypeName
        {
            get { return ThresholdCalculation.CalculationType; }
        }

        public string TypeDescription
        {
            get { return "Calculates a Depth based on input pressure, atmospheric pressure, latitude, density and chosen equation."; }
        }

        /// <summary>
        /// This factory reports an empty license group.
        /// </summary>
        public string LicenseGroup { get { return string.Empty; } }

        public ICalculation CreateCalculation(Guid id, string defaultName)
        {
            return new ThresholdCalculation(id) { Name = defaultName };
        }

        public ICalculation CreateCalculation(XElement element)
        {
            if ((string)element.Attribute("Type") == ThresholdCalculation.CalculationType)
            {
                // The whole element goes to the calculation constructor, which reads its Id and
                // then loads its config from it.
                return new ThresholdCalculation(element);
            }

            return null;
        }
    }
}
