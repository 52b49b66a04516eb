/*
 * Shows one station of a calibration on the map as two entity layers, one for the transceiver and
 * one for the beacon. The constructor stores the station config, sets the calibration, and then
 * builds both layers. Their ids are computed from the calibration Id and the station Id with a
 * suffix, and removal recomputes the same expressions to find the layers again, so both places
 * must change together. Replacing or clearing the calibration, which Dispose does, removes both
 * layers.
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
    /// UsblCalibrationStationMapLayerViewModel
    /// </summary>
    public class UsblCalibrationStationMapLayerViewModel : MapLayerViewModel
    {
        private UsblCalibration usblCalibration;

        /// <summary>
        /// Supplies the station name and Id used in layer names and ids, so it must be set before
        /// AddUsblCalibrationEntity runs, as the constructor does.
        /// </summary>
        private StationDataConfig station;

        /// <summary>
        /// The same serialization name as the calibration-level layer; XName returns it.
        /// </summary>
        internal const string SerializationName = "UsblCalibration";

        public UsblCalibrationStationMapLayerViewModel(UsblCalibration usblCalibration, StationDataConfig station, MapLayer layer)
            : base(layer)
        {
            this.station = station;
            UsblCalibration = usblCalibration;
            // Layers are built only here; the setter removes layers but never adds them for a new
            // calibration.
            AddUsblCalibrationEntity(usblCalibration, null);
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

        private void AddUsblCalibrationEntity(UsblCalibration usblCalibration, XElement usblCalibrationsXElement = null)
        {
            // Names join calibration and station names; for example, calibration "Cal1" and
            // station "S2" give "Cal1 S2 TCVR" and "Cal1 S2 Beacon". The transceiver id comes from
            // GuidUtility.Create, while the beacon id comes from UniqueName.CreateForNamespace.
            var tcvrLayer = CreateEntityLayer(usblCalibration.Name + " " + station.Name + " TCVR", GuidUtility.Create(usblCalibration.Id, station.Id.ToString() + "tcvr"));
            var beaconLayer = CreateEntityLayer(usblCalibration.Name + " " + station.Name + " Beacon", UniqueName.CreateForNamespace(usblCalibration.Id, station.Id.ToString() + "beacon").Id);

            AddMapEntityLayerViewModel(new UsblCalibrationEntityLayerViewModel(usblCalibration, station, tcvrLayer));
            AddMapEntityLayerViewModel(new UsblCalibrationBeaconEntityLayerViewModel(usblCalibration, station, beaconLayer));
        }

        /// <summary>
        /// Removes the usbl calibration entities.
        /// </summary>
        /// <param name="cal">The cal.</param>
        private void RemoveUsblCalibrationEntity(UsblCalibration cal)
        {
            // Ids are built from the usblCalibration field, not the cal parameter; this works
            // because the setter calls this method before it assigns the new value, so the field
            // still holds the old calibration.
            MapEntityLayerViewModel transceiverLayer = mapEntityLayerViewModels.FirstOrDefault(i => i.Id == GuidUtility.Create(usblCalibration.Id, station.Id.ToString() + "tcvr"));
            if (transceiverLayer != null)
            {
                // Each layer is taken off the map layer first and then dropped from the entity
                // layer list; a layer that is not found is skipped.
                MapLayer.RemoveLayer(transceiverLayer.EntityLayer, true);
                RemoveMapEntityLayerViewModel(transceiverLayer);
            }

            MapEntityLayerViewModel beaconLayer = mapEntityLayerViewModels.FirstOrDefault(i => i.Id == UniqueName.CreateForNamespace(usblCalibration.Id, station.Id.ToString() + "beacon").Id);
            if (beaconLayer != null)
            {
                MapLayer.RemoveLayer(beaconLayer.EntityLayer, true);
                RemoveMapEntityLayerViewModel(beaconLayer);
            }
        }

        /// <summary>
        /// Disposes the object.
        /// </summary>
        public override void Dispose()
        {
            // Setting null removes both entity layers before base disposal.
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
