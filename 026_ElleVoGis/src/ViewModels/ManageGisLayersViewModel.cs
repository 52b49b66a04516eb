/*
 * Keeps a bindable list of GisLayerInfo wrappers in step with IGisLayerService and lets a
 * supervisor add, edit and remove layers. OnInitialize copies the service's layers and subscribes
 * to its added and removed events, and OnDeactivate with close unsubscribes and clears the list.
 * The add commands show a dialog or file picker, build a layer and hand it to the service, and in
 * this class the list changes only through the two event handlers. Selection is either one layer,
 * which gets an activated editor view model, or a multiple selection, and setting one clears the
 * other. Save, revert and change checks go to the open editor.
 */
using ElleVo.Common;
using ElleVo.Common.Commands;
using ElleVo.Framework;
using ElleVo.Gis.FileGdb;
using ElleVo.Gis.FileGdb.ViewModels;
using ElleVo.Gis.GeoTiff;
using ElleVo.Gis.GeoTiff.ViewModels;
using ElleVo.Gis.Layers;
using ElleVo.Gis.ShapeFile;
using ElleVo.Gis.Tiles;
using ElleVo.Gis.Tiles.MbTiles;
using ElleVo.Gis.Tiles.ViewModels;
using ElleVo.Gis.Tiles.Wmts.ViewModels;
using ElleVo.Gis.Wms;
using ElleVo.Gis.Wms.Models;
using ElleVo.Gis.Wms.ViewModels;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Caliburn.Micro;
using ElleVo.Common.Helpers;
using BruTile.Wmts;
using ElleVo.Gis.ShapeFile.ViewModels;
using Results = ElleVo.Framework.Results;

namespace ElleVo.Gis.ViewModels
{
   internal class ManageGisLayersViewModel : SaveableScreen
   {
      private readonly IGisLayerService _gisLayerService;
      /// <summary>
      /// Single-selection state: the chosen wrapper and the editor built for its layer, which are
      /// set and cleared together.
      /// </summary>
      private GisLayerInfo selectedGisLayer;
      private GisLayerViewModel selectedGisLayerVM;
      /// <summary>
      /// Multiple-selection state, kept apart from the single selection above.
      /// </summary>
      private IEnumerable<GisLayerInfo> selectedItems;
      private ICommand addShapeFileCommand;
      private ICommand addFileGdbCommand;
      private ICommand addTileMapCommand;
      private ICommand addWmtsCommand;
      private ICommand addMbTilesCommand;
      private ICommand addGeoTiffCommand;
      private AsyncDelegateCommand removeLayerCommand;

      /// <summary>
      /// The dialog shows OK, Cancel and Apply unless other buttons are passed; the layer list
      /// stays empty until OnInitialize runs.
      /// </summary>
      public ManageGisLayersViewModel(IGisLayerService gisLayerService, 
         DialogButtons buttons = DialogButtons.OK | DialogButtons.Cancel | DialogButtons.Apply)
         : base(buttons)
      {
         _gisLayerService = gisLayerService ?? throw new ArgumentNullException(nameof(gisLayerService));
         DisplayName = "GIS Layers";
         GisLayers = new BindableCollection<GisLayerInfo>();      
      }

      /// <summary>
      /// Ignores null arguments, a null layer and a layer whose Id is already listed, so a layer
      /// that is reported twice is shown once; a new layer becomes the selection, which builds and
      /// activates its editor.
      /// </summary>
      private void OnGisLayerAdded(object sender, GisLayerEventArgs args)
      {
         if ((args != null) &&
             (args.GisLayer != null) &&
             (GisLayers.All(s => s.Id != args.GisLayer.Id)))
         {
            var gisLayerInfo = new GisLayerInfo(args.GisLayer);

            GisLayers.Add(gisLayerInfo);

            SelectedGisLayer = gisLayerInfo;
         }
      }

