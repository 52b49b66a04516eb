/*
 * Adds GIS layer management to the host application as a module that MEF discovers. Load loads the
 * injected layer service and builds a map collection view model from it. OnLoaded, Unload and
 * OnUnloaded forward to the service, and OnUnloaded also disposes that view model. Initialize adds
 * a ribbon button that opens the layer manager dialog, and an explorer node under Setup. That node
 * keeps one child per layer by listening to the service's add and remove events, and each child
 * renames itself when its layer's configuration changes. Dispose detaches these handlers.
 */
using ElleVo.Framework;
using ElleVo.Framework.Results;
using ElleVo.Gis.Layers;
using ElleVo.Gis.ViewModels;
using ElleVo.Modules.Explorer;
using ElleVo.Modules.Explorer.Models;
using ElleVo.Modules.Ribbon.Models;
using ElleVo.ResourceLibrary.fa;
using ElleVo.ResourceLibrary.Fonts;
using LocalizedResources = ElleVo.Gis.LocalizedResources;
using System.Reflection;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows;
using System.Diagnostics;
using Caliburn.Micro;
using ElleVo.Gis.Wms.ViewModels;

namespace ElleVo.Gis
{
    /// <summary>
    /// The export lets MEF composition find this class as an IModule, and the metadata attribute
    /// gives it the number 150 and the name Gis.
    /// </summary>
    [Export(typeof(IModule))]
    [ModuleMetadata(150,"Gis")]
    public class GisModule : ModuleBase
    {
        private readonly IGisLayerService gisLayerService;
        private GisLayerMapCollectionViewModel mapCollectionViewModel;

        static GisModule()
        {

        }


        /// <summary>
        /// MEF calls this private constructor through ImportingConstructor and supplies the layer
        /// service; nothing is loaded at this point.
        /// </summary>
        [ImportingConstructor]
        private GisModule(IGisLayerService gisLayerService)
        {
            Trace.WriteLine("Creating GIS Module");
            this.gisLayerService = gisLayerService;
            Trace.WriteLine("GIS Module Created");
        }

        public override void Load()
        {
            Trace.WriteLine("GIS Module Loading");
            
            base.Load();
            // The service is loaded before the map collection view model is built from it.
            gisLayerService.Load();
            mapCollectionViewModel = new GisLayerMapCollectionViewModel(gisLayerService);
         
            Trace.WriteLine("GIS Module Loaded");
        }

        public override void OnLoaded()
        {
            base.OnLoaded();
            gisLayerService.OnLoaded();
            Trace.WriteLine("GIS Module OnLoaded");
        }

        public override void Unload()
        {
            base.Unload();
            gisLayerService.Unload();
        }

        public override void OnUnloaded()
        {
            base.OnUnloaded();

            // mapCollectionViewModel is only assigned in Load, so this step needs Load to have run
            // earlier.
            mapCollectionViewModel.Dispose();
            
            gisLayerService.OnUnloaded();
        }


        public override void Initialize()
        {
            base.Initialize();

            Trace.WriteLine("Initializing GIS");

            // Ribbon and Explorer are each checked for null on their own, so either registration
            // can happen without the other.
            if (Ribbon != null)
            {
                var group = Ribbon.FindOrCreateGroup(Framework.LocalizedResources.Strings.Setup, Framework.LocalizedResources.Strings.ConfigureGroup, 0);
                var buttons = group.ControlDataCollection;
                // The command's can-execute delegate always returns true, and running it steps
                // through the results yielded by ConfigureGisLayers.
                buttons.Add(new ButtonData
                {
                    Label = "GIS",
                    Command = new DelegateResultCommand(ConfigureGisLayers, () => true),
                    SmallImageSource = new IconMap().GetImageSource(),
                    ToolTipImageSource = new IconMap().GetImageSource(),
                    KeyTip = "G"
                });
                Trace.WriteLine("Initialized GIS Ribbon");
            }

            if (Explorer != null)
            {
                // The GIS node is added only when a top-level explorer item's DisplayName equals
                // the localized Setup string; if there is none, no explorer entry is created.
                var setupItem = Explorer.FirstOrDefault(x => x.DisplayName == Framework.LocalizedResources.Strings.Setup);
                if (setupItem != null)
                {
                    var parentItem = Explorer.FirstOrDefault(x => x.DisplayName == Framework.LocalizedResources.Strings.Setup);
                    if (parentItem != null)
                    {
                        parentItem.Add(new GisLayerServiceExplorerItem(gisLayerService));
                        Trace.WriteLine("Initialized GIS Explorer");
                    }
                }
            }

            
        }

