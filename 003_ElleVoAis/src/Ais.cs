/*
 * Registers the imported AIS service with the application shell. MEF exports it as both a module
 * and an AIS network client. Initialize adds two ribbon buttons, one to configure and one to open
 * the targets tool, plus a Setup explorer entry for AIS graphics. Load builds the data service and
 * its XML-backed configuration, then loads the service. OnLoaded creates the 2D, 3D and 3DX map
 * collection view models and reloads the data service. Unload disposes these objects and unloads
 * the service, and SetCache rebuilds the data service around a different repository cache.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows;
using Caliburn.Micro;
using ElleVo.Ais.Models;
using ElleVo.Ais.ViewModels;
using ElleVo.Common;
using ElleVo.Common.Interfaces;
using ElleVo.Framework;
using ElleVo.Framework.Results;
using ElleVo.Maps3DX.Data.Models;
using ElleVo.Modules.Explorer.Models;
using ElleVo.Modules.Ribbon.Models;
using ElleVo.NetworkService.Models;
using ElleVo.ResourceLibrary.Fonts;

namespace ElleVo.Ais;

[Export(typeof(IModule))]
[Export(typeof(IAisNetworkClient))]
[ModuleMetadata(250)]
internal class Ais : ModuleBase, IAisNetworkClient
{
	   public Ais()
	   {
	   }
    /// <summary>
    /// Filled by MEF import. Initialize returns before adding any ribbon or explorer entries when
    /// it is null.
    /// </summary>
    [Import] private IAisService aisService;

    /// <summary>
    /// Created and replaced together with dataService in CreateDataService, and disposed before
    /// dataService in both SetCache and Unload.
    /// </summary>
    private ConfigXmlSerializer dataServiceSerializer;
    private AisDataService dataService;

    /// <summary>
    /// These three view models are created in OnLoaded and disposed in Unload.
    /// </summary>
    private AisTargetsMapCollectionViewModel mapCollectionViewModel;
    private AisMap3DCollectionViewModel map3DCollectionViewModel;
    private AisMap3DxCollectionViewModel map3DxCollectionViewModel;

    public override void Initialize()
    {
        base.Initialize();

        if (aisService == null)
            return;

        if (Ribbon != null)
        {
            // Both ribbon buttons share the label "AIS" and key tip "AI" but are placed in
            // different groups: Setup/Configure here and View/Windows below.
            var group = Ribbon.FindOrCreateGroup(ElleVo.Framework.LocalizedResources.Strings.Setup, ElleVo.Framework.LocalizedResources.Strings.ConfigureGroup);
            var image = new IconVessel().GetImageSource();
            group.Add(
                new ButtonData
                {
                    Label = "AIS",
                    Command = new DelegateResultCommand(Configure, CanConfigure),
                    SmallImageSource = image,
                    ToolTipTitle = "AIS",
                    ToolTipImageSource = image,
                    KeyTip = "AI"
                });
        }

        if (Ribbon != null)
        {
            var group = Ribbon.FindOrCreateGroup(ElleVo.Framework.LocalizedResources.Strings.View, ElleVo.Framework.LocalizedResources.Strings.Windows);
            var image = new IconVessel().GetImageSource();
            group.Add(
                new ButtonData
                {
                    Label = "AIS",
                    Command = new DelegateResultCommand(ViewAis, CanView),
                    SmallImageSource = image,
                    ToolTipTitle = "AIS",
                    ToolTipImageSource = image,
                    KeyTip = "AI"
                });
        }

        // The null-conditional only guards a null Explorer. First throws InvalidOperationException
        // if no root item has the Setup display name. The graphics view model is passed as a
        // factory, so none is built here.
        Explorer?.First(x => x.DisplayName == ElleVo.Framework.LocalizedResources.Strings.Setup).Add(
            new TreeViewItemBase[]
            {
                new ExplorerItem("AIS Graphics", () => new AisDisplayServiceViewModel(aisService, DialogButtons.Ok))
            });
    }

    #region Configuration Commands

    /// <summary>
    /// This is a coroutine-style command: the yielded IResult shows the dialog, and the extra
    /// setting sizes the window to its content. The dataService passed in is the one created by
    /// Load.
    /// </summary>
    private IEnumerable<IResult> Configure()
    {
        var vm = new AisMasterConfigurationViewModel(aisService, dataService, DialogButtons.OkCancel);
        yield return Show.Dialog(vm, null, new Dictionary<string, object> { { "SizeToContent", SizeToContent.WidthAndHeight } });
    }

    private bool CanConfigure()
    {
        // Binds the command's enabled state to the current user being an administrator.
        return Security.IsAdministrator;
    }

    #endregion

    #region View Commands

    private IEnumerable<IResult> ViewAis()
    {
        // Reuses an AisTargetsViewModel already among the active shell item's tools, so repeated
        // clicks show the same instance rather than stacking new ones.
        var result = Shell.ActiveItem.Tools.OfType<AisTargetsViewModel>().FirstOrDefault();
        if (result != null)
            yield return Show.Tool(result);
        else
            yield return Show.Tool(CreateTargetsViewModel());
    }

    private AisTargetsViewModel CreateTargetsViewModel()
    {
        return new AisTargetsViewModel(aisService);
    }

    private bool CanView()
    {
        return true;
    }

    #endregion

    #region IModuleChrome

    /// <summary>
    /// Rebuilds the targets tool when a layout asks for that type, and returns null for any other
    /// type.
    /// </summary>
    public ILayoutItem CreateLayoutItem(Type type, string contentId)
    {
        if (type == typeof(AisTargetsViewModel))
            return new AisTargetsViewModel(aisService);

        return null;
    }

    #endregion

    public override void Load()
    {
        base.Load();
        // The data service and its config are created before aisService.Load runs.
        CreateDataService();

        aisService.Load();
    }

    /// <summary>
    /// The cache is null on the first call from Load and is supplied by SetCache on rebuilds. The
    /// configuration is read from "Ais.xml" with the name "Ais" before dataService.Load runs.
    /// </summary>
    private void CreateDataService(IRepositoryCache cache = null)
    {
        dataService = new AisDataService(aisService, cache);
        dataServiceSerializer = new ConfigXmlSerializer(
            dataService,
            dataService,
            "Ais.xml",
            "Ais");
        dataServiceSerializer.LoadConfig();
        dataService.Load();
    }

    public void SetCache(IRepositoryCache cache)
    {
        // Before Load has created a data service, this does nothing and the cache is not kept.
        if (dataService == null)
            return;

        // The old serializer and service are fully torn down before a new pair is built around the
        // given cache.
        dataServiceSerializer?.Dispose();
        dataService.Unload();
        dataService.Dispose();
        CreateDataService(cache);
    }

    public override void OnLoaded()
    {
        mapCollectionViewModel = new AisTargetsMapCollectionViewModel(aisService);
        map3DCollectionViewModel = new AisMap3DCollectionViewModel(aisService);
        map3DxCollectionViewModel = new AisMap3DxCollectionViewModel(aisService);

        // dataService.Load runs again here, after the call already made in CreateDataService.
        dataService.Load();

        aisService.OnLoaded();
        
        base.OnLoaded();
    }

    public override void Unload()
    {
        // Map view models are disposed first, then the serializer and data service, and the AIS
        // service is unloaded last, before the base module.
        mapCollectionViewModel.Dispose();
        map3DCollectionViewModel.Dispose();
        map3DxCollectionViewModel.Dispose();
        
        dataServiceSerializer.Dispose();
        dataService.Unload();
        dataService.Dispose();

        aisService.Unload();
        aisService.OnUnloaded();
        base.Unload();
    }
}
