/*
 * Each time the entry's factory runs it creates a new backgrounds dialog over the given service,
 * with Ok, Apply and Cancel buttons. A fresh dialog therefore starts from the service's current
 * list and the first background selected.
 */
using ElleVo.Backgrounds.Models;
using ElleVo.Framework;
using ElleVo.Modules.Explorer.Models;
using ElleVo.ResourceLibrary.Fonts;

namespace ElleVo.Backgrounds.ViewModels
{
    /// <summary>
    /// Explorer entry that opens the backgrounds of the given service.
    /// </summary>
    internal class ConfigureBackgroundsExplorerItem : ExplorerItem
    {
        public ConfigureBackgroundsExplorerItem(IMapBackgroundService mapBackgroundService) :
            base(LocalizedResources.Strings.Backgrounds, () => new ConfigureBackgroundsViewModel(mapBackgroundService, DialogButtons.Ok | DialogButtons.Apply | DialogButtons.Cancel))
        {
            SymbolContent = new IconMap();
        }
    }
}
