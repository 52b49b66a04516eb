namespace ElleVo.NavViewCore.Observations
{
    /// <summary>
    /// The frame a measured quantity is expressed in.
    /// </summary>
    public enum ReferenceFrame
    {
        World,

        /// <summary>
        /// The name that drivers and calculations use for World (east, north, up).
        /// </summary>
        Earth = World,

        /// <summary>
        /// The name that drivers use for the local level frame (east, north, up), as World.
        /// </summary>
        Local = World,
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
        Sensor,
        Vehicle = Vessel,

        /// <summary>
        /// The vessel's horizontal axes (fore, starboard), turned by its heading only.
        /// </summary>
        Surface = Sensor + 1,

        /// <summary>
        /// Horizontal north, west, up axes with no vertical component.
        /// </summary>
        NWU2D,

        /// <summary>
        /// The name that drivers use for the vessel's own axes, as Vessel.
        /// </summary>
        Ship = Vessel,

        /// <summary>
        /// The name that calculations and formatters use for the platform's body axes, as Body.
        /// </summary>
        Platform = Body,

        /// <summary>
        /// The name that drivers and the simulation use for earth-fixed east, north (up) values, as World.
        /// </summary>
        ECEF = World,

        /// <summary>
        /// East/north components (the iXblue INS speed), the world frame.
        /// </summary>
        Geographic = World,

        /// <summary>
        /// The names that the Lodestar driver uses: its earth-fixed velocities (given north, east,
        /// down, published with the vertical up) as World, and its body rates as Body.
        /// </summary>
        NED = World,

        /// <summary>
        /// The name that the simulated IMU uses for its NED values, as NED.
        /// </summary>
        Ned = World,
        BODY = Body,

        /// <summary>
        /// The name that the POS MV driver uses for its vessel-frame rates and accelerations
        /// (longitudinal, transverse, down axes), as Vessel.
        /// </summary>
        Relative = Vessel
    }
}
