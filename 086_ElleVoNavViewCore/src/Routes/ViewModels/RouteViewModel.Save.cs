using System.Linq;

namespace ElleVo.NavViewCore.Routes.ViewModels
{
    public partial class RouteViewModel
    {
        /// <summary>
        /// Writes the edited values and nodes into the route and raises its Changed event once,
        /// which reloads this editor from the saved route.
        /// </summary>
        public override void SaveChanges()
        {
            if (Route == null)
            {
                return;
            }

            Route.Name = Name;
            Route.Description = Description;
            Route.Category = Category;
            Route.InitialStation = InitialStation;
            Route.GenerateProfile = GenerateProfile;
            Route.ProfileInterval = ProfileInterval;
            Route.SetNodes(NodeViewModels.Select(i => i.Node).ToList());
            isReversed = false;
            Route.NotifyChanged();
        }
    }
}
