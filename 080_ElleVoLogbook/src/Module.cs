/*
 * Registers the logbook spreadsheet tool with the host as an MEF-exported IModule. Initialize adds
 * up to two entry points, each only when the host supplies it: an item under the Data explorer
 * node and a Logbook button in the View ribbon's Windows group. Both create a fresh
 * LogbookViewModel. As an ILayoutItemFactory, the module also rebuilds that view model when the
 * host asks for its type.
 */
using Caliburn.Micro;
using ElleVo.Framework;
using ElleVo.Framework.Results;
using ElleVo.Logbook.ViewModels;
using ElleVo.Modules.Explorer.Models;
using ElleVo.Modules.Ribbon.Models;
using ElleVo.ResourceLibrary.Fonts;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using LocalizedResources = ElleVo.Framework.LocalizedResources;
using ExplorerItem = ElleVo.Modules.Explorer.Models.ExplorerItem;

namespace ElleVo.Logbook
{
    [Export(typeof(IModule))]
    [ModuleMetadata(1060, null)]
    internal class Module : ModuleBase, ILayoutItemFactory
    {
        [ImportingConstructor]
        public Module()
        {
        }

        public async override void OnLoaded()
        {
            base.OnLoaded();
        }

        public override void Unload()
        {
            base.Unload();
        }

        public override void Initialize()
        {
            if (Explorer != null)
            {
                // Requires a top-level explorer node named Data; First throws
                // InvalidOperationException when none exists.
                Explorer.First(s => s.DisplayName == "Data").Add(new TreeViewItemBase[]
                {
                    new Modules.Explorer.Models.ExplorerItem("Logbook", () =>
                    {
                        return new LogbookViewModel();
                    })
                });
            }

            if (Ribbon != null)
            {
                GroupData group = Ribbon.FindOrCreateGroup(LocalizedResources.Strings.View, "Windows");
                var asd = new IconUsbl().GetImageSource();
                // CanAdd always returns true, so the button stays enabled, and each click shows a
                // new tool instance.
                group.ControlDataCollection.Add(new ButtonData
                {
                    Label = "Logbook",
                    Command = new DelegateResultCommand(AddLogBook, CanAdd),
                    SmallImageSource = asd
                });
            }
        }

        private IEnumerable<IResult> AddLogBook()
        {
            yield return Show.Tool<LogbookViewModel>(new LogbookViewModel());
        }

        private bool CanAdd() => true;

        /// <summary>
        /// Returns null for any type other than LogbookViewModel; contentId is not used.
        /// </summary>
        public ILayoutItem CreateLayoutItem(System.Type type, string contentId)
        {
            if (type == typeof(LogbookViewModel))
            {
                return new LogbookViewModel();
            }
            return null;
        }
    }
}
