/*
 * Plugs ADCP profiling into the host shell as a MEF-exported module, manages the lifecycle of an
 * imported ADCP service and a locally created profiler service, and builds the view models the
 * shell asks for. Load reads the saved configuration and loads the ADCP service. OnLoaded then
 * creates the profiler service, so the explorer item, the commands and CreateLayoutItem all need
 * OnLoaded to have run first. Initialize adds the same three commands to the Setup menu, the
 * ribbon and the Data explorer node. Unload and OnUnloaded tear down the two services and the
 * serializer.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Caliburn.Micro;
using ElleVo.AdcpProfiler.LocalizedResources;
using ElleVo.AdcpProfiler.Models;
using ElleVo.AdcpProfiler.ViewModels;
using ElleVo.Common;
using ElleVo.Common.Interfaces;
using ElleVo.Framework;
using ElleVo.Framework.Results;
using ElleVo.Modules.Explorer.Models;
using ElleVo.Modules.Menu.Models;
using ElleVo.Modules.Ribbon;
using ElleVo.Modules.Ribbon.Models;
using ElleVo.ResourceLibrary.Fonts;

namespace ElleVo.AdcpProfiler
{
  [Export(typeof(IModule))]
  [ModuleMetadata(1250, "AdcpProfiler")]
  class AdcpProfilerModule : ModuleBase, ILayoutItemFactory
  {
    /// <summary>
    /// Stays null until OnLoaded; Unload calls into it, so it assumes OnLoaded ran before it.
    /// </summary>
    private ProfilerService profilerService;

    /// <summary>
    /// Filled by MEF before Load, which is the first place it is used.
    /// </summary>
    [Import]
    private IAdcpService adcpService;
    /// <summary>
    /// Created in Load and disposed in OnUnloaded.
    /// </summary>
    private ConfigXmlSerializer adcpProfileSerializer;
    
    public IAdcpService AdcpService
    {
      get { return adcpService; }
    }

    public ProfilerService ProfilerService
    {
      get { return profilerService; }
    }

    public override void Load()
    {
      adcpProfileSerializer = new ConfigXmlSerializer(adcpService, adcpService, "AdcpService.xml", "Adcps");
      // The configuration is read before adcpService.Load, so the service loads after its
      // configuration has been read.
      adcpProfileSerializer.LoadConfig();
      adcpService.Load();
    }
    
    public override void OnLoaded()
    {
      // Created here rather than in Load, so the explorer item, the commands and CreateLayoutItem
      // only work once OnLoaded has run.
      profilerService = new ProfilerService();
      profilerService.Load();
      adcpService.OnLoaded();
    }

    public override void Unload()
    {
      profilerService.Unload();
      adcpService.Unload();
    }

    public override void OnUnloaded()
    {
      adcpProfileSerializer.Dispose();
      adcpService.OnUnloaded();
    }

    public MenuItemBase MenuItem
    {
      get
      {
        // Each read builds a new menu item; Initialize reads it once.
        return new MenuItem(Strings.AdcpProfiles, ShowAdcpService, CanShowAdcpService)
          .WithUISymbol(IconSymbol.ADCPProfile.ToVisual());
      }
    }

    public TreeViewItemBase ExplorerItem
    {
      get
      {
        // The lambda reads profilerService when the view model is created, not when this item is
        // built, so it gets the instance made in OnLoaded.
        return new ExplorerItem(Strings.AdcpProfiles, () => new ArchivedViewModel(profilerService))
               .WithUISymbol(IconSymbol.ADCPProfile.ToVisual());
      }
    }

    public IEnumerable<ControlData> RibbonItems
    {
      get
      {
        // Builds the same three buttons that Initialize adds to the ribbon, as a new list on every
        // read.
        List<ControlData> ribbonItems = new List<ControlData>();

        ImageSource imgServices = new IconGraph2().GetImageSource();

        ribbonItems.Add(new ButtonData()
        {
          Label = Strings.AdcpProfiles,
          Command = new DelegateResultCommand(ShowAdcpService, CanShowAdcpService),
          SmallImageSource = imgServices,
          ToolTipTitle = "ADCP Profiles",
          ToolTipDescription = "Add the ADCP profiler service tool to the current workspace.",
          ToolTipImageSource = imgServices,
          KeyTip = "P",
          Id = "adcpProfilesBtn"
        });

        ribbonItems.Add(new ButtonData()
        {
          Label = Strings.AdcpLiveCapture,
          Command = new DelegateResultCommand(StartLiveCapture, CanStartLiveCapture),
          SmallImageSource = imgServices,
          ToolTipTitle = "Live ADCP capture.",
          ToolTipDescription = "Capture a new ADCP current profile using real-time sensor data.",
          ToolTipImageSource = imgServices,
          KeyTip = "L",
          Id = "adcpCaptureBtn"
        });

        ribbonItems.Add(new ButtonData()
        {
          Label = "Manage Continous",
          Command = new DelegateResultCommand(ShowAdcpManagementService),
          SmallImageSource = imgServices,
          ToolTipTitle = "Manage Continous ADCPs.",
          ToolTipDescription = "",
          ToolTipImageSource = imgServices,
          KeyTip = "L",
          Id = "adcpManageBtn"
        });



        return ribbonItems;
      }
    }

    public override void Initialize()
    {

      // Called before the null check below, so the service gets the ribbon value even when it is
      // null.
      adcpService.SetRibbon(Ribbon);

      if (Menu != null)
      {
        // First throws InvalidOperationException if no menu has the Setup header.
        var setupMenu = Menu.First(x => x.Header == ElleVo.Framework.LocalizedResources.Strings.SetupMenu);
        setupMenu.Add(MenuItem);
      }

      if (Ribbon != null)
      {
        var imgService = new IconGraph2().GetImageSource();

        var viewGroup = Ribbon.FindOrCreateGroup(
          ElleVo.Framework.LocalizedResources.Strings.View,
          "ADCP",
          0);

        viewGroup.Add(new ButtonData()
        {
          Label = Strings.AdcpProfiles,
          Command = new DelegateResultCommand(ShowAdcpService, CanShowAdcpService),
          SmallImageSource = imgService,
          ToolTipTitle = "ADCP Profiles",
          ToolTipDescription = "Add the ADCP profiler service tool to the current workspace.",
          ToolTipImageSource = imgService,
          KeyTip = "P",
          Id = "adcpProfilesBtn"
        });

        var setupGroup = Ribbon.FindOrCreateGroup(
          ElleVo.Framework.LocalizedResources.Strings.Setup,
          "ADCP",
          0);

        setupGroup.Add(new ButtonData()
        {
          Label = Strings.AdcpLiveCapture,
          Command = new DelegateResultCommand(StartLiveCapture, CanStartLiveCapture),
          SmallImageSource = imgService,
          ToolTipTitle = "Live ADCP capture.",
          ToolTipDescription = "Capture a new ADCP current profile using real-time sensor data.",
          ToolTipImageSource = imgService,
          KeyTip = "L",
          Id = "adcpCaptureBtn"
        });

        setupGroup.Add(new ButtonData()
        {
          Label = "Manage Continous",
          Command = new DelegateResultCommand(ShowAdcpManagementService),
          SmallImageSource = imgService,
          ToolTipTitle = "Manage Continous ADCPs.",
          ToolTipDescription = "",
          ToolTipImageSource = imgService,
          KeyTip = "L",
          Id = "adcpManageBtn"
        });
      }

      if (Explorer != null)
      {
        // First throws InvalidOperationException if no explorer node is named Data.
        var dataItem = Explorer.First(x => x.DisplayName == ElleVo.Framework.LocalizedResources.Strings.Data);
        dataItem.Add(ExplorerItem);
      }

    }

    #region ILayoutItemFactory Implementations

    /// <summary>
    /// Maps a restored layout type to a new view model and returns null for any other type. It also
    /// returns null when no continuous profile matches.
    /// </summary>
    public ILayoutItem CreateLayoutItem(Type type, string contentId)
    {
      if (type == typeof(ArchivedViewModel))
        return new ArchivedViewModel(profilerService);
      
      if (type == typeof(LiveServiceViewModel))
        return new LiveServiceViewModel(profilerService);

      if (type == typeof(ManageAdcpServiceViewModel))
        return new ManageAdcpServiceViewModel(adcpService);

      if (type == typeof(ContinuousProfileStatusViewModel))
      {
        // new Guid(contentId) runs once per item, so a contentId that is not a GUID only throws
        // when Items is not empty. The as cast yields null when the matching item is not a
        // ContinuousProfile, which leads to the null return below.
        var profile =
          adcpService.Items.FirstOrDefault(s => ContinuousProfileStatusViewModel.GetContentId(s) == new Guid(contentId)) as ContinuousProfile;

        if (profile != null)
          return new ContinuousProfileStatusViewModel(profile);
      }

      return null;
    }

    #endregion Ilayout ItemFactory Implementations
    
    #region User Interface Functions

    private bool CanShowAdcpService()
    {
      // Always true, so the button is always enabled.
      return true;
    }

    private IEnumerable<IResult> ShowAdcpService()
    {
      yield return Show.Tool<ArchivedViewModel>(new ArchivedViewModel(profilerService));
    }

    private bool CanStartLiveCapture()
    {
      // Always true; whether settings are asked for is decided inside StartLiveCapture.
      return true;
    }

    /// <summary>
    /// Caliburn runs these results in order, each one waiting for the one before it. The settings
    /// dialog only appears when CanStartProfile is true, but the live tool is shown either way.
    /// Only after it finishes is CompletedProfileId checked.
    /// </summary>
    private IEnumerable<IResult> StartLiveCapture()
    {
      if (profilerService.CanStartProfile())
      {
        yield return Show.ScreenDialog<LiveSettingsViewModel>(new LiveSettingsViewModel(profilerService.ProfilerSettings));
      }

      var liveServiceVm = new LiveServiceViewModel(profilerService);
      yield return Show.Tool(liveServiceVm, 1);

      // A null or empty id means no profile was completed, so no archived view is opened.
      if (string.IsNullOrEmpty(liveServiceVm.CompletedProfileId))
      {
        yield break;
      }

      // Opens the completed profile by its id in an archived profile screen.
      yield return Show.Screen(new ArchivedProfileViewModel(profilerService, liveServiceVm.CompletedProfileId));
    }

    private IEnumerable<IResult> ShowAdcpManagementService()
    {
      // Uses the ADCP service rather than the profiler service, the same as CreateLayoutItem does.
      yield return Show.Tool<ManageAdcpServiceViewModel>(new ManageAdcpServiceViewModel(adcpService));
    }

    # endregion User Interface Functions
  }
}
