/*
 * Three kinds of change that a pub/sub message can report.
 */
namespace ElleVo.Alarm.DataAbstractionLayer
{
    public enum PubSubAction
    {
        Updated,
        Deleted,
        Added
    }

}