      /// <summary>
      /// Items are found by Id, but the selection only moves when the removed layer is the one in
      /// the open editor.
      /// </summary>
      private void OnGisLayerRemoved(object sender, GisLayerEventArgs args)
      {
         if(args.GisLayer == null)
         {
            return;
         }

         var removedItem = args.GisLayer;

         var selectedIndex = -1;

         if (selectedGisLayerVM != null && removedItem == selectedGisLayerVM.Layer)
         {
            // The position is read before removal so the next item can take the same slot.
            selectedIndex = GisLayers.IndexOf(selectedGisLayer);
         }

         var existingItem = GisLayers.FirstOrDefault(s => s.Id == removedItem.Id);

         if (existingItem != null)
         {
            GisLayers.Remove(existingItem);
         } 
         
         if( selectedIndex != -1 )
         {
            // Example: with three layers and the last one (index 2) removed, two remain, so index
            // 2 is clamped to 1 and the new last item is selected.
            if ( selectedIndex >= GisLayers.Count )
            {
               selectedIndex = GisLayers.Count - 1;
            }

            // If the list is now empty the clamped index is -1, and the selection becomes null,
            // which also closes the editor.
            SelectedGisLayer = selectedIndex >= 0 ? GisLayers[selectedIndex] : null;
         }
      }

      public BindableCollection<GisLayerInfo> GisLayers { get; private set; }

      /// <summary>
      /// Assigning the current value returns early, so the editor is not rebuilt; any other value
      /// creates a fresh editor through the factory, or none for null.
      /// </summary>
      public GisLayerInfo SelectedGisLayer
      {
         get => selectedGisLayer;
        set
        {
            if (selectedGisLayer == value)
            {
               return;
            }

            selectedGisLayer = value;
            SelectedGisLayerVM = selectedGisLayer != null ? GisLayerViewModelFactory.Create(selectedGisLayer.GisLayer) : null;
        }
      }

      /// <summary>
      /// The old editor is deactivated before the new one is activated, so at most one editor is
      /// active at a time.
      /// </summary>
      public GisLayerViewModel SelectedGisLayerVM
      {
         get => selectedGisLayerVM;
         set
        {
            if (value != selectedGisLayerVM)
            {
               if (selectedGisLayerVM != null)
               {
                  selectedGisLayerVM.TryDeactivate();
               }

               selectedGisLayerVM = value;

               if (selectedGisLayerVM != null)
               {
                  selectedGisLayerVM.TryActivate();

                  // Opening an editor ends any multiple selection, so Remove and CanRemove see
                  // only one kind of selection.
                  SelectedItems = null;
               }

               NotifyOfPropertyChange(nameof(SelectedGisLayerVM));
            }
        }
      }

      /// <summary>
      /// A null or empty value leaves the open editor untouched; only a non-empty selection closes
      /// it.
      /// </summary>
      public IEnumerable<GisLayerInfo> SelectedItems
      {
         get => selectedItems;
         set
         {
            selectedItems = value;

            // Clears the backing fields directly so the list selection in the view is left as it
            // is; only the view model change is announced.
            if (selectedItems != null && selectedItems.Any() && selectedGisLayerVM != null)
            {
               selectedGisLayerVM.TryDeactivate();

               selectedGisLayer = null;
               selectedGisLayerVM = null;
               NotifyOfPropertyChange(nameof(SelectedGisLayerVM));
            }
         }
      }

      /// <summary>
      /// The command is created on first use and cached; it can run only for a supervisor.
      /// </summary>
      public ICommand AddShapeFileCommand => addShapeFileCommand
         ?? (addShapeFileCommand = new AsyncDelegateCommand(AddShapeFileAsync, () => Security.IsSupervisor));

      /// <summary>
      /// A cancelled picker finishes at once; all chosen files go to the service in one call.
      /// </summary>
      private Task AddShapeFileAsync()
      {
         var openFileDialog = new OpenFileDialog
         {
            DefaultExt = ".shp",
            Filter = "ESRI Shapefile (.shp)|*.shp",
            Multiselect = true
         };

         var result = openFileDialog.ShowDialog();
         if (result != true)
         {
            return Task.CompletedTask;
         }

         return _gisLayerService.TryAddShapeFilesAsync(openFileDialog.FileNames);
      }

