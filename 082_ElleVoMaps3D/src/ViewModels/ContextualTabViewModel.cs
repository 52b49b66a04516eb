/*
 * Builds and drives the ribbon contextual tab for a 3D map: the constructor creates the buttons,
 * whose commands call private handlers in this class, and assigning Map3D binds those handlers to
 * one map. Most handlers return without effect when no map is assigned, and otherwise toggle a map
 * or viewport setting, enable or disable a widget, or pick a tool. Tool buttons route through
 * SelectedTool, which forwards the choice to the map's tools layer. Activate and Deactivate only
 * show or hide the tab, and the camera mode button's label is recomputed whenever the map or the
 * camera mode changes.
 */
using Caliburn.Micro;
using ElleVo.Common.Commands;
using ElleVo.Framework;
using ElleVo.Framework.Results;
using ElleVo.Maps3D.LocalizedResources;
using ElleVo.Maps3D.Models;
using ElleVo.Maps3D.Tools;
using ElleVo.Modules.Ribbon.Models;
using HelixToolkit.Wpf;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows;
using WpfThickness = System.Windows.Thickness;
using Tool = ElleVo.Maps3D.Tools.Tool;

namespace ElleVo.Maps3D.ViewModels
{
   /// <summary>
   /// Exported through MEF so other composed parts can import this view model.
   /// </summary>
   [Export]
   internal class ContextualTabViewModel
   {
      private Models.Map3D map3D;
      private ContextualTabGroupData contextualTab;
      /// <summary>
      /// Mirrors whether the viewport's frame rate, triangle count and camera info overlays are on;
      /// ShowDiagnostics flips it and all three overlays together.
      /// </summary>
      private bool showDiagostics;
      /// <summary>
      /// Kept in a field so its label can be rewritten when the map or the camera mode changes.
      /// </summary>
      private ToggleButtonData cameraModeToggleButton;
      private Tool selectedTool;
      /// <summary>
      /// The tool buttons are kept so each tool handler can hand its own button to the tool as its
      /// Source.
      /// </summary>
      private ToggleButtonData selectionToolBtn;
      private ToggleButtonData positionToolBtn;
      private ToggleButtonData measurementBtn;

      /// <summary>
      /// The tab must be built here because the Map3D setter writes to the camera mode button that
      /// CreateContextualTab creates.
      /// </summary>
      public ContextualTabViewModel()
      {
         // create the contextual tab and set its header
         contextualTab = CreateContextualTab();
         // The header is set here because CreateContextualTab passes an empty string to the group.
         contextualTab.Header = "3D Map";
      }

      public Models.Map3D Map3D
      {
         get { return map3D; }
         set
         {
            // Assigning the map that is already set does nothing, so the tools layer is not
            // rebuilt.
            if (map3D != value)
            {
               map3D = value;

               // A fresh ToolsLayer is built for each different map assigned.
               ToolsLayer = new ToolsLayer(map3D);

               // set text based on camera mode
               cameraModeToggleButton.Label = GetToggleCameraModeButtonLabel();
            }
         }
      }

      public IEnumerable<IWidget> Widgets => map3D.WidgetsLayer.Widgets;
      /// <summary>
      /// Tools reads the map's own ToolsLayer, not the ToolsLayer property of this class.
      /// </summary>
      public IEnumerable<Tool> Tools => map3D.ToolsLayer.Tools;

      public Tool SelectedTool
      {
         get { return selectedTool; }
         set
         {
            // The tool is first pushed to the map's tools layer and then stored; a null value is
            // passed on as well, which is how the toggle handlers deselect.
            if (selectedTool != value)
            {
               map3D.ToolsLayer.Tool = value;
               selectedTool = value;
            }
         }
      }

      public ContextualTabGroupData ContextualTabGroupData => contextualTab;

      public ToolsLayer ToolsLayer { get; private set; }

      /// <summary>
      /// True only when the terrain list exists and holds at least one entry.
      /// </summary>
      private bool HasTerrain => map3D.LodControlsContainer.TerrainControlList != null && map3D.LodControlsContainer.TerrainControlList.Any();

