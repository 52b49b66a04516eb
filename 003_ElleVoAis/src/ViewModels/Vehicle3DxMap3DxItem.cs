/*
 * Ties one AIS target to its model layer on a 3D map. A state update only marks the item dirty.
 * The parent's periodic Update then pushes the latest positioning to the layer on the application
 * dispatcher, so several updates between two calls cause a single repositioning.
 */
using ElleVo.Ais.Models;
using ElleVo.Common.Extensions;
using ElleVo.Maps3DX;
using ElleVo.Maps3DX.MapLayers;
using ElleVo.Maps3DX.ViewModels;
using System;
using System.Windows;

namespace ElleVo.Ais.ViewModels
{
    internal class Vehicle3DxMap3DxItem : IUpdateable3DxMapItem, IDisposable
    {
        /// <summary>
        /// Built from the target's config when the item is created. The parent compares it with the
        /// current config to decide whether to reload the model.
        /// </summary>
        public AisTargetGraphicConfig GraphicsConfig { get; }
        public Vehicles3DxMap3DxItem Parent { get; }
        public IAisTarget Vehicle { get; }
        public DataLayer VehicleLayer { get; private set; }
        public string Name { get; set; }

        public string FilePath { get; }

        private bool isDisposed;
        private bool isDirty;

        public Vehicle3DxMap3DxItem(Vehicles3DxMap3DxItem parent, DataLayer vehicleLayer, IAisTarget vehicle)
        {
            Parent = parent;
            VehicleLayer = vehicleLayer;
            Vehicle = vehicle;
            GraphicsConfig = new AisTargetGraphicConfig(vehicle.AisStaticConfig.Config);
            Name = Vehicle.Name;

            // Null when the item has no layer, which happens when the parent had no model file or
            // valid position, or adding the layer failed.
            FilePath = VehicleLayer == null ? null : Vehicle.AisStaticConfig.Visual3DObject.GetFile();
            Vehicle.Updated += OnStateUpdated;
        }
        
        private void OnStateUpdated(object sender, EventArgs e)
        {
            isDirty = true;
        }

        public void Dispose()
        {
            if (isDisposed)
                return;

            isDisposed = true;
            Vehicle.Updated -= OnStateUpdated;

            VehicleLayer?.Dispose();
            VehicleLayer = null;
        }

        public void Update()
        {
            var dispatcher = Application.Current?.Dispatcher;
            if (dispatcher == null)
                return;

            dispatcher.InvokeIfRequired(() =>
            {                
                if (VehicleLayer != null && isDirty)
                {
                    VehicleLayer.UpdateModelPositioning(Vehicle.GetVehiclePositioning());
                    isDirty = false;
                }
            });
        }
    }
}
