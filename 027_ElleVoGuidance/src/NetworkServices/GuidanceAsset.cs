using ElleVo.Common.Interfaces;
using ElleVo.Guidance.Calculations;
using ElleVo.NetworkService.Models;
using ElleVo.NetworkServices.DataService;
using System;
using System.Xml.Linq;

namespace ElleVo.Guidance.NetworkServices
{
    /// <summary>
    /// GuidanceAsset
    /// </summary>
    class GuidanceAsset : ISharedAsset
    {
        /// <summary>
        /// Wraps a calculation as a shared network asset; every value is read live from the
        /// calculation.
        /// </summary>
        readonly GuidanceCalculation calc;

        public GuidanceAsset(GuidanceCalculation calc)
        {
            if (calc == null) throw new ArgumentNullException();

            this.calc = calc;
        }
        /// <summary>
        /// Returns id of the guidance
        /// </summary>
        public Guid Id { get { return this.calc.Id; } }

        /// <summary>
        /// Returns name of the guidance
        /// </summary>
        public string Name { get { return this.calc.Name; } }

        /// <summary>
        /// Returns description of the guidance
        /// </summary>
        public string Description { get { return this.calc.Description; } }

        /// <summary>
        /// Returns version of the guidance
        /// </summary>
        public string Version { get { return this.calc.RowVersion; } }

        /// <summary>
        /// Returns XML element representing guidance
        /// </summary>
        public XElement Element { get { return this.calc.ToXElement("Guidance"); } }

        /// <summary>
        /// Creates asset dto
        /// </summary>
        public AssetDTO ToDTO()
        {
            // Only the id and XML go into the transfer object; the version is read separately
            // through the Version property.
            return new AssetDTO()
            {
                Id = this.calc.Id,
                XmlData = this.Element.ToString()
            };
        }
    }
}
