/*
 * Display style for an alarm: colors as both Color and brush, font size and a flashing flag.
 */
using System.Windows.Media;

namespace ElleVo.Alarm.Models
{
    public interface IAlarmStyle
    {
        Color Foreground { get; }

        Color Background { get; }

        SolidColorBrush ForegroundBrush { get; }

        SolidColorBrush BackgroundBrush { get; }

        double FontSize { get; }

        bool IsFlashing { get; }
    }
}
