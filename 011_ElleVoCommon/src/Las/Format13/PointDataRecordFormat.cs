namespace ElleVo.Common.Las.Format13
{
    /// <summary>
    /// The point data record formats of LAS 1.3, as numbered in the header.
    /// </summary>
    public enum PointDataRecordFormat : byte
    {
        Core = 0,
        IntensityAndGpsTime = 1,
        Colour = 2,
        GpsTimeAndColour = 3,
        GpsTimeAndWavePacket = 4,
        GpsTimeColourAndWavePacket = 5
    }
}
