/*
 * Explorer entry for the guidance calculations list. It opens a
 * ConfigureGuidanceCalculationsViewModel built over the given UserGuidanceService and exposes that
 * service through GuidanceService.
 */
using ElleVo.Guidance.LocalizedResources;
using ElleVo.Guidance.Models;
using ElleVo.Modules.Explorer.Models;
using ElleVo.ResourceLibrary.Fonts;


namespace ElleVo.Guidance.ViewModels
{
    public class ConfigureGuidanceCalculationsExplorerItem : ExplorerItem
    {
        /// <summary>
        /// The lambda defers building the list view model until the entry asks for it, and it
        /// captures the same service instance.
        /// </summary>
        public ConfigureGuidanceCalculationsExplorerItem(UserGuidanceService guidanceService) :
            base(Strings.GuidanceCalculations,()=>new ConfigureGuidanceCalculationsViewModel(guidanceService))
        {
            GuidanceService = guidanceService;
            base.SymbolContent = IconTextBlock.GetIconTextBlock(IconSymbol.Garden);
        }

        public UserGuidanceService GuidanceService { get; }

        public override void Dispose()
        {
            base.Dispose();
        }
    }
}
