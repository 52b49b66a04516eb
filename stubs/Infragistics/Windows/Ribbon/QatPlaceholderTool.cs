// Stand-in for Infragistics WPF (Ribbon): QatPlaceholderTool, a quick access toolbar entry that names the tool or group it stands for.
using System.Windows;

namespace Infragistics.Windows.Ribbon
{
    public class QatPlaceholderTool : FrameworkElement
    {
        public QatPlaceholderTool(string targetId)
            : this(targetId, QatPlaceholderToolType.Tool)
        {
        }

        public QatPlaceholderTool(string targetId, QatPlaceholderToolType targetType)
        {
            TargetId = targetId;
            TargetType = targetType;
        }

        public string TargetId { get; }

        public QatPlaceholderToolType TargetType { get; }
    }
}
