/*
 * Top-level map layer that holds one UsblCalibrationMapLayerViewModel child per calibration, built
 * from the service's UsblCalibrations and from the calibration of each UsblCalibrationControl. It
 * stays in step with the service through four events, attached and detached by the private
 * UsblCalibrationService setter; Dispose sets the service to null to detach them. Adding and
 * removing children run through currentDispatcher.InvokeIfRequired at Background priority. Each
 * child layer's id is the calibration's Id, which is how removal finds it.
 */
namespace ElleVo.UsblCal.ViewModels
{
    using System;
    using System.Linq;
    using System.Windows.Threading;
    using System.Xml.Linq;
    using ElleVo.Common.Extensions;
    using ElleVo.Maps;
    using ElleVo.Maps.ViewModels;
    using ElleVo.UsblCal.Models;

    /// <summary>
    /// UsblCalibrationsMapLayerViewModel
    /// </summary>
    public class UsblCalibrationsMapLayerViewModel : MapLayerViewModel
    {
        /// <summary>
        /// Returned by XName as this layer's serialization name.
        /// </summary>
        public const string SerializationName = "UsblCalibrations";

        private IUsblCalibrationService usblCalibrationService;

        /// <summary>
        /// Initializes a new instance of the <see cref="UsblCalibrationsMapLayerViewModel" /> class.
        /// </summary>
        /// <param name="mapLayer">The map layer.</param>
        /// <param name="usblCalibrationService">The usbl calibration service.</param>
        public UsblCalibrationsMapLayerViewModel(MapLayer mapLayer, IUsblCalibrationService usblCalibrationService)
            : base(mapLayer)
        {
            // A null service is rejected before any event handler is attached.
            if (usblCalibrationService == null)
            {
                throw new ArgumentNullException();
            }

            UsblCalibrationService = usblCalibrationService;
            foreach (var usblCalibration in usblCalibrationService.UsblCalibrations)
            {
                AddUsblCalibrationLayer(usblCalibration);
            }
            
            // Calibrations reached through controls get layers in the same way as directly listed
            // ones.
            foreach (var usblCalibrationControl in usblCalibrationService.UsblCalibrationControls)
            {
                AddUsblCalibrationLayer(usblCalibrationControl.UsblCalibration);
            }

        }

        private IUsblCalibrationService UsblCalibrationService
        {
            get
            {
                return usblCalibrationService;
            }

            set
            {
                // Detaches from the old service before attaching to the new one, so handlers are
                // not left on a replaced service; setting the same service again does nothing.
                if (usblCalibrationService != value)
                {
                    if (usblCalibrationService != null)
                    {
                        usblCalibrationService.UsblCalibrationAdded -= OnUsblCalibrationAdded;
                        usblCalibrationService.UsblCalibrationRemoved -= OnUsblCalibrationRemoved;
                        usblCalibrationService.UsblCalibrationControlAdded -= OnUsblCalibrationControladded;
                        usblCalibrationService.UsblCalibrationControlRemoved -= OnUsblCalibrationControlRemoved;
                    }
                    usblCalibrationService = value;
                    if (usblCalibrationService != null)
                    {
                        usblCalibrationService.UsblCalibrationAdded += OnUsblCalibrationAdded;
                        usblCalibrationService.UsblCalibrationRemoved += OnUsblCalibrationRemoved;
                        usblCalibrationService.UsblCalibrationControlAdded += OnUsblCalibrationControladded;
                        usblCalibrationService.UsblCalibrationControlRemoved += OnUsblCalibrationControlRemoved;
                    }
                }            
            }
        }

        private void OnUsblCalibrationAdded(object sender, Common.Events.EventArgs<UsblCalibration> e)
        {
            AddUsblCalibrationLayer(e.Value);
        }

        private void OnUsblCalibrationRemoved(object sender, Common.Events.EventArgs<UsblCalibration> e)
        {
            RemoveUsblCalibrationLayer(e.Value);
        }

        /// <summary>
        /// Control events are handled through the calibration the control holds, the same way as
        /// direct calibration events.
        /// </summary>
        private void OnUsblCalibrationControladded(object sender, Common.Events.EventArgs<UsblCalibrationControl> e)
        {
            AddUsblCalibrationLayer(e.Value.UsblCalibration);
        }

        private void OnUsblCalibrationControlRemoved(object sender, Common.Events.EventArgs<UsblCalibrationControl> e)
        {
            RemoveUsblCalibrationLayer(e.Value.UsblCalibration);
        }

        private void AddUsblCalibrationLayer(UsblCalibration usblCalibration)
        {
            // Layer creation is passed to currentDispatcher.InvokeIfRequired with
            // DispatcherPriority.Background.
            currentDispatcher.InvokeIfRequired(() =>
            {
                // The child layer takes the calibration's Id as its id; RemoveUsblCalibrationLayer
                // depends on this to find it.
                var usblCalibrationLayer = CreateMapLayer(usblCalibration.Name, usblCalibration.Id);
                usblCalibrationLayer.IsHitTestVisible = true;
                AddMapLayerViewModel(new UsblCalibrationMapLayerViewModel(usblCalibration, usblCalibrationLayer));
            }, DispatcherPriority.Background);
        }

        private void RemoveUsblCalibrationLayer(UsblCalibration usblCalibration)
        {
            // The lookup runs before the dispatcher call and takes only the first child with a
            // matching id; when none matches, nothing is removed.
            MapLayerViewModel mapLayerVm = mapLayerViewModels.FirstOrDefault(i => i.Id == usblCalibration.Id);
            if (mapLayerVm != null)
            {
                currentDispatcher.InvokeIfRequired(() =>
                {
                    // The map layer is removed from this layer before its view model leaves the
                    // child list.
                    MapLayer.RemoveMapLayer(mapLayerVm.MapLayer);
                    RemoveMapLayerViewModel(mapLayerVm);
                }, DispatcherPriority.Background);
            }
        }

        /// <summary>
        /// Gets the serialization name.
        /// </summary>
        /// <value>
        /// The name of the XML.
        /// </value>
        public override XName XName
        {
            get { return SerializationName; }
        }

        /// <summary>
        /// Disposes the object.
        /// </summary>
        public override void Dispose()
        {
            // Setting null through the setter detaches all four service events before base
            // disposal.
            UsblCalibrationService = null;
            base.Dispose();
        }
    }
}
