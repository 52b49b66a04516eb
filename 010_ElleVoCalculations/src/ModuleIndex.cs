namespace ElleVo.Calculations
{
    /// <summary>
    /// Module levels of this part. Calculations initialise after the device and acoustics modules
    /// (level 210), whose data sources they read, and before the vehicles module (level 250) that
    /// uses them.
    /// </summary>
    internal static class ModuleIndex
    {
        public const int Calculations = 220;
    }
}
