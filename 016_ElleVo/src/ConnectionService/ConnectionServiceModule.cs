/*
 * Exports a MEF module that passes each load and unload lifecycle call straight to the imported
 * connection service. On initialization it adds a Connections button to the ribbon's
 * Setup/Configure group and a connections item under the Setup explorer node. Workspace load and
 * unload queue the service's ribbon setup and teardown onto the dispatcher captured at
 * construction, without blocking the caller. The ribbon button runs a coroutine that opens the
 * connection configuration dialog, and layout item creation is also handed to the service.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using Caliburn.Micro;
using ElleVo.Common.Extensions;
using ElleVo.Common.Interfaces;
using ElleVo.ConnectionService.Interfaces;
using ElleVo.ConnectionService.Models;
using ElleVo.ConnectionService.ViewModels;
using ElleVo.ConnectionService.LocalizedResources;
using ElleVo.Framework;
using ElleVo.Framework.Framework;
using ElleVo.Modules.Explorer.Models;
using ElleVo.Modules.Ribbon.Models;
using System.Windows;
using System.Windows.Media.Imaging;
using System;

namespace ElleVo.ConnectionService
{
    /// <summary>
    /// Module for connection service functions.
    /// </summary>
    [Export(typeof(IModule))]
    [ModuleMetadata(level: 265)]
    class ConnectionServiceModule : ModuleBase, ILayoutItemFactory
    {
        [ImportingConstructor]
        private ConnectionServiceModule(IConnectionService connectionService)
        {
            this.connectionService = connectionService;
            // CurrentDispatcher belongs to the thread running this constructor, so workspace load
            // and unload later queue ribbon work onto that thread whichever thread calls them.
            this._dispatcher = System.Windows.Threading.Dispatcher.CurrentDispatcher;
        }

        public override void Load()
        {
            connectionService.Load();
        }

        public override void OnLoaded()
        {
            connectionService.OnLoaded();
        }

        public override void Unload()
        {
            connectionService.Unload();
        }

        public override void OnUnloaded()
        {
            connectionService.OnUnloaded();
        }

        public override void LoadWorkspace()
        {
            // With no ribbon nothing is queued, so the service's LoadUI is not called for this
            // workspace.
            if (Ribbon != null)
            {
                var self = connectionService;

                _dispatcher.InvokeWithoutBlocking(() =>
                {
                    self.LoadUI(Ribbon);
                });
            }
        }

        public override void UnloadWorkspace()
        {
            if (Ribbon != null)
            {
                var self = connectionService;

                // Queued without waiting, so UnloadWorkspace can return before the service has
                // removed its ribbon items.
                _dispatcher.InvokeWithoutBlocking(() =>
                {
                    self.UnloadUI(Ribbon);
                });
            }
        }

        public override void Initialize()
        {
            if (Ribbon != null)
            {
                // The group is looked up by the Setup tab and Configure group names and created if
                // it does not exist yet.
                var connectionsGroup = Ribbon.FindOrCreateGroup(ElleVo.Framework.LocalizedResources.Strings.Setup, ElleVo.Framework.LocalizedResources.Strings.ConfigureGroup, 0);
                var icon = new BitmapImage(new Uri("pack://application:,,,/ElleVo.ResourceLibrary;component/Images/Img16_16/Port.png"));

                connectionsGroup.ControlDataCollection.Add(new ButtonData
                {
                    Label = Strings.Connections,
                    Command = new Framework.DelegateResultCommand(ConfigureConnections, CanConfigureConnections),
                    SmallImageSource = icon,
                    ToolTipTitle = Strings.ConfigureConnectionsToolTipTitle,
                    ToolTipDescription = Strings.ConfigureConnectionsToolTipDescription,
                    ToolTipImageSource = icon,
                    KeyTip = "V",
                });
            }

            if (Explorer != null)
            {
                // First throws InvalidOperationException if no top-level explorer node has the
                // Setup display name, so Initialize fails when Explorer exists but lacks that
                // node.
                Explorer.First(x => x.DisplayName == ElleVo.Framework.LocalizedResources.Strings.Setup).Add(
                    new ConfigureConnectionsExplorerItem(connectionService));
            }
        }

        private IEnumerable<IResult> ConfigureConnections()
        {
            // The coroutine yields one result that shows the dialog with a new view model over the
            // shared service; the settings keep the window out of the taskbar, resizable with a
            // grip and sized to its content.
            yield return Framework.Results.Show.ScreenDialog<ConfigureConnectionsViewModel>(new ConfigureConnectionsViewModel(connectionService), settings: new Dictionary<string, object>()
            {
                ["ShowInTaskbar"] = false,
                ["ResizeMode"] = ResizeMode.CanResizeWithGrip,
                ["SizeToContent"] = SizeToContent.WidthAndHeight,
            });
        }

        private bool CanConfigureConnections()
        {
            // The command is always enabled.
            return true;
        }

        public ILayoutItem CreateLayoutItem(Type type, string contentId)
        {
            return connectionService.CreateLayoutItem(type, contentId);
        }

        private readonly IConnectionService connectionService;
        private readonly System.Windows.Threading.Dispatcher _dispatcher;
    }
}
