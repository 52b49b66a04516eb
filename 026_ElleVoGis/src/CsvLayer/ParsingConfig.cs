namespace ElleVo.Gis.CsvLayer
{
    /// <summary>
    /// Simple default parsing configuration.
    /// </summary>
    internal class ParsingConfig
    {
        /// <summary>
        /// Field indexes are zero based; with these values, column 5 of a line holds the easting.
        /// </summary>
        public int EastingField { get; } = 4;
        public int NorthingField { get; } = 5;
        public int? HeadingField { get; } = 7;
    }
}
