/*
 * Represents one survey line in the coordinate tree as a grouping node with two fixed children.
 * Both children are SurveyLineRouteAcceptCoordinates for the same line. They differ only in the
 * unique name built from the line's Id, with the second CreateUniqueName flag false for one and
 * true for the other. The node accepts no coordinates itself, creates its children once in the
 * constructor, and shows an empty display name when the line has none.
 */
using System.Collections.Generic;
using ElleVo.Common;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Interfaces;
using ElleVo.Guidance.Models;
using ElleVo.Guidance.ViewModels;

namespace ElleVo.SurveyLines.Models
{
    internal class SurveyLineAcceptCoordinates : IAcceptCoordinates
    {
        private readonly SurveyLine surveyLine;
        private readonly List<IAcceptCoordinates> children;

        public SurveyLineAcceptCoordinates(SurveyLine surveyLine)
        {
            this.surveyLine = surveyLine;

            children = new List<IAcceptCoordinates>
            {
                new SurveyLineRouteAcceptCoordinates(surveyLine, GuidanceRouteObject.CreateUniqueName(surveyLine.Id, false, false)),
                new SurveyLineRouteAcceptCoordinates(surveyLine, GuidanceRouteObject.CreateUniqueName(surveyLine.Id, true, false))
            };
        }

        public string DisplayName => surveyLine.Name ?? "";

        /// <summary>
        /// Exposed so the parent can find this node by the line's Id when the service reports the
        /// line removed.
        /// </summary>
        public SurveyLine SurveyLine => surveyLine;

        public IReadOnlyList<IAcceptCoordinates> Children => children;

        public bool CanProcess(Projected2D coordinate) => false;

        public void Process(Projected2D coordinate)
        {

        }

        public bool CanProcess(IList<Projected2D> coordinates) => false;

        public void Process(IList<Projected2D> coordinates)
        {
        }

        public void Dispose()
        {

        }
    }
}
