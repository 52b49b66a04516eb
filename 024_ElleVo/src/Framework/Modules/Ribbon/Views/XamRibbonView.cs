using Infragistics.Windows.Ribbon;

namespace ElleVo.Framework.Modules.Ribbon.Views
{
    /// <summary>
    /// The view of XamRibbonViewModel: the ribbon itself, which the view model fills from the ribbon
    /// data when the view is loaded.
    /// </summary>
    public class XamRibbonView : XamRibbon
    {
    }
}