      public void Activate()
      {
         contextualTab.IsVisible = true;
      }

      public void Deactivate(bool close)
      {
         contextualTab.IsVisible = false;
      }

      private ContextualTabGroupData CreateContextualTab()
      {
         // Create the relevant applet commands
         selectionToolBtn = new ToggleButtonData() { Label = "Select Object", Command = new DelegateCommand(SelectionTool) };
         positionToolBtn = new ToggleButtonData() { Label = "3D Position", Command = new DelegateCommand(SpotDepthTool) };
         measurementBtn = new ToggleButtonData() { Label = "Measurement", Command = new DelegateCommand(MeasurementTool) };
         cameraModeToggleButton = new ToggleButtonData() { Label = "Camera Mode", Command = new DelegateCommand(ToggleCameraMode) };

         // One tab holding the Control, Widgets and Tools groups; the Tools group reuses the
         // button fields so the handlers can refer to them.
         ContextualTabGroupData contextualTab = new ContextualTabGroupData("")
         {
            // control tools
            new TabData(Strings.Map3D)
            {
               new GroupData("Control")
               {
                  new []
                  {
                     new ButtonData() { Label = "Zoom Extents", Command = new DelegateCommand(Extents) }
                  },
                  new[]
                  {
                     new ButtonData() { Label = "Zoom In", Command = new DelegateCommand(ZoomIn) }
                  },
                  new[]
                  {
                     new ButtonData() { Label = "Zoom Out", Command = new DelegateCommand(ZoomOut) }
                  },
                  new[] { new ToggleButtonData() { Label = "Hide Selection Tree", Command = new DelegateCommand(ToggleSelectionTree), IsChecked = false } },
                  new[] { new ToggleButtonData() { Label = "Free Z-Axis Rotation", Command = new DelegateCommand(ToggleRestrictZAxisRotation), IsChecked = false } },
                  new[] { new ToggleButtonData() { Label = "Diagnostics", Command = new DelegateCommand(ShowDiagnostics) } },
                  new[] { new ButtonData() { Label = "Follow", Command = new DelegateResultCommand(Follow) } },
                  new[] { new ButtonData() { Label = "Follow Off", Command = new DelegateCommand(FollowOff, CanTurnFollowOff) } },
                  new[] { cameraModeToggleButton }
               },
               new GroupData("Widgets")
               {
                  new[]
                  {
                     new ToggleButtonData() { Label = "Compass", Command = new DelegateCommand(CompassWidget) },
                  },
                  new[]
                  {
                     new ToggleButtonData() { Label = "Surface", Command = new DelegateCommand(SurfaceWidget) }
                  }
               },
               new GroupData("Tools")
               {
                  new[] { selectionToolBtn },
                  new[] { positionToolBtn },
                  new[] { measurementBtn }
               }
            }
         };

         return contextualTab;
      }

      private void PolylineTool()
      {
         var tool = Tools.FirstOrDefault(i => i is ElleVo.Maps3D.Tools.PolylineTool);
         // Toggle rule shared by every tool handler: if SelectionTool is active and the Polyline
         // button is pressed, Polyline becomes active; pressing Polyline again sets null, which
         // deselects it.
         SelectedTool = SelectedTool != tool ? tool : null;
      }

      private void SelectionTool()
      {
         var tool = Tools.FirstOrDefault(i => i is ElleVo.Maps3D.Tools.SelectionTool);
         // The button that triggered the tool is recorded as its Source before the tool is
         // selected.
         tool.Source = selectionToolBtn;
         SelectedTool = SelectedTool != tool ? tool : null;
      }

      private void SpotDepthTool()
      {
         // Without terrain the 3D position tool is not offered, and the current selection stays as
         // it is.
         if (!HasTerrain)
            return;

         var tool = Tools.FirstOrDefault(i => i is ElleVo.Maps3D.Tools.SpotDepthTool);
         tool.Source = positionToolBtn;
         SelectedTool = SelectedTool != tool ? tool : null;
      }

      private void MeasurementTool()
      {
         var tool = Tools.FirstOrDefault(i => i is ElleVo.Maps3D.Tools.MeasurementTool);
         tool.Source = measurementBtn;
         SelectedTool = SelectedTool != tool ? tool : null;
      }

