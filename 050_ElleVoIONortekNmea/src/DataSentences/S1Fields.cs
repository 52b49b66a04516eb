/*
 * Field positions of an S1 sentence; the Sd entries hold their slots so every later member still
 * matches its index.
 */
namespace ElleVo.IO.NortekNmea.DataSentences
{
    public enum S1Fields
    {
        Header,
        Date,
        Time,
        ErrorCode,
        StatusCode,
        BatteryVoltage,
        SoundSpeed,
        Heading,
        HeadingSd,
        Pitch,
        PitchSd,
        Roll,
        RollSd,
        Pressure,
        PressureSd,
        Temperature
    }
}
