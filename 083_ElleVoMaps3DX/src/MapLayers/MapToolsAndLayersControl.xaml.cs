/*
 * Code-behind for the map's layer panel, which turns mouse clicks and button commands into changes
 * on the view model's map. Clicking a data layer zooms the map to that layer, and a right-click
 * also opens the layer's context menu. Other handlers clear the selection, stop, pause or resume
 * following, and zoom to the full extent. The export handler walks the layer tree and writes the
 * visible tubes and file-backed models to a JSON scene file.
 */
using System;
using System.Collections.Generic;
using System.CodeDom.Compiler;
using System.Collections;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using Caliburn.Micro;
using HelixToolkit.Wpf.SharpDX;
using ElleVo.Maps3DX.Data;
using ElleVo.Maps3DX.Data.Cesium;
using ElleVo.Maps3DX.Models;
using ElleVo.Maps3DX.Other3DControls;
using ElleVo.Maps3DX.Tubes;
using Microsoft.Win32;
using Newtonsoft.Json;
using SharpDX;
using Point = System.Windows.Point;
using Colors = System.Windows.Media.Colors;
using Cursors = System.Windows.Input.Cursors;
using Quaternion = System.Windows.Media.Media3D.Quaternion;
using Size = System.Windows.Size;

namespace ElleVo.Maps3DX.MapLayers;
/// <summary>
/// Interaction logic for MapToolsAndLayersControl.xaml
/// </summary>
public partial class MapToolsAndLayersControl: UserControl
{
   public MapToolsAndLayersControl() { InitializeComponent(); }

   /// <summary>
   /// Returns null whenever DataContext is not the panel model, so every handler checks it first.
   /// </summary>
   public MapToolsAndLayersControlModel? ViewModel => DataContext as MapToolsAndLayersControlModel;

   private async void DataLayerClicked(object sender, MouseButtonEventArgs e)
   {
      if(!(DataContext is MapToolsAndLayersControlModel model)) return;

      var dataLayer = ((FrameworkElement) sender).DataContext as DataLayer;
      if(dataLayer == null) return;

      if(!(dataLayer.MapData is ILodControl3DX layer)) return;

      // Following is cancelled only when the clicked layer differs from the followed one, so
      // clicking the followed layer keeps it.
      if(model.Map.FollowedLayer != dataLayer)
         model.Map.FollowedLayer = null;
      // Whether either Shift key is held is passed as the second argument.
      model.Map.MapControl.ZoomToRealWorldExtent(layer.BoundingBox.ToRect3D(), Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift));

      if(e.ChangedButton == MouseButton.Right && e.ButtonState == MouseButtonState.Pressed)
      {
         // Awaiting releases the event handler, so the context menu opens after the click has
         // finished being processed.
         await Task.Delay(25);
         dataLayer.ShowContextMenu(this);
      }
   }

   private void ClearSelection(object sender, RoutedEventArgs e)
   {
      // The null-conditional covers both a missing view model and the case where nothing is
      // selected.
      if(ViewModel?.Map.SelectedLayer == null) return;
      ViewModel.Map.SelectedLayer.IsSelected = false;
   }

   private void StopFollowing(object sender, RoutedEventArgs e)
   {
      if(ViewModel == null) return;
      ViewModel.Map.FollowedLayer = null;
   }

   private void PauseFollowing(object sender, RoutedEventArgs e)
   {
      if(ViewModel == null) return;
      ViewModel.IsFollowModePaused = true;
   }

   private void UnpauseFollowing(object sender, RoutedEventArgs e)
   {
      if(ViewModel == null) return;
      ViewModel.IsFollowModePaused = false;
   }

   private void ZoomToExtent(object sender, RoutedEventArgs e)
   {
      if(ViewModel == null) return;
      ViewModel.Map.MapControl.ZoomToRealWorldExtent();
   }

   private void ExportSceneToCesiumIntermediateFile(object sender, RoutedEventArgs e)
   {
      var dialog = new SaveFileDialog
                   {
                      Title = "Export visible layers to a static scene",
                      Filter = "Static Scene|*.static_scene",
                      AddExtension = true
                   };
      if(dialog.ShowDialog(Window.GetWindow(this)) != true) return;
      var scene = new StaticScene();
      // A breadth-first walk that starts at the root group and works through the queue of nested
      // groups.
      var layersToProcess = new Queue<GroupLayer>();
      layersToProcess.Enqueue(ViewModel.Layers);
      while(layersToProcess.Any())
      {
         var nextLayerGroup = layersToProcess.Dequeue();
         foreach(var layer in nextLayerGroup)
         {
            // A group is walked unless its IsVisible is exactly false, and a hidden group's
            // children are skipped entirely. Data layers, by contrast, must be exactly visible.
            if(layer is GroupLayer groupLayer && groupLayer.IsVisible != false) layersToProcess.Enqueue(groupLayer);
            if(!(layer is DataLayer { IsVisible: true } dataLayer)) continue;

            switch(dataLayer.MapData)
            {
            case TubeControl3DX tube:
               scene.Tubes.Add(new StaticTube(dataLayer.Name, tube.Diameter, tube.Color, tube.GetCurrentPath()));
               break;
            // Models with no file path are left out, and the stored path is made absolute.
            case ModelControl3DX model when !string.IsNullOrEmpty(model.FilePath):
               scene.Models.Add(new StaticModel(dataLayer.Name, Path.GetFullPath(model.FilePath), model.ModelPositioning));
               break;
            // Only tube children of a composite are exported, and each one takes the parent data
            // layer's name.
            case CompositeLodControl group:
               foreach(var child in group.Children)
                  if(child is TubeControl3DX childTube)
                     scene.Tubes.Add(new StaticTube(dataLayer.Name, childTube.Diameter, childTube.Color, childTube.GetCurrentPath()));
               break;
            }
         }
      }
      try
      {
         File.WriteAllText(dialog.FileName, JsonConvert.SerializeObject(scene, Formatting.Indented));
      }
      catch(Exception ex) when(Maps3DXDataUtilities.IsCommonMaps3DXException(ex))
      {
         MessageBox.Show(Window.GetWindow(this), $"Export failed: {ex.Message}", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
      }
   }

}