      private void Extents()
      {
         if (map3D != null)
         {
            Zoom.ZoomExtents(map3D);
         }
      }

      private void ZoomIn()
      {
         if (map3D != null)
         {
            Zoom.ZoomIn(map3D);
         }
      }

      private void ZoomOut()
      {
         if (map3D != null)
         {
            Zoom.ZoomOut(map3D);
         }
      }

      private void ToggleRestrictZAxisRotation()
      {
         if (map3D != null)
         {
            Map3D.FreeZAxisRotation = !Map3D.FreeZAxisRotation;
         }
      }

      private void ToggleSelectionTree()
      {
         if (map3D != null)
         {
            Map3D.ShowSelectionTree = !Map3D.ShowSelectionTree;
         }
      }

      private void CompassWidget()
      {
         if (map3D != null)
         {
            // Only the first widget of this type is toggled; if none exists, the button has no
            // effect.
            var widget = Widgets.FirstOrDefault(i => i is ElleVo.Maps3D.Tools.CompassWidget);
            if (widget != null)
            {
               // enable/disable   
               if (widget.IsEnabled)
                  widget.Disable();
               else
                  widget.Enable(map3D);
            }
         }
      }

      private void SurfaceWidget()
      {
         if (map3D != null)
         {
            var widget = Widgets.FirstOrDefault(i => i is ElleVo.Maps3D.Tools.SurfaceWidget);
            if (widget != null)
            {
               // enable/disable
               if (widget.IsEnabled)
                  widget.Disable();
               else
                  widget.Enable(map3D);
            }
         }
      }

      private void ShowDiagnostics()
      {
         if (map3D != null)
         {
            // Each press flips the flag and sets all three viewport overlays to its new value.
            if (!showDiagostics)
            {
               showDiagostics = true;
               map3D.HelixViewport3D.ShowFrameRate = true;
               map3D.HelixViewport3D.ShowTriangleCountInfo = true;
               map3D.HelixViewport3D.ShowCameraInfo = true;
            }
            else
            {
               showDiagostics = false;
               map3D.HelixViewport3D.ShowFrameRate = false;
               map3D.HelixViewport3D.ShowTriangleCountInfo = false;
               map3D.HelixViewport3D.ShowCameraInfo = false;
            }
         }
      }

      private IEnumerable<IResult> Follow()
      {
         if (map3D != null)
         {
            // Opens a FollowViewModel popup for the current map, passing IsOpen true and StaysOpen
            // false as settings; with no map, nothing is yielded.
            yield return Show.Popup(new FollowViewModel(this.map3D), null, new Dictionary<string, object> { { "IsOpen", true }, { "StaysOpen", false } });
         }
      }

      private void FollowOff()
      {
         if (map3D != null)
         {
            // Clearing the followed item ends following.
            map3D.FollowedItem = null;
         }
      }

      private bool CanTurnFollowOff()
      {
         // Keeps Follow Off enabled only while a map is assigned and currently following
         // something.
         return map3D != null && map3D.IsFollowing;
      }

      /// <summary>
      /// Inspect switches to WalkAround; WalkAround or any other mode switches to Inspect, and then
      /// the label is refreshed.
      /// </summary>
      private void ToggleCameraMode()
      {
         // switch cam modes
         if (map3D.HelixViewport3D.CameraController.CameraMode == HelixToolkit.Wpf.CameraMode.Inspect)
            map3D.HelixViewport3D.CameraController.CameraMode = CameraMode.WalkAround;
         else
            map3D.HelixViewport3D.CameraController.CameraMode = CameraMode.Inspect;

         // set text based on camera mode
         cameraModeToggleButton.Label = GetToggleCameraModeButtonLabel();
      }

      private string GetToggleCameraModeButtonLabel()
      {
         // The label names the mode a press would switch to: while in Inspect it reads "Walk
         // Around", otherwise "Inspect".
         if (map3D.HelixViewport3D.CameraController.CameraMode != CameraMode.Inspect)
            return "Inspect";
         else
            return "Walk Around";
      }
   }
}
