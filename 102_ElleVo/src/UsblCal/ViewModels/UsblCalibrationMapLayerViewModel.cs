/*
 * Groups one calibration's stations on the map, creating one
 * UsblCalibrationStationMapLayerViewModel child for each station in StationDataList at
 * construction. Each child layer gets an id from GuidUtility.Create with the calibration's Id and
 * the station Id's text. Replacing or clearing the UsblCalibration property removes and disposes
 * every child layer, and Dispose clears it before base disposal.
 */
namespace ElleVo.UsblCal.ViewModels
{
    using System.Linq;
    using System.Xml.Linq;
    using ElleVo.Common.Helpers;
    using ElleVo.Maps;
    using ElleVo.Maps.ViewModels;
    using ElleVo.UsblCal.Models;

    /// <summary>
    /// UsblCalibrationMapLayerViewModel
    /// </summary>
    public class UsblCalibrationMapLayerViewModel : MapLayerViewModel
    {
        private UsblCalibration usblCalibration;

        /// <summary>
        /// Returned by XName as this layer's serialization name.
        /// </summary>
        internal const string SerializationName = "UsblCalibration";

        public UsblCalibrationMapLayerViewModel(UsblCalibration usblCalibration, MapLayer layer)
            : base(layer)
        {
            UsblCalibration = usblCalibration;

            foreach (var station in usblCalibration.StationDataList)
            {
                // One child layer per station, named after the station.
                var stationLayer = CreateMapLayer(station.Name, GuidUtility.Create(usblCalibration.Id, station.Id.ToString()));
                AddMapLayerViewModel(new UsblCalibrationStationMapLayerViewModel(usblCalibration, station.Config, stationLayer));
            }
        }

        /// <summary>
        /// Gets or sets the usbl calibration.
        /// </summary>
        /// <value>
        /// The usbl calibration.
        /// </value>
        [System.ComponentModel.Browsable(false)]
        public UsblCalibration UsblCalibration
        {
            get
            {
                return usblCalibration;
            }

            set
            {
                // Acts only when the value changes; an old non-null calibration triggers removal
                // of all child layers, while a new one does not get layers built here, since only
                // the constructor builds them.
                if (usblCalibration != value)
                {
                    if (usblCalibration != null)
                    {
                        RemoveUsblCalibrationEntity(usblCalibration);
                    }

                    usblCalibration = value;
                }
            }
        }

        /// <summary>
        /// Removes the station map layers.
        /// </summary>
        /// <param name="cal">The cal.</param>
        private void RemoveUsblCalibrationEntity(UsblCalibration cal)
        {

            // Works from a ToList snapshot of the child list; each child is removed and then
            // disposed.
            foreach (var mapLayerViewModel in mapLayerViewModels.ToList())
            {
                RemoveMapLayerViewModel(mapLayerViewModel);
                mapLayerViewModel.Dispose();
            }
        }

        /// <summary>
        /// Disposes the object.
        /// </summary>
        public override void Dispose()
        {
            // Setting null goes through the setter, so the child layers are removed and disposed
            // before the base class disposes.
            UsblCalibration = null;
            base.Dispose();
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
    }
}
