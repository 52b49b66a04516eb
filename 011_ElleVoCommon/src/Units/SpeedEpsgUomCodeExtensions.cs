namespace ElleVo.Common.Units
{
    public static class SpeedEpsgUomCodeExtensions
    {
        /// <summary>
        /// The EPSG unit of measure code of the speed's unit (1026 m/s, 1027 mm/a, ...), or null
        /// for a unit that has none.
        /// </summary>
        public static int? EpsgUomCode(this Speed speed) => SpeedUnits.GetUnit(speed.Units).EpsgCode;
    }
}
