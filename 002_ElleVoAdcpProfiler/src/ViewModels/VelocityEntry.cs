namespace ElleVo.AdcpProfiler.ViewModels
{
    internal enum VelocityEntry
    {
        XY,      // east and north
        SpeedAngle  // speed and bearing
    }
}
