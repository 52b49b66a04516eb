/*
 * Seven sound choices for an alarm, from None to Custom.
 */
namespace ElleVo.Alarm.Models
{
    public enum AlarmSounds
    {
        None,
        Asterisk,
        Beep,
        Exclamation,
        Hand,
        Question,
        Custom
    }
}
