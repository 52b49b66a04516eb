/*
 * Toggles the selection of models and routes with a left double-click. A hit test at the mouse
 * finds the first ModelControl or RouteControl. If that control's Id is already selected, it is
 * deselected. Otherwise, if its Object is ISupportsSelect, a blue bounding-box visual is added as
 * the control's child and recorded in SelectedObjects. After every change, the list is pushed to
 * the SelectionContextMenuViewModel and the menu is rebuilt. ToolsLayer can replace
 * SelectedObjects with a list it shares. Dispose deselects everything and disposes the menu.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using ElleVo.Common.Interfaces;
using ElleVo.Maps3D.Lib3D.Controls;
using ElleVo.Maps3D.Models;
using ElleVo.Maps3D.Tools.ViewModels;
using HelixToolkit.Wpf;

namespace ElleVo.Maps3D.Tools
{

    [Export(typeof (Tool))]
    public class SelectionTool : Tool
    {
        public SelectionTool()
        {
            // Default list. ToolsLayer's params AddTool replaces it with the layer's shared list.
            SelectedObjects = new List<Tuple<LodControlBase, BoundingBoxVisual3D>>();
        }

        public bool Done { get; set; }

        public bool IsSelected => SelectedObjects.Any();

        /// <summary>
        /// Each entry pairs a selected control with the box visual drawn inside it. Deselect needs
        /// both to undo the selection.
        /// </summary>
        public IList<Tuple<LodControlBase, BoundingBoxVisual3D>> SelectedObjects { get; set; }

        public override void Load(Map3D map3d, object o1, object o2)
        {
            base.Load(map3d, null, null);
            ContextMenu = new SelectionContextMenuViewModel(map3d);
            Done = false;
        }

        public override void OnMouseDoubleClick(object source, MouseButtonEventArgs e)
        {
            // Done is true after Dispose until the next Load.
            if (Done)
                return;
            if (e.ChangedButton != MouseButton.Left)
                return;

            SelectObject();
        }

        /// <summary>
        /// Internal, so code in the same assembly can trigger a selection at the current mouse
        /// position without a double-click.
        /// </summary>
        internal void SelectObject()
        {
            VisualTreeHelper.HitTest(map3D.HelixViewport3D, null,
                                     result =>
                                         {
                                             var targetHit = result as RayMeshGeometry3DHitTestResult;
                                             // Hits that are not on mesh geometry are skipped, and
                                             // the hit test moves on to the next result.
                                             if (targetHit == null)
                                                 return HitTestResultBehavior.Continue;

                                             // Only model and route controls can be selected. Any
                                             // other visual lets the hit test continue past it.
                                             LodControlBase lodControlBase = null;
                                             if (targetHit.VisualHit is ModelControl)
                                                 lodControlBase = targetHit.VisualHit as ModelControl;
                                             else
                                             if (targetHit.VisualHit is RouteControl)
                                             {
                                                 lodControlBase = targetHit.VisualHit as RouteControl;
                                             }
                                             if (lodControlBase == null)
                                                 return HitTestResultBehavior.Continue;

                                             // Matching is by Id rather than by reference, so a
                                             // different control carrying the same Id counts as
                                             // already selected.
                                             var selected = SelectedObjects.FirstOrDefault(i => i.Item1.Id == lodControlBase.Id);

                                             if (selected != null)
                                             {
                                                 // A second double-click on a selected object toggles
                                                 // it off, and the hit test ends there.
                                                 Deselect(selected);
                                                 return HitTestResultBehavior.Stop;
                                             }

                                             // An object without ISupportsSelect still stops the
                                             // hit test, but nothing is selected.
                                             var rObject = lodControlBase.Object as ISupportsSelect;
                                             if (rObject != null)
                                             {
                                                 var bounds = Rect3D.Empty;
                                                 double heading = 0;
                                                 double pitch = 0;

                                                 RotateTransform3D transform = null;
                                                 RotateTransform3D rotate = null;

                                                 // Without explicit Bounds, a model uses its
                                                 // control's bounds. A route computes a box at the
                                                 // clicked point.
                                                 if (rObject.Bounds == null)
                                                 {
                                                     if ((lodControlBase) is ModelControl)
                                                     {
                                                         bounds = GetBounds((lodControlBase) as ModelControl);
                                                     }
                                                     else
                                                     if (lodControlBase is RouteControl)
                                                     {
                                                         var hit = targetHit.PointHit;
                                                         Point3D p;
                                                         // The route returns a pivot p together with heading
                                                         // and pitch in degrees. For example, heading 30
                                                         // yields a 30° rotation about Z around p, and pitch
                                                         // 0 adds no X rotation.
                                                         bounds = (lodControlBase as RouteControl).GetBounds(hit, out p, out heading, out pitch);
                                                         if (heading != 0)
                                                             transform = new RotateTransform3D(new AxisAngleRotation3D(new Vector3D(0, 0, 1), heading), p);
                                                         if (pitch != 0)
                                                             rotate = new RotateTransform3D(new AxisAngleRotation3D(new Vector3D(1, 0, 0), pitch), p);
                                                     }
                                                 }
                                                 else
                                                 {
                                                     bounds = rObject.Bounds.Value;
                                                     // Bounds with zero X and Y size are treated as
                                                     // unset. Models fall back to their control bounds,
                                                     // while anything else gets Empty and is not
                                                     // selected.
                                                     if (bounds.SizeX == 0 && bounds.Size.Y == 0)
                                                     {
                                                         if (lodControlBase is ModelControl)
                                                             bounds = GetBounds((lodControlBase) as ModelControl);
                                                         else
                                                             bounds = Rect3D.Empty;
                                                     }
                                                 }

                                                 // With empty bounds, no box is drawn and nothing is
                                                 // recorded.
                                                 if (!bounds.IsEmpty)
                                                 {
                                                     var visual = new BoundingBoxVisual3D
                                                                      {
                                                                          BoundingBox = bounds,
                                                                          Diameter = 0.5,
                                                                          Fill = Brushes.Blue
                                                                      };

                                                     if (transform != null || rotate != null)
                                                     {
                                                         // Transform3DGroup applies its children in order, so
                                                         // the heading turn about Z happens before the pitch
                                                         // about X. Both use the same pivot.
                                                         var transformGroup = new Transform3DGroup();

                                                         if (transform != null)
                                                             transformGroup.Children.Add(transform);
                                                         if (rotate != null)
                                                             transformGroup.Children.Add(rotate);

                                                         visual.Transform = transformGroup;
                                                     }

                                                     // Because the box is a child of the control, it is
                                                     // drawn in the control's space and moves with it.
                                                     lodControlBase.Children.Add(visual);
                                                     SelectedObjects.Add(new Tuple<LodControlBase, BoundingBoxVisual3D>(lodControlBase, visual));

                                                     (ContextMenu as SelectionContextMenuViewModel).Objects = SelectedObjects;
                                                     // The menu is rebuilt after every selection change
                                                     // so that it reflects the current list.
                                                     ContextMenu.InitializeMenu();
                                                 }
                                             }

                                             return HitTestResultBehavior.Stop;
                                         }, new PointHitTestParameters(Mouse.GetPosition(map3D.HelixViewport3D)));
        }

        private Rect3D GetBounds(ModelControl model)
        {
            if (model != null)
                return model.Bounds;

            return Rect3D.Empty;
        }

        private void Deselect(Tuple<LodControlBase, BoundingBoxVisual3D> selection)
        {
            // Both tuple parts are needed: the control to remove the box from, and the box itself.
            if (selection == null)
                return;

            if (selection.Item1 == null)
                return;

            if (selection.Item2 == null)
                return;

            selection.Item1.Children.Remove(selection.Item2);
            SelectedObjects.Remove(selection);

            (ContextMenu as SelectionContextMenuViewModel).Objects = SelectedObjects;
            ContextMenu.InitializeMenu();
        }

        public override void Dispose()
        {
            if (SelectedObjects != null)
            {
                // Deselect removes the entry from the list, so index 0 always names the next
                // remaining selection.
                while (SelectedObjects.Count > 0)
                    Deselect(SelectedObjects[0]);
            }

            if (ContextMenu != null)
            {
                (ContextMenu as SelectionContextMenuViewModel).Dispose();
                ContextMenu = null;
            }

            base.Dispose();

            // Ignores double-clicks until Load runs again.
            Done = true;
        }

    }
}
