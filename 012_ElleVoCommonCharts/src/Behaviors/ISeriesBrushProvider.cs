/*
 * Contract that supplies one brush through a parameterless GetBrush.
 */
using System.Windows.Media;

namespace ElleVo.Common.Charts.Behaviors
{
    public interface ISeriesBrushProvider
    {
        Brush GetBrush();
    }
}
