/*
 * Two heading source kinds, GNSS and Gyro, valued 0 and 1.
 */
namespace ElleVo.NavViewCore.Observations.DataSentences;

public enum PsatHprHeadingType
{
    GNSS,
    Gyro,
}
