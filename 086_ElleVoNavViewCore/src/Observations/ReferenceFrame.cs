namespace ElleVo.NavViewCore.Observations
{
    /// <summary>
    /// The frame a measured quantity is expressed in.
    /// </summary>
    public enum ReferenceFrame
    {
        World,
        Body,
        Instrument,

        /// <summary>
        /// The vessel's own axes, levelled by the vessel's heading, pitch and roll without the
        /// sensor's mounting rotation (as Body applies).
        /// </summary>
        Vessel,

        /// <summary>
        /// The sensor's own axes, before any lever arm or mounting correction.
        /// </summary>
        Sensor
    }
}
