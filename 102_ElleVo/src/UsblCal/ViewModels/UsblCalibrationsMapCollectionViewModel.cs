/*
 * Adds a "USBL calibrations" layer to every map: to the maps present at construction, taken from a
 * ToArray snapshot of MapCollection.Instance, and to each map added later through OnMapAdded. Each
 * new layer is wrapped in a UsblCalibrationsMapLayerViewModel that shares this object's
 * calibration service. The layer name comes from the localized Strings resources.
 */
namespace ElleVo.UsblCal.ViewModels
{
    using System.Linq;
    using ElleVo.Maps;
    using ElleVo.Maps.ViewModels;
    using ElleVo.UsblCal.Models;
    using ElleVo.UsblCal.LocalizedResources;
    using System.Windows;

    /// <summary>
    /// UsblCalibrationsMapCollectionViewModel
    /// </summary>
    public class UsblCalibrationsMapCollectionViewModel : MapCollectionViewModel
    {
        private IUsblCalibrationService usblCalibrationService;

        /// <summary>
        /// Initializes a new instance of the <see cref="UsblCalibrationsMapCollectionViewModel"/> class.
        /// </summary>
        /// <param name="usblCalibrationService">The usbl calibration service.</param>
        public UsblCalibrationsMapCollectionViewModel(IUsblCalibrationService usblCalibrationService)
        {
            this.usblCalibrationService = usblCalibrationService;
            foreach (var map in MapCollection.Instance.ToArray())
            {
                AddMap(map);
            }
        }

        /// <summary>
        /// Called when a map has been added.
        /// </summary>
        /// <param name="map">The map added.</param>
        protected override void OnMapAdded(Map map)
        {
            AddMap(map);
        }

        private void AddMap(Map map)
        {
            var networkLayer = map.CreateMapLayer(Strings.UsblCalibrations);
            // Z index, hit testing and the name are set before map.AddLayer, so the layer is
            // already configured when it joins the map.
            networkLayer.ZIndex = 70;
            networkLayer.IsHitTestVisible = true;
            map.AddLayer(networkLayer);
            ViewModels.Add(new UsblCalibrationsMapLayerViewModel(networkLayer, usblCalibrationService));
        }

        /// <summary>
        /// Asks each calibration held by the service to raise its change notification.
        /// </summary>
        protected void ProjectConfigurationChanged()
        {
            foreach (var usblCalibration in usblCalibrationService.UsblCalibrations)
            {
                usblCalibration.NotifyChanged();
            }
        }
    }
}
