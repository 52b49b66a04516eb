/*
 * Acts as a leaf in the coordinate tree that opens a route station tool for one guidance route of
 * a survey line. It accepts any single coordinate and rejects coordinate lists. Process creates
 * the tool view model, passes it the route's unique Id and the picked coordinate, and shows it as
 * a window.
 */
using System.Collections.Generic;
using ElleVo.Common;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Helpers;
using ElleVo.Common.Interfaces;
using ElleVo.Framework;
using ElleVo.NavViewCore.Routes.ViewModels;

namespace ElleVo.SurveyLines.Models
{
    internal class SurveyLineRouteAcceptCoordinates : IAcceptCoordinates
    {
        private readonly SurveyLine surveyLine;
        private readonly UniqueName guidanceRouteUniqueId;

        public SurveyLineRouteAcceptCoordinates(SurveyLine surveyLine, UniqueName guidanceRouteUniqueId)
        {
            this.surveyLine = surveyLine;
            this.guidanceRouteUniqueId = guidanceRouteUniqueId;

            Children = null;
        }

        /// <summary>
        /// Combines the line name and the unique name; for example, line "L1" with unique name "R"
        /// gives "L1 (R) - Calc".
        /// </summary>
        public string DisplayName => surveyLine.Name + " (" + guidanceRouteUniqueId.Name + ") - Calc";

        public SurveyLine SurveyLine => surveyLine;

        public IReadOnlyList<IAcceptCoordinates> Children { get; }

        /// <summary>
        /// Every single coordinate is accepted, with no check against the line or the route.
        /// </summary>
        public bool CanProcess(Projected2D coordinate) => true;

        public void Process(Projected2D coordinate)
        {
            var viewModel = RouteStationToolViewModel.Create();
            viewModel.SetRouteAndCoordinate(guidanceRouteUniqueId.Id, coordinate);
            DialogHelper.ShowWindow(viewModel);
        }

        public bool CanProcess(IList<Projected2D> coordinates) => false;

        public void Process(IList<Projected2D> coordinates)
        { }

        public void Dispose()
        {

        }
    }
}
