/*
 * Offers a "New Survey Line" action that turns a picked list of projected coordinates into a
 * stored survey line. CanProcess requires the Security.IsUser check and at least two points.
 * Process converts each point to geographic, adds the line to the service and opens an editing
 * dialog on it. Single coordinates are never accepted, and the entry has no children.
 */
using System.Collections.Generic;
using System.Linq;
using ElleVo.Common;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Interfaces;
using ElleVo.Framework;
using ElleVo.Geodetics.Extensions;
using ElleVo.NavViewCore.Routes;
using ElleVo.SurveyLines.ViewModels;

namespace ElleVo.SurveyLines.Models
{
    internal class CreateNewSurveyLine : IAcceptCoordinates
    {
        private readonly ISurveyLineService surveyLineService;

        public CreateNewSurveyLine(ISurveyLineService surveyLineService)
        {
            this.surveyLineService = surveyLineService;
            Children = null;
        }

        public string DisplayName => "New Survey Line";

        public IReadOnlyList<IAcceptCoordinates> Children { get; }

        public bool CanProcess(Projected2D coordinate) => false;

        public void Process(Projected2D coordinate)
        {
        }

        public bool CanProcess(IList<Projected2D> coordinates)
        {
            if (coordinates == null)
            {
                return false;
            }

            // Two points is the minimum, so a list of 0 or 1 coordinates returns false even when
            // the user check passes.
            return Security.IsUser && (coordinates.Count > 1);
        }

        public void Process(IList<Projected2D> coordinates)
        {
            var nodes = coordinates.Select(i => new Node() { Geographic2D = i.ToGeographic2D() });

            // The cast to Color? selects the nullable-colour constructor overload, so the new line
            // starts with no colour.
            var route = new SurveyLine((System.Windows.Media.Color?)null);

            route.SetNodes(nodes);

            // The line is stored with the service before the dialog is shown, and this method does
            // not inspect the dialog's result.
            surveyLineService.Add(route);

            var viewModel = new SurveyLineViewModel(route);
            viewModel.DialogButtons = DialogButtons.Ok | DialogButtons.Apply | DialogButtons.Cancel;

            DialogHelper.ShowDialog(viewModel);
        }

        public void Dispose()
        {

        }
    }
}
