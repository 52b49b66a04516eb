/*
 * Two flags: show a message box and log the alarm.
 */
namespace ElleVo.Alarm.Models
{
    public interface IResultActions
    {
        bool DisplayMessageBox { get; set; }

        bool LogAlarm { get; set; }
    }
}
