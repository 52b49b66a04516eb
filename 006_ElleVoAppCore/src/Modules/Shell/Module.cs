/*
 * Shell module found by MEF as an IModule: on Initialize it starts the watchdog timers and adds
 * Explorer, About and License commands to the menu and ribbon. Each command is a coroutine of
 * IResult steps, run through DelegateResultCommand or MenuItem, that opens the explorer tool or
 * the About window or defers to the license controller. Both dependencies arrive through the
 * private importing constructor, so the module is only created by the container.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows;
using System.Windows.Media.Imaging;
using Caliburn.Micro;
using ElleVo.AppCore.License;
using ElleVo.AppCore.Modules.Shell.ViewModels;
using ElleVo.AppCore.Modules.Shell.Views;
using ElleVo.AppCore.Watchdog;
using ElleVo.Framework;
using ElleVo.Framework.Results;
using ElleVo.Modules.Explorer.Resources;
using ElleVo.Modules.Explorer.ViewModels;
using ElleVo.Modules.Menu.Models;
using ElleVo.Modules.Ribbon.Models;
using ElleVo.Modules.Ribbon.Resources;
using LocalizedResources = ElleVo.Framework.LocalizedResources;

namespace ElleVo.AppCore.Modules.Shell
{
    [Export(typeof(IModule))]
    [ModuleMetadata(1000, null)]
    public class Module : ModuleBase
    {
        private readonly LicenseController licenseController;
        private readonly WatchdogService watchdogService;


        [ImportingConstructor]
        private Module(LicenseController licenseController, WatchdogService watchdogService)
        {
            this.licenseController = licenseController;
            this.watchdogService = watchdogService;
        }

        public override void Initialize()
        {
            // The watchdog starts before any UI is added, whether or not Menu or Ribbon is
            // present.
            watchdogService.Start();


            // Add menu items.
            if (Menu != null)
            {
                // First throws if no top-level item has the View or Help header, so those menus
                // must already exist when Initialize runs.
                Menu.First(x => x.Header == ElleVo.Framework.LocalizedResources.Strings.ViewMenu).Add(new MenuItem("Explorer", AddExplorerView).WithUISymbol("L", "Webdings"));
                Menu.First(x => x.Header == ElleVo.Framework.LocalizedResources.Strings.HelpMenu).Add(new MenuItem("About", OpenAbout));
            }


            // Add ribbon controls.
            if (Ribbon != null)
            {
                var viewGroup = Ribbon.FindOrCreateGroup(ElleVo.Framework.LocalizedResources.Strings.View, ElleVo.Framework.LocalizedResources.Strings.Windows);
                // The pack URI points into the assembly named by AssemblyResources, so the image
                // names must match resources compiled into it; the same small image also serves as
                // the tooltip image.
                var smallImage = new BitmapImage(new System.Uri(string.Format("pack://application:,,,/{0};component/{1}", AssemblyResources.AssemblyName, RibbonImages.Img16_16FolderOpen)));

                viewGroup.ControlDataCollection.Add(new ButtonData
                {
                    Label = "Explorer",
                    Command = new DelegateResultCommand(AddExplorerView, CanAddExplorerView),
                    SmallImageSource = smallImage,
                    LargeImageSource = new BitmapImage(new System.Uri(string.Format("pack://application:,,,/{0};component/{1}", AssemblyResources.AssemblyName, RibbonImages.Img48_48FolderOpen))),
                    ToolTipTitle = "Add Project Explorer View",
                    ToolTipDescription = "Add a project explorer view to the current workspace",
                    ToolTipImageSource = smallImage,
                    KeyTip = "E"
                });
                GroupData homeGroup = Ribbon.FindOrCreateGroup(ElleVo.Framework.LocalizedResources.Strings.Home, "General", 100);
                homeGroup.ControlDataCollection.Add(new ButtonData { Label = "About", Command = new DelegateResultCommand(OpenAbout) });
                homeGroup.ControlDataCollection.Add(new ButtonData { Label = "License", Command = new DelegateResultCommand(ManageLicense, CanManageLicense) });
            }
        }

        private IEnumerable<IResult> AddExplorerView()
        {
            ExplorerViewModel explorerView = IoC.Get<ExplorerViewModel>();
            yield return Show.Tool(explorerView, 1);
        }

        bool CanAddExplorerView() => true;

        private IEnumerable<IResult> OpenAbout()
        {
            // The explicit Owner entry stops AppWindowManager from setting the owner itself;
            // height is three quarters of the primary screen, for example 810 on a 1080-pixel
            // screen, while width sizes to content.
            yield return Show.Window<ElleVo.AppCore.License.ViewModels.AboutViewModel>(null, new Dictionary<string, object>()
            {
                {"WindowStartupLocation", WindowStartupLocation.CenterScreen},
                {"SizeToContent", SizeToContent.Width},
                {"Height", SystemParameters.PrimaryScreenHeight*.75 },
                { "Owner", Application.Current.MainWindow }
            });
        }

        private IEnumerable<IResult> ManageLicense()
        {
            // Returns null rather than a sequence when no license controller was supplied;
            // CanManageLicense then reports false.
            return licenseController?.ManageLicense();
        }

        private bool CanManageLicense()
        {
            return licenseController?.CanManageLicense() ?? false;
        }
    }
}