      /// <summary>
      /// A new command is built each time this property is read.
      /// </summary>
      public ICommand AddWMSCommand => new AsyncDelegateCommand(AddWmsLayer, () => Security.IsSupervisor);
      /// <summary>
      /// Repeats the dialog until a source is created or the dialog is cancelled; a failed fetch
      /// shows the error and reopens the dialog.
      /// </summary>
      private async Task AddWmsLayer()
      {
         // Stays null until a source is created, which ends the loop.
         WmsSource wmsSource;
         do
         {
            var addWmsVm = new AddWmsViewModel();
            
            try
            {
               await Results.Show.ScreenDialog(addWmsVm).ExecuteAsync();
            }
            catch (TaskCanceledException)
            {
               // A cancelled or closed dialog adds nothing.
               return;
            }

            // Reset on every pass so a failed creation keeps the loop going.
            wmsSource = null;

            Exception exception = null;

            try
            {
               // The source is read from the URL entered in the dialog, with a 15-second timeout.
               wmsSource = await WmsSource.CreateAsync(Guid.NewGuid(), addWmsVm.Url, TimeSpan.FromSeconds(15));
            }
            catch (Exception ex)
            {
               exception = ex;
            }

            if (exception != null)
            {
               // After the message the loop opens a new, empty dialog, so the previous URL is not
               // kept.
               await Results.Show.MessageBox(exception.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxButton.None).ExecuteAsync();
            }
         } 
         while (wmsSource == null);

         // Reached only with a non-null source.
         var wmsLayer = new WmsLayer(wmsSource, _gisLayerService.LoggerFactory);

         _gisLayerService.Add(wmsLayer);
      }

      public ICommand AddFileGdbCommand => addFileGdbCommand
         ?? (addFileGdbCommand = new AsyncDelegateCommand(AddFileGdbAsync, () => Security.IsSupervisor));

      /// <summary>
      /// A dialog is used only if it was confirmed and its view model reports valid input. The
      /// layer is added to the service before it is initialised, and the task returned is that
      /// initialisation; only exceptions raised before this method returns are caught and shown
      /// here.
      /// </summary>
      private Task AddFileGdbAsync()
      {
         try
         {
            var vm = new AddFileGdbViewModel();

            var result = IoC.Get<IWindowManager>().ShowDialog(vm,
                  settings: new Dictionary<string, object>
                  {
                     {"ShowInTaskbar", false},
                     { "ResizeMode", System.Windows.ResizeMode.NoResize}
                  });

            if (result != true || !vm.IsValid())
            {
               return Task.CompletedTask;
            }

            // Stored relative to the process's current directory.
            var path = GetRelativePath(vm.FileGdbPath);

            var fileNameWithoutExtension = System.IO.Path.GetFileNameWithoutExtension(vm.FileGdbPath);

            // The feature class name doubles as the layer name; the CRS id comes from the
            // horizontal CRS chosen in the dialog.
            var layer = new FileGdbLayer(new FileGdbLayerConfig
            {
               Id = Guid.NewGuid(),
               FileGdbPath = path,
               FeatureClass = vm.FeatureClass,
               Name = vm.FeatureClass,
               CrsId = vm.HorizontalCrs.CrsCode
            });

            _gisLayerService.Add(layer);

            return layer.InitAsync(true);
         }
         catch (Exception ex)
         {
            MessageBox.Show(ex.Message, "Error");
         }

         return Task.CompletedTask;
      }

      public ICommand AddTileMapCommand => addTileMapCommand
         ?? (addTileMapCommand = new AsyncDelegateCommand(AddTileMapAsync, () => Security.IsSupervisor));
      /// <summary>
      /// Only a confirmed dialog creates a layer. It is built from the chosen known tile source,
      /// named after that source's text, and given the current layer count as its sequence number
      /// (three listed layers give 3).
      /// </summary>
      private async Task AddTileMapAsync()
      {
         try
         {
            var vm = new AddTileMapViewModel();
            var result = IoC.Get<IWindowManager>().ShowDialog(vm,
                  settings: new Dictionary<string, object>
                  {
                     {"ShowInTaskbar", false},
                     { "ResizeMode", System.Windows.ResizeMode.NoResize}
                  });

            if (result != true)
            {
               return;
            }

            var layer = await TileGisLayer.CreateAsync(new TileLayerConfig
            {
               Id = Guid.NewGuid(),
               Name = vm.SelectedSource.ToString(),
               TileSource = TileSource.Known,
               KnownTileSource = vm.SelectedSource,
               SequenceNumber = GisLayers.Count
            });

            _gisLayerService.Add(layer);
         }
         catch (Exception ex)
         {
            MessageBox.Show(ex.Message, "Error");
         }
      }

