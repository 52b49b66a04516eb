using ElleVo.Geodetics.Models;

namespace ElleVo.Geodetics.ViewModels
{
    /// <summary>
    /// Horizontal CRS configuration hosted in the explorer: the base configuration view without
    /// dialog buttons, since the explorer page stays open.
    /// </summary>
    internal class ConfigureHorizontalCrsExplorerViewModel : ConfigureHorizontalCrsViewModel
    {
        public ConfigureHorizontalCrsExplorerViewModel(GeodesyModel model)
            : base(model, false)
        {
        }
    }
}
