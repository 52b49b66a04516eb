/*
 * Names 24 record fields valued 0 to 23 in order: Flag first, then ping timing, ensemble setup,
 * test and sensor codes, thresholds, attitude, temperature, accuracies, salinity and speed of
 * sound.
 */
namespace ElleVo.IO.TrdiPD4.Models
{
    internal enum Flag6
    {
        Flag,
        TimeBetweenPingsMinutes,
        TimeBetweenPingsSeconds,
        TimeBetweenPingsHundredths,
        PingsPerEnsemble,
        NumberOfDepthCells,
        BinLengthCm,
        BlankAfterTransmit,
        ProfilingMode,
        BuiltInTestResultCode,
        SensorSource,
        AvailableSensors,
        LowCorrelationThreshold,
        ErrorVelocityThreshold,
        PercentGoodMinimum,
        AveragePitch,
        AverageRoll,
        AverageHeading,
        WaterTemperature,
        HeadingDataAccuracy,
        PitchAccuracy,
        RollAccuracy,
        Salinity,
        SpeedOfSound,
    }
}
