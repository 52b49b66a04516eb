namespace ElleVo.Gis.GeoTiff
{
    /// <summary>
    /// PixelIsArea is 1 and PixelIsPoint is 2 implicitly; a member inserted before them shifts
    /// both.
    /// </summary>
    enum GTRasterType : ushort
    {
        Undefined = 0, // No proper interpretation available
        PixelIsArea,   // Pixel considered to be area
        PixelIsPoint,  // Pixel considered to be point
        UserDefined = 32767 // User defined interpretation
    }
}
