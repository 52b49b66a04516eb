namespace ElleVo.NavViewCore.Observations
{
    /// <summary>
    /// What the USBL bearings are measured against.
    /// </summary>
    public enum UsblReference
    {
        Vessel, 
        GridNorth,
        TrueNorth,

        /// <summary>
        /// The names that the archive's stored values (0, 1, 2) and the USBL calculation use, in
        /// the same order: relative to the vessel, grid north, true north.
        /// </summary>
        Relative = Vessel,
        Geographic = GridNorth,
        Geocentric = TrueNorth,

        /// <summary>
        /// The names that the USBL drivers use: relative to the platform (vessel) axes, true north,
        /// and an orientation that the sentence does not state.
        /// </summary>
        Platform = Vessel,
        True = TrueNorth,
        Unknown = 3,

        /// <summary>
        /// The names that the USBL simulation uses: relative to the vessel (hydrophone) axes, as
        /// Vessel, and grid north/east, as GridNorth.
        /// </summary>
        Hydrophone = Vessel,
        VesselNorth = Vessel,
        VesselState = Vessel,
        NorthEast = GridNorth,

        /// <summary>
        /// The names that the USBL calibration uses: bearings relative to the ship, grid north and
        /// true north, as above; and what a position is referenced to: the transducer array or the
        /// beacon.
        /// </summary>
        ShipReferenced = Vessel,
        GridReferenced = GridNorth,
        TrueReferenced = TrueNorth,
        Array = 4,
        Beacon = 5
    }
}