        /// <summary>
        /// Works as a coroutine that yields a single Show.Screen result, which shows the layer
        /// manager as a window with OK and Cancel buttons.
        /// </summary>
        private IEnumerable<IResult> ConfigureGisLayers()
        {
            var vm = new ManageGisLayersViewModel(gisLayerService, DialogButtons.Ok | DialogButtons.Cancel);

            // Height and Width are 40% of the main window's actual size, so a 1000 by 600 window
            // gives a 400 by 240 dialog that the user can resize.
            var settings = new Dictionary<string, object>
            {
                {"ShowInTaskbar", false},
                {"Owner", Application.Current.MainWindow},
                {"ResizeMode", ResizeMode.CanResize},
                {"SizeToContent", SizeToContent.Manual},
                {"Height", Application.Current?.MainWindow?.ActualHeight * 0.4}, //40% of main window height
                {"Width", Application.Current?.MainWindow?.ActualWidth * 0.4}
            };
            yield return Show.Screen(vm, null, settings);
        }
    }

    /// <summary>
    /// Explorer node for the layer service; opening it creates a manager view model that has only a
    /// Close button.
    /// </summary>
    internal class GisLayerServiceExplorerItem : ExplorerItem
    {
        private readonly IGisLayerService _gisLayerService;

        public GisLayerServiceExplorerItem(IGisLayerService gisLayerService)
            : base("GIS Layers", () => new ManageGisLayersViewModel(gisLayerService, DialogButtons.Close))
        {
            _gisLayerService = gisLayerService;
            SymbolContent = new FontAwesome() { Icon = FontAwesomeIcon.FaGlobe };
            // Children are built from the layers that exist now, and the subscriptions that follow
            // keep the list in step with later changes.
            foreach (var gisLayer in gisLayerService.GisLayers)
            {
                Add(new GisLayerExplorerItem(gisLayerService, gisLayer));
            }

            _gisLayerService.GisLayerAdded += OnGisLayerAdded;
            _gisLayerService.GisLayerRemoved += OnGisLayerRemoved;

        }

        private void OnGisLayerAdded(object sender, GisLayerEventArgs e)
        {
            // The add runs through the application dispatcher, so the child collection is changed
            // on the UI thread whichever thread raised the event.
            Application.Current.Dispatcher.Invoke(() =>
            {
                Add(new GisLayerExplorerItem(_gisLayerService, e.GisLayer));
            });
        }

        private void OnGisLayerRemoved(object sender, GisLayerEventArgs e)
        {
            // Layers are matched by Id, not by reference; if no child matches, nothing happens,
            // and a match is removed and disposed on the dispatcher.
            var found = Children.OfType<GisLayerExplorerItem>().FirstOrDefault(i => i.GisLayer.Id == e.GisLayer.Id);
            if (found != null)
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    Children.Remove(found);
                    found.Dispose();
                });
            }
        }

        /// <summary>
        /// Unsubscribing means the service no longer calls into this node after disposal.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
            _gisLayerService.GisLayerAdded -= OnGisLayerAdded;
            _gisLayerService.GisLayerRemoved -= OnGisLayerRemoved;
            Children.Clear();
        }


    }

    /// <summary>
    /// Leaf explorer node for one layer; opening it creates a configuration view model for that
    /// layer.
    /// </summary>
    internal class GisLayerExplorerItem : ExplorerItem
    {
        private readonly IGisLayerService _gisLayerService;


        public GisLayerExplorerItem(IGisLayerService gisLayerService, IGisLayer gisLayer)
            : base("GIS Layer", () => new ConfigureGisLayerViewModel(gisLayerService, gisLayer, DialogButtons.Close))
        {
            _gisLayerService = gisLayerService;
            GisLayer = gisLayer;
            SymbolContent = new FontAwesome() { Icon = FontAwesomeIcon.FaMapO };
            // The "GIS Layer" title passed to the base is replaced by the layer's name, which
            // OnGisLayerConfigChanged refreshes whenever the configuration changes.
            DisplayName = gisLayer.LayerName;
            gisLayer.ConfigChanged += OnGisLayerConfigChanged;
        }

        public IGisLayer GisLayer { get; }

        private void OnGisLayerConfigChanged(object sender, EventArgs e)
        {
            DisplayName = GisLayer.LayerName;
        }

        public override void Dispose()
        {
            // The handler is detached from the layer first, so the layer no longer calls into this
            // item.
            GisLayer.ConfigChanged -= OnGisLayerConfigChanged;
            base.Dispose();
        }
    }
}
