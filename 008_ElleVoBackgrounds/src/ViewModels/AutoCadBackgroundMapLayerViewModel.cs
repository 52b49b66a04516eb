/*
 * Keeps a map layer in step with one CAD drawing background by giving each visible drawing layer
 * its own entity layer and child view model. Loading, config changes and file changes all queue
 * their work through BeginInvoke, and each path ends in AddDwgLayer, RemoveDwgLayer or
 * ClearAllLayers. AddDwgLayer only adds a layer when the background's CRS code equals the map's
 * projected CRS code, the layer is visible and has entities, and no entity layer with its id
 * exists yet. A config change that leaves the CRS codes unequal clears every layer instead.
 */
using System;
using System.Linq;
using System.Windows;
using ElleVo.Backgrounds.Models;
using ElleVo.Common.Cad;
using ElleVo.Common.Helpers;
using ElleVo.Common.Interfaces;
using ElleVo.Maps;
using ElleVo.Maps.ViewModels;
using ElleVo.Maps.Views;
using Action = System.Action;
using LocalizedResources = ElleVo.Backgrounds.LocalizedResources;

namespace ElleVo.Backgrounds.ViewModels
{
    public class AutoCadBackgroundMapLayerViewModel : BackgroundMapLayerViewModel
    {
        public AutoCadBackgroundMapLayerViewModel(MapLayer mapLayer, AutoCadBackground background) :
            base(mapLayer, background)
        {
            // Loading starts in the constructor, so the opacity is copied and the layer load is
            // queued as soon as the view model exists.
            LoadBackground();
        }

        /// <summary>
        /// Null when the background is not a CAD background, which LoadAllLayers checks before
        /// doing anything.
        /// </summary>
        private AutoCadBackground AutoCadBackground => Background as AutoCadBackground;

        protected override void LoadBackground()
        {
            Opacity = Background.Opacity;

            LoadAllLayers();
        }

        public void LoadAllLayers()
        {
            // Returns early for a non-CAD background or while the pending flag is set; the queued
            // work below clears that flag in its finally block, even after an exception.
            if (AutoCadBackground == null || pending)
            {
                return;
            }

            // need a copy of all the layers we could possibly add
            var layersToAdd = AutoCadBackground.CadLayers.ToList();
            // The copy is taken on the calling thread, so the queued action works on a snapshot
            // that later changes to CadLayers do not touch; an empty snapshot queues nothing.
            if (!layersToAdd.Any())
                return;
            BeginInvoke(new Action(() =>
            {
                try
                {
                    // Hidden layers are filtered out here and again inside AddDwgLayer.
                    foreach (var layer in layersToAdd.Where(s => s.Visibility))
                    {
                        AddDwgLayer(layer);
                    }
                }
                catch
                {
                }
                finally
                {
                    pending = false;
                }
            }));
        }

        public void ClearAllLayers()
        {
            MapLayer.Clear();

            // Walks backwards because each removal shrinks the list being indexed.
            for (var i = mapEntityLayerViewModels.Count-1; i >= 0; i--)
                RemoveMapEntityLayerViewModel(mapEntityLayerViewModels[i]);

            Redraw();
        }

        public void Reset()
        {
            // update all the layers in the viewmodel
            foreach (var m in mapEntityLayerViewModels.ToArray())
            {
                // The loop runs over a copy because RemoveDwgLayer changes the list. Only CAD
                // child view models are checked: layers hidden since the last pass are removed
                // from both the view model and the map layer, and visible ones refresh their own
                // visibility, opacity and color.
                if (m is AutoCadMapEntityLayerViewModel vm)
                {
                    if (!vm.CadLayer.Visibility)
                    {
                        RemoveDwgLayer(vm);
                    }
                    else
                    {
                        vm.Reset();
                    }
                }
            }

            // add any new ones to the viemwodel
            foreach (var dwgLayer in AutoCadBackground.CadLayers)
            {
                // Every CAD layer is offered, but AddDwgLayer skips layers that are already
                // present by id, hidden or empty, so only new visible layers get added.
                AddDwgLayer(dwgLayer);
            }

            // update the opacity of the background
            if (Opacity != Background.Opacity)
            {
                // A redraw is requested only when the opacity has actually changed.
                Opacity = Background.Opacity;

                Redraw();
            }
        }

        private void RemoveDwgLayer(AutoCadMapEntityLayerViewModel vm)
        {
            RemoveMapEntityLayerViewModel(vm);

            
            // The child view model is detached first, then its entity layer is removed from the
            // map layer.
            MapLayer.RemoveLayer(vm.EntityLayer, true);
        }

        private void AddDwgLayer(CadLayer acLayer)
        {
            // A background in a different coordinate system is never drawn; a config change in
            // that state clears the layers instead.
            if (Background.CrsCode != MapLayer.Map.ProjectedCrsCode)
                return;

            if (acLayer == null || acLayer.Entities.Count == 0)
                return;

            if (acLayer.Visibility == false)
                return;

            try
            {
                // This id check makes repeated calls harmless, which Reset relies on when it
                // offers every layer again.
                if (MapLayer.EntityLayers.ContainsKey(acLayer.Id))
                    return;

                var mel = MapLayer.CreateEntityLayer(acLayer.Name, acLayer.Id);
                MapLayer.AddLayer(mel);
                var vm = new AutoCadMapEntityLayerViewModel(mel, acLayer);
                AddMapEntityLayerViewModel(vm);
            }
            catch (Exception ex)
            {
                // A failure while creating one layer is traced and that layer is skipped, so the
                // remaining layers still load.
                System.Diagnostics.Trace.WriteLine(ex);
            }
        }

        internal void Redraw()
        {
            InvokeRender();
        }

        protected override void OnBackgroundConfigChanged(object sender, EventArgs e)
        {
            BeginInvoke(new Action(
                () =>
                {
                    // Runs on the dispatcher, so the checks below see the background as it is when
                    // the queued action runs.
                    if (Background.CrsCode != MapLayer.Map.ProjectedCrsCode)
                    {
                        ClearAllLayers();
                        return;
                    }


                    // With no child view models yet but some CAD layers available, a full load
                    // runs; otherwise Reset compares the existing children against the background.
                    if ((mapEntityLayerViewModels.FirstOrDefault() == null)
                        && (AutoCadBackground.CadLayers.FirstOrDefault() != null))
                    {
                        LoadAllLayers();
                        return;
                    }
                   

                    Reset();
                }));
        }

        protected override void OnBackgroundFileChanged(object sender, EventArgs e)
        {
            BeginInvoke(new Action(
                () =>
                {
                    if (e is LayerAddedEventArgs)
                    {
                        var layer = (e as LayerAddedEventArgs).LayerAdded;

                        // only add if we don't already have this layer
                        var layerId = GuidUtility.Create(Background.Id, layer.Name);
                        // The id is built from the background id and the layer name, and an
                        // existing map layer with that id stops the add.
                        if (MapLayer.MapLayers.FirstOrDefault(s => s.Id == layerId) == null)
                            AddDwgLayer((e as LayerAddedEventArgs).LayerAdded);
                    }
                    else if (e is LayersClearedEventArgs)
                    {
                        // A cleared file empties the map layer, removes every child view model and
                        // then redraws.
                        ClearAllLayers();
                    }
                }));
        }
    }
}
