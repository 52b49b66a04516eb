/*
 * Wraps a SurveyLine as a shared asset for network sync. Id, name, description and row version are
 * read straight from the wrapped line, and its content is serialized to XML under a SurveyLine
 * element.
 */
using System;
using System.Xml.Linq;
using ElleVo.NetworkService.Models;
using ElleVo.NetworkServices.DataService;
using ElleVo.SurveyLines.Models;

namespace ElleVo.SurveyLines.NetworkServices
{
    class SurveyLineAsset : ISharedAsset
    {
        private readonly SurveyLine surveyLine;

        public SurveyLineAsset(SurveyLine surveyLine)
        {
            // A null line is rejected here, so every property below can read the wrapped line
            // without a check.
            if (surveyLine == null)
                throw new ArgumentNullException();
            this.surveyLine = surveyLine;
        }

        public Guid Id => surveyLine.Id;

        public string Name => surveyLine.Name;

        public string Description => surveyLine.Description;

        public string Version => surveyLine.RowVersion;

        /// <summary>
        /// Rebuilt on every read, so the XML always reflects the line's current state.
        /// </summary>
        public XElement Element => surveyLine.ToXElement("SurveyLine");

        public AssetDTO ToDTO()
        {
            // The DTO carries only the id and the XML text of the element.
            return new AssetDTO { Id = Id, XmlData = Element.ToString() };
        }
    }
}
