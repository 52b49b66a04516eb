/*
 * Registers the web view feature with the host. Initialize adds a "Web" item to the View menu and
 * a "Web" button to the ribbon's windows group, and both open a new WebView2ViewModel tool. The
 * module also acts as IWebViewLauncher, so other code can open a pane at a given URL.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Media;
using Caliburn.Micro;
using ElleVo.Common.Interfaces;
using ElleVo.Framework;
using ElleVo.Framework.Results;
using ElleVo.Modules.Menu.Models;
using ElleVo.Modules.Ribbon.Models;
using ElleVo.ResourceLibrary.fa;
using ElleVo.WebView2.ViewModels;
using LocalizedStrings = ElleVo.Framework.LocalizedResources.Strings;

namespace ElleVo.WebView2
{
    [Export(typeof(IModule))]
    [Export(typeof(IWebViewLauncher))]
    [ModuleMetadata(5000, null)]
    internal class WebView2Module : ModuleBase, IWebViewLauncher
    {
        public override void Initialize()
        {
            // One 16-pixel black fingerprint icon is shared by the menu item and by the ribbon
            // button's image and tooltip.
            ImageSource imageSource = ImageAwesome.CreateImageSource(
                FontAwesomeIcon.Fingerprint, Brushes.Black, 16);

            if (Menu != null)
            {
                // First needs a menu whose header is the localized View text; if there is none, it
                // throws and Initialize fails.
                Menu.First(x => x.Header == LocalizedStrings.ViewMenu)
                    .Add(new MenuItem(
                            "Web",
                            AddWebView)
                        .WithImageSource(imageSource));
            }

            if (Ribbon != null)
            {
                GroupData viewMenu = Ribbon.FindOrCreateGroup(LocalizedStrings.View, LocalizedStrings.Windows, 0);
                IObservableCollection<ControlData> toolControlDataCollection = viewMenu.ControlDataCollection;
                // Because the command's CanAddWebView always returns true, the button is never
                // disabled.
                toolControlDataCollection.Add(new ButtonData
                {
                    Label = "Web",
                    Command = new DelegateResultCommand(AddWebView, CanAddWebView),
                    SmallImageSource = imageSource,
                    ToolTipTitle = "Add Web Browser View",
                    ToolTipDescription = "Add a web browser view to the current workspace",
                    ToolTipImageSource = imageSource,
                    KeyTip = "3",
                });
            }
        }

        private IEnumerable<IResult> AddWebView()
        {
            // Yields a single result that the command framework runs to show the tool.
            yield return Show.Tool<WebView2ViewModel>();
        }

        private bool CanAddWebView()
        {
            return true;
        }

        public async Task LaunchUrlAsync(string url)
        {
            // The URL is stored in the new view model and opened only after its view attaches and
            // the browser has initialised.
            await Show.ShowToolAsync(new WebView2ViewModel(url));
        }
    }
}
