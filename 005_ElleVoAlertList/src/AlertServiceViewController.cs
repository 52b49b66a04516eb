using System.ComponentModel.Composition;

namespace ElleVo.AlertList
{
    /// <summary>
    /// Exported for the alert list module, which takes it in its importing constructor; it holds
    /// no state of its own.
    /// </summary>
    [Export(typeof(AlertServiceViewController))]
    internal class AlertServiceViewController
    {
    }
}
