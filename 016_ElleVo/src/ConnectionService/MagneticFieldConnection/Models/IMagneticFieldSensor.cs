using ElleVo.Common.Interfaces;
using System;

namespace ElleVo.ConnectionService.MagneticFieldConnection.Models
{
    /// <summary>
    /// Sensor contract that also carries a unique name through IUniqueName, exposing heat map state
    /// and change notifications.
    /// </summary>
    internal interface IMagneticFieldSensor : IUniqueName
    {
        /// <summary>
        /// An instance of the <see cref="HeatMapBuilder"/> class.
        /// </summary>
        HeatMapBuilder HeatMapBuilder
        {
            get;
        }

        /// <summary>
        /// An instance of the <see cref="ColorMapItem"/> class.
        /// </summary>
        ColorMapItem ColorMapItem
        {
            get;
        }

        /// <summary>
        /// Raised when the sensor configuration changes; the event arguments carry no data.
        /// </summary>
        event EventHandler<EventArgs> ConfigChanged;

        /// <summary>
        /// Raised when the heat map changes, which includes a ClearHeatMap call only if the
        /// implementation raises it.
        /// </summary>
        event EventHandler<EventArgs> HeatMapChanged;

        void ClearHeatMap();
    }
}
