namespace ElleVo.Gis.Symbology
{
    /// <summary>
    /// This is the style base interface.
    /// </summary>
    public interface IStyle
    {
        /// <summary>
        /// MinVisible and MaxVisible bound the scale range in which the style is shown.
        /// </summary>
        double MinVisible { get; set; }
        double MaxVisible { get; set; }
        bool Enabled { get; set; }
    }
}
