namespace ElleVo.Common.Ais
{
    /// <summary>
    /// Type of electronic position fixing device reported in AIS static data (message 5 and 19).
    /// Zero means undefined, so a default-initialized value reads as unknown.
    /// </summary>
    public enum Epfd
    {
        Undefined = 0,
        Gps = 1,
        Glonass = 2,
        CombinedGpsGlonass = 3,
        LoranC = 4,
        Chayka = 5,
        IntegratedNavigationSystem = 6,
        Surveyed = 7,
        Galileo = 8
    }
}
