/*
 * Defines an empty alarm class with only a parameterless constructor.
 */
namespace ElleVo.Alarm.Models
{
    class Alarm
    {
        public Alarm()
        {
        }
    }
}
