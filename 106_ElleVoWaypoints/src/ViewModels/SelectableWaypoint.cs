/*
 * Builds the right-click menu for a waypoint selected on a map. The menu has one entry named after
 * the waypoint, with Edit, Guidance and a "Copy To" submenu. The Copy To submenu comes from every
 * registered IAcceptCoordinates handler: the extension class turns each handler tree into menu
 * items that carry the waypoint's projected position, and drops top-level entries that have no
 * executable action. Edit and Guidance are coroutines that each yield one dialog result.
 */
namespace ElleVo.Waypoints.ViewModels
{
    using System.Collections.Generic;
    using System.Linq;

    using Caliburn.Micro;

    using Common.Coordinates;
    using Common.Interfaces;

    using Framework;
    using Framework.Results;

    using Guidance.ViewModels;

    using Maps;

    using Modules.Menu;
    using Modules.Menu.Models;
    using Modules.Menu.ViewModels;

    using NavViewCore.Guidance;
    internal class SelectableWaypoint : ISelectable
    {
        private readonly Waypoint waypoint;
        private readonly IWaypointService categoryProvider;

        public SelectableWaypoint(Waypoint waypoint, IWaypointService categoryProvider)
        {
            this.waypoint = waypoint;
            this.categoryProvider = categoryProvider;
        }

        /// <summary>
        /// The menu is rebuilt on every read, so the handler list and each handler's CanProcess
        /// state are taken fresh each time it is shown.
        /// </summary>
        public IMenu ContextMenu
        {
            get
            {
                MenuItem childMenu = new MenuItem("Copy To");

                childMenu.Children.AddRange(IoC.GetAll<IAcceptCoordinates>().ToMenuItem(this.waypoint.Projected2D));

                MenuItem menuItem = new MenuItem(waypoint.Name);

                menuItem.Children.Add(new MenuItem("Edit", Edit, CanEdit));
                menuItem.Children.Add(new MenuItem("Guidance", TrackFrom));
                menuItem.Children.Add(childMenu);

                MenuViewModel menuViewModel = new MenuViewModel();
                menuViewModel.Add(menuItem);
                return menuViewModel;
            }
        }

        private bool CanEdit()
        {
            return true;
        }

        /// <summary>
        /// Yields a single result, so the coroutine ends once the OK/Cancel edit dialog for this
        /// waypoint has been shown.
        /// </summary>
        private IEnumerable<IResult> Edit()
        {
            WaypointViewModel waypointViewModel = new WaypointViewModel(this.waypoint, this.categoryProvider)
            {
                DialogButtons = DialogButtons.Ok | DialogButtons.Cancel
            };

            yield return Show.ScreenDialog(waypointViewModel);
        }

        public Projected2D MousePosition { get; set; }

        private IEnumerable<IResult> TrackFrom()
        {
            // If no guidance object carries the waypoint's id, FirstOrDefault gives null and the
            // wizard opens with no preselected target.
            IGuidanceObject guidanceItem = IoC.Get<IGuidanceObjectService>().AllItems.FirstOrDefault(i => i.Id == waypoint.Id);
            GuidanceWizardViewModel guidance = new GuidanceWizardViewModel
            {
                DialogButtons = DialogButtons.Ok | DialogButtons.Cancel,
                SelectedToItem = guidanceItem
            };

            yield return Show.ScreenDialog(guidance);
        }
    }

    internal static class SelectableWaypointExtension
    {
        public static IEnumerable<StandardMenuItem> ToMenuItem(this IEnumerable<IAcceptCoordinates> handlers,
                                                               Projected2D coordinate)
        {
            // A top-level item is kept only if its All sequence contains at least one
            // ActionMenuItem<Projected2D> whose CanExecute is true. For example, a handler group
            // whose leaves all refuse the coordinate is left out.
            return handlers.Select(handler => ToMenuItem(handler, coordinate)).Where(
                menuItem => menuItem.All.OfType<ActionMenuItem<Projected2D>>().Any(i => i.CanExecute));
        }

        /// <summary>
        /// Recursive. A handler with null or empty Children becomes an action item bound to Process
        /// and CanProcess with the coordinate. Any other handler becomes a plain submenu with one
        /// child per handler child, to any depth. Nested entries are not filtered here.
        /// </summary>
        public static StandardMenuItem ToMenuItem(IAcceptCoordinates value, Projected2D coordinate)
        {
            StandardMenuItem menuItem;
            if (value.Children == null
                || value.Children.Count == 0)
            {
                menuItem = new ActionMenuItem<Projected2D>(value.DisplayName, value.Process, value.CanProcess,
                                                       coordinate);
            }
            else
            {
                menuItem = new MenuItem(value.DisplayName);
                foreach (var acceptCoordinatese in value.Children)
                {
                    menuItem.Children.Add(ToMenuItem(acceptCoordinatese, coordinate));
                }
            }
            return menuItem;
        }
    }
}
