/*
 * Holds a window's location, size and state, all of them settable, together with a read-only
 * first-run flag.
 */
using System.Windows;

namespace ElleVo.Common.Controls
{
    public interface IConfigurableWindowSettings
    {
        bool IsFirstRun { get; }
        Point WindowLocation { get; set; }
        Size WindowSize { get; set; }
        WindowState WindowState { get; set; }
    }
}
