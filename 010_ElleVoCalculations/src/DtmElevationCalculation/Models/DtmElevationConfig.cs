/*
 * Settings for a DTM elevation calculation: a display name, the id of the position data source and
 * the altitude provider settings. They can be copied, written to and read from XML, and compared.
 * The configuration view edits a copy and uses Equals to detect changes.
 */
using Caliburn.Micro;
using ElleVo.Common.Units;
using ElleVo.NavViewCore.Observations;
using System;
using System.Xml.Linq;

namespace ElleVo.Calculations.DtmElevationCalculation.Models
{
    internal class DtmElevationConfig: IEquatable<DtmElevationConfig>
    {
        /// <summary>
        /// Defaults: no position source (Guid.Empty), and an altitude provider with an invalid
        /// ConstantValue and an empty CMinusO.
        /// </summary>
        public DtmElevationConfig()
        {
            Name = "DTM elevation" ;
            SensorPositionDataSourceId = Guid.Empty;
            AltitudeProviderConfig = new ObservationDataProviderExConfig<DistanceObservation, ElleVo.Common.Units.Length>(e => (ElleVo.Common.Units.Length?)e)
            {
                ConstantValue = ElleVo.Common.Units.Length.Invalid,
                CMinusO = ElleVo.Common.Units.Length.Empty
            }; 
        }

        /// <summary>
        /// Builds a new altitude provider config from the other's instead of sharing that object;
        /// other must not be null.
        /// </summary>
        public DtmElevationConfig(DtmElevationConfig other)
        {
            Name = other.Name;
            SensorPositionDataSourceId = other.SensorPositionDataSourceId;
            AltitudeProviderConfig = new ObservationDataProviderExConfig<DistanceObservation, ElleVo.Common.Units.Length>(other.AltitudeProviderConfig);
        }

        public XElement ToXElement(XName name)
        {
            return new XElement(name,
                new XElement("Name", Name),
                new XElement("SensorPositionDataSourceId", SensorPositionDataSourceId),
                AltitudeProviderConfig.ToXElement("AltitudeProviderConfig")
            );
        }

        /// <summary>
        /// A null element leaves every setting as it was. A missing Name element sets Name to null,
        /// while a missing position id keeps the current id.
        /// </summary>
        public void FromXElement(XElement element)
        {
            if (element == null)
                return;

            Name = (string)element.Element("Name");
            SensorPositionDataSourceId = (Guid?)element.Element("SensorPositionDataSourceId") ?? SensorPositionDataSourceId;
            AltitudeProviderConfig.FromXElement(element.Element("AltitudeProviderConfig"));
        }

        public string Name { get; set; }
        public Guid SensorPositionDataSourceId { get; set; }
        
        public ObservationDataProviderExConfig<DistanceObservation, ElleVo.Common.Units.Length> AltitudeProviderConfig { get; set; }

        /// <summary>
        /// Compares only these three settings; AltitudeProviderConfig must not be null.
        /// </summary>
        public bool Equals(DtmElevationConfig other)
        {
            if (other is null)
                return false;

            return Name == other.Name
                   && SensorPositionDataSourceId == other.SensorPositionDataSourceId
                   && AltitudeProviderConfig.Equals(other.AltitudeProviderConfig);
        }
    }
}
