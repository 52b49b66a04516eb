/*
 * Provides the context menu for a pipeline on a map: a submenu titled with the pipeline's name,
 * holding Edit and Segment Details. Edit opens a PipelineViewModel dialog with Ok and Cancel,
 * paired with a ManipulatePipeline over the map. The view model stays in ViewModel until the
 * dialog deactivates, and while it is set ContextMenu returns null, so no menu is offered. Segment
 * Details projects MousePosition onto the pipeline's forward segments and shows a popup for the
 * nearest line or circular-curve segment.
 */
using ElleVo.Common.Coordinates;
using ElleVo.Geodetics;
using ElleVo.Guidance;
using ElleVo.Guidance.Models;
using ElleVo.Maps;
using ElleVo.Modules.Menu;
using ElleVo.Modules.Menu.Models;
using ElleVo.Modules.Menu.ViewModels;
using ElleVo.Pipelines.Models;
using ElleVo.NavViewCore.Routes;
using ElleVo.NavViewCore.Routes.ViewModels;
using Caliburn.Micro;
using ElleVo.Framework;
using ElleVo.Framework.Controls;
using ElleVo.Framework.Results;
using System.Collections.Generic;
using System.Windows;
using ElleVo.Common;
using Point = System.Windows.Point;

namespace ElleVo.Pipelines.ViewModels
{
    internal class SelectablePipeline : Maps.ISelectable
    {
        Pipeline pipeline;
        Map map;

        public SelectablePipeline(Pipeline pipeline, Map map)
        {
            this.pipeline = pipeline;
            this.map = map;
        }

        #region ISelectable

        public IMenu ContextMenu
        {
            get
            {
                if (this.ViewModel is null)
                {
                    var menuItems = new MenuViewModel();
                    menuItems.Add(
                        new MenuItem(pipeline.Name)
                        {
                            Children =
                            {
                                new MenuItem("Edit", Edit, CanEdit),
                                new MenuItem("Segment Details", SegmentDetails)
                            }
                        });
                    return menuItems;
                }
                return null;
            }
        }

        public Projected2D MousePosition { get; set; }

        #endregion

        #region Private Members

        #region Edit Pipline

        private PipelineViewModel ViewModel { get; set; }

        private IEnumerable<IResult> Edit()
        {
            this.ViewModel = new PipelineViewModel(pipeline, DialogButtons.Ok | DialogButtons.Cancel);
            var m = new ManipulatePipeline(this.ViewModel, map);
            // The deactivation handler clears ViewModel when the dialog closes, which lets
            // ContextMenu return a menu again.
            this.ViewModel.Deactivated += this.OnPipelineViewModelDeactivated;
            // The dialog is owned by the main window and kept out of the taskbar.
            yield return Show.Screen(
                this.ViewModel,
                settings: new Dictionary<string, object>
                {
                    {"ShowInTaskbar", false},
                    {"Owner", Application.Current.MainWindow}
                });
        }

        private bool CanEdit()
        {
            return Common.Security.IsUser;
        }

        private void OnPipelineViewModelDeactivated(object sender, DeactivationEventArgs e)
        {
            // The handler is detached before the reference is dropped, so the closed view model no
            // longer points back here.
            this.ViewModel.Deactivated -= this.OnPipelineViewModelDeactivated;
            this.ViewModel = null;
        }

        #endregion Edit Pipeline

        private IEnumerable<IResult> SegmentDetails()
        {
            var seg = ProjectToRoute(MousePosition);
            object vm = null;

            // Only LineSegment and CircularCurveSegment get a view model. For any other segment
            // type, vm stays null and null is what is handed to Popup.
            if (seg.Segment is LineSegment)
            {
                vm = new LineSegmentViewModel(seg.Segment as LineSegment);
            }
            else if (seg.Segment is CircularCurveSegment)
            {
                vm = new CircularCurveSegmentViewModel(seg.Segment as CircularCurveSegment);
            }

            // IsOpen shows the popup at once, and StaysOpen false lets it close when the user
            // clicks elsewhere.
            yield return ElleVo.Framework.Results.Show.Popup(vm,
                settings: new Dictionary<string, object>
                                {
                                    {"IsOpen", true},
                                    {"StaysOpen", false}
                                });
        }

        private SegmentTrackingData ProjectToRoute(Projected2D position)
        {
            // A new RouteTracker is built on every call, so it uses the pipeline's segments as
            // they are at that moment.
            RouteTracker routeTracker = new RouteTracker(pipeline.GetForwardSegments(false, false));
            // determine segment that is closest to the mouse position
            return routeTracker.ProjectToRoute(position);
        }

        #endregion
    }
}
