using System;
using System.Collections.Generic;
using System.Linq;
using Caliburn.Micro;
using ElleVo.Framework;
using ElleVo.Framework.Results;
using ElleVo.Geodetics.Extensions;

namespace ElleVo.NavViewCore.Routes.ViewModels
{
    public partial class RouteViewModel
    {
        /// <summary>
        /// Checks the edited nodes (at least two, every position valid, no two consecutive nodes at the
        /// same place) and reports the outcome in a message box; nothing is changed.
        /// </summary>
        public IEnumerable<IResult> ValidateRoute()
        {
            string problem = null;
            try
            {
                RouteHelpers.ValidateRoute(NodeViewModels.Select(i => i.Node).ToList(), g => g.ToProjected2D());
            }
            catch (ArgumentException e)
            {
                problem = e.Message;
            }

            yield return problem == null
                ? Show.MessageBox("The route is valid.", "Validate Route", MessageBoxButton.OK, MessageBoxImage.Information)
                : Show.MessageBox(problem, "Validate Route", MessageBoxButton.OK, MessageBoxImage.Warning);
        }
    }
}