      public ICommand AddWmtsCommand => addWmtsCommand
         ?? (addWmtsCommand = new AsyncDelegateCommand(AddWmtsAsync, () => Security.IsSupervisor));
      /// <summary>
      /// The layer wraps the tile source already loaded by the dialog. Its schema must be a WMTS
      /// schema, otherwise the ArgumentException is caught and shown like any other error.
      /// </summary>
      private Task AddWmtsAsync()
      {
         try
         {
            var vm = new AddWmtsViewModel();
            var result = IoC.Get<IWindowManager>().ShowDialog(vm,
                  settings: new Dictionary<string, object>
                  {
                     {"ShowInTaskbar", false},
                     { "ResizeMode", System.Windows.ResizeMode.NoResize}
                  });

            if (result != true )
            {
               return Task.CompletedTask;
            }

            var wmtsTileSchema = vm.TileSource.Schema as WmtsTileSchema;
            if (wmtsTileSchema == null)
            {
               throw new ArgumentException("WMTS tile schema is not available");
            }

            // The schema identifier serves as both the layer name and the WMTS layer identifier;
            // the sequence number is the current layer count.
            var config = new TileLayerConfig()
            {
               Id = Guid.NewGuid(),
               Name = wmtsTileSchema.Identifier,
               TileSource = TileSource.Wmts,
               WmtsLayerIdentifier = wmtsTileSchema.Identifier,
               WmtsUrl = vm.Url,
               SequenceNumber = GisLayers.Count
            };

            var layer = new TileGisLayer(config, vm.TileSource);

            _gisLayerService.Add(layer);
         }
         catch (Exception ex)
         {
            MessageBox.Show(ex.Message, "Error");
         }

         return Task.CompletedTask;
      }

      public ICommand AddMbTilesCommand => addMbTilesCommand
         ?? (addMbTilesCommand = new AsyncDelegateCommand(AddMbTilesAsync, () => Security.IsSupervisor));
      /// <summary>
      /// Like the shapefile command, but the service call is awaited inside the try block, so its
      /// errors are shown in a message box.
      /// </summary>
      private async Task AddMbTilesAsync()
      {
         try
         {
            var openFileDialog = new OpenFileDialog
            {
               DefaultExt = ".mbtiles",
               Filter = "MBTiles (.mbtiles)|*.mbtiles",
               Multiselect = true
            };

            var result = openFileDialog.ShowDialog();
            if (result != true)
            {
               return;
            }

            await _gisLayerService.TryAddMbTilesAsync(openFileDialog.FileNames);
         }
         catch (Exception ex)
         {
            MessageBox.Show(ex.Message, "Error");
         }
      }

      public ICommand AddGeoTiffCommand => addGeoTiffCommand
         ?? (addGeoTiffCommand = new AsyncDelegateCommand(AddGeoTiffMapAsync, () => Security.IsSupervisor));
      private Task AddGeoTiffMapAsync()
      {
         try 
         {
            var vm = new AddGeoTiffMapViewModel();
            // vm.Config is used only when the dialog was confirmed.
            var result = IoC.Get<IWindowManager>().ShowDialog(vm,
                  settings: new Dictionary<string, object>
                  {
                     {"ShowInTaskbar", false},
                     { "ResizeMode", System.Windows.ResizeMode.NoResize}
                  });

            if (result != true)
            {
               return Task.CompletedTask;
            }

            // Overwrites the sequence number on the dialog's config with the current layer count
            // before the layer is built.
            vm.Config.SequenceNumber = GisLayers.Count;

            var layer = new GeoTiffMapLayer(vm.Config);

            _gisLayerService.Add(layer);
         }
         catch (Exception ex)
         {
            MessageBox.Show(ex.Message, "Error");
         }

         return Task.CompletedTask;
      }

      /// <summary>
      /// Gets the command which removes one or more GIS layers.
      /// </summary>
      /// <value>The command.</value>
      public ICommand RemoveLayerCommand => removeLayerCommand 
         ?? (removeLayerCommand = new AsyncDelegateCommand(() => Remove(), () => CanRemove()));

      /// <summary>
      /// Removes one or more layers.
      /// </summary>
      private Task Remove()
      {
         // An open editor takes precedence over a multiple selection; nothing is removed without a
         // Yes answer.
         if (SelectedGisLayerVM != null)
         {
            if (ConfirmRemoval(SelectedGisLayer))
            {
               Remove(SelectedGisLayer);
            }
         }
         else if (SelectedItems != null && SelectedItems.Any())
         {
            if (ConfirmRemoval(SelectedItems))
            {
               // The selection is copied into a list before removal so the loop works on a fixed
               // set of items.
               Remove(SelectedItems.ToList());
            }
         }

         return Task.CompletedTask;
      }

      /// <summary>
      /// Confirms the removal of a single layer.
      /// </summary>
      /// <param name="layer">The layer.</param>
      /// <returns><c>true</c> if the layer has to be removed, <c>false</c> otherwise.</returns>
      private bool ConfirmRemoval(GisLayerInfo layer)
      {
         var msgText = $"This will remove layer {layer.Name}, do you wish to continue?";
         return MessageBox.Show(msgText, "Confirmation", MessageBoxButton.YesNo,
                  MessageBoxImage.Question) == MessageBoxResult.Yes;
      }

      /// <summary>
      /// Confirms the removal of multiple layers.
      /// </summary>
      /// <param name="layers">The layers.</param>
      /// <returns><c>true</c> if the layers has to be removed, <c>false</c> otherwise.</returns>
      private bool ConfirmRemoval(IEnumerable<GisLayerInfo> layers)
      {
         // The count is taken by enumerating the selection.
         var msgText = $"This will remove {layers.Count()} layers, do you wish to continue?";
         return MessageBox.Show(msgText, "Confirmation", MessageBoxButton.YesNo,
                  MessageBoxImage.Question) == MessageBoxResult.Yes;
      }

      /// <summary>
      /// Removes a single layer.
      /// </summary>
      /// <param name="layerInfo">The <see cref="GisLayerInfo"/>.</param>
      private void Remove(GisLayerInfo layerInfo)
      {
         // A null selection does nothing.
         if (layerInfo == null)
         {
            return;
         }

         // Only the service is asked; the list entry is removed when its GisLayerRemoved event
         // arrives.
         _gisLayerService.Remove(layerInfo.GisLayer);
      }

      /// <summary>
      /// Removes multiple layers.
      /// </summary>
      /// <param name="layers">The <see cref="IEnumerable{GisLayerInfo}"/>.</param>
      private void Remove(IEnumerable<GisLayerInfo> layers)
      {
         // Each layer is removed with its own service call.
         foreach (var item in layers)
         {
            _gisLayerService.Remove(item.GisLayer);
         }
      }

      /// <summary>
      /// Returns a value indicating whether the command can execute.
      /// </summary>
      /// <returns>A value indicating whether the command can execute.</returns>
      private bool CanRemove()
      {
         // Select a layer whenever you wish to remove a layer
         return (SelectedGisLayerVM != null || SelectedItems != null) && Security.IsSupervisor;
      }

      /// <summary>
      /// The list is filled before the handlers are attached, and the handlers skip Ids that are
      /// already listed; the first layer is selected, or none if the list is empty.
      /// </summary>
      protected override void OnInitialize()
      {
         GisLayers.AddRange(_gisLayerService.GisLayers.Select(i => new GisLayerInfo(i)));

         _gisLayerService.GisLayerAdded += OnGisLayerAdded;
         _gisLayerService.GisLayerRemoved += OnGisLayerRemoved;

         SelectedGisLayer = GisLayers.FirstOrDefault();

         base.OnInitialize();
      }

      /// <summary>
      /// Only a close unsubscribes and clears the list, so the service stops calling back into a
      /// closed screen; a plain deactivate keeps both.
      /// </summary>
      protected override void OnDeactivate(bool close)
      {
         base.OnDeactivate(close);

         if (close)
         {
            _gisLayerService.GisLayerAdded -= OnGisLayerAdded;
            _gisLayerService.GisLayerRemoved -= OnGisLayerRemoved;

            GisLayers.Clear();
         }
      }

      /// <summary>
      /// Relative to the process's current working directory.
      /// </summary>
      private static string GetRelativePath(string path)
      {
         return FileHelpers.RelativePathTo(System.IO.Directory.GetCurrentDirectory(), path);
      }
      /// <summary>
      /// The editor saves first, then the wrapper refreshes from its layer, then the service writes
      /// its configuration, whatever the selection.
      /// </summary>
      public override void SaveChanges()
      {
         SelectedGisLayerVM?.SaveChanges();
         selectedGisLayer?.Refresh();

         _gisLayerService.SaveConfig();
      }

      /// <summary>
      /// Only the open editor counts, so with no selection or a multiple selection this is false.
      /// </summary>
      public override bool HasChanges()
      {
         return (SelectedGisLayerVM?.HasChanges() == true);
      }

      /// <summary>
      /// Only the open editor's edits are reverted.
      /// </summary>
      public override void RevertChanges()
      {
         SelectedGisLayerVM?.RevertChanges();
      }
   }
}
