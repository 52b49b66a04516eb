/*
 * Wraps a RegionConfig in a bindable view model, and the Create factory picks the concrete kind
 * from the config's geometry source. The shared base edits the name, enabled flag and buffer
 * distance directly on the config and raises a notification only when a value differs. Each
 * subclass maps its own picker onto the config: a static geometry string plus a CRS code, or a
 * Guid naming a guidance body, a network-shared calculation or a 3D line. Edits land in the config
 * at once, and each subclass gives a SourceString summary of its choice.
 */
using ElleVo.Common;
using ElleVo.Common.Units;
using ElleVo.Guidance.Calculations;
using ElleVo.Guidance.Models;
using System;
using Caliburn.Micro;
using System.Collections.Generic;
using Length = ElleVo.Common.Units.Length;
using ElleVo.Geodetics;
using ElleVo.WatchRegions.Models;
using ElleVo.NavViewCore.Guidance;
using ElleVo.Framework;
using ElleVo.Common.Interfaces;
using System.Linq;

namespace ElleVo.WatchRegions.ViewModels
{
  internal abstract class RegionConfigViewModel : PropertyChangedBase
  {
    protected RegionConfigViewModel(RegionConfig config) => Config = config;

    /// <summary>
    /// Any GeometrySource value other than the four handled ones throws NotImplementedException, so
    /// a new enum member needs a matching case here.
    /// </summary>
    public static RegionConfigViewModel Create(RegionConfig config, IGuidanceObjectService guidanceObjectService, IGuidanceServiceEx guidanceService)
    {
      switch (config.GeometrySource)
      {
        case GeometrySource.Static:
          return new StaticRegionConfigViewModel(config);
        case GeometrySource.Body:
          return new GuidanceBodyRegionConfigViewModel(config, guidanceObjectService);
        case GeometrySource.Guidance:
          return new GuidanceCalculationRegionConfigViewModel(config, guidanceService);
        case GeometrySource.Line:
          return new Guidance3DLineRegionConfigViewModel(config, guidanceObjectService);
        default:
          throw new NotImplementedException();
      }
    }

    public RegionConfig Config { get; }

    public string Name
    {
      get => Config.Name;
      set
      {
        if (Config.Name == value)
          return;
        Config.Name = value;
        this.NotifyOfPropertyChange("Name");
      }
    }

    public bool IsEnabled
    {
      get => Config.IsEnabled;
      set
      {
        if (Config.IsEnabled == value)
          return;
        Config.IsEnabled = value;
        this.NotifyOfPropertyChange("IsEnabled");
      }
    }

    public Length BufferDistance
    {
      get => Config.BufferDistance;
      set
      {
        if (Config.BufferDistance == value)
          return;
        Config.BufferDistance = value;
        this.NotifyOfPropertyChange("BufferDistance");
      }
    }

    public abstract string SourceString { get; }
  }

  internal class StaticRegionConfigViewModel : RegionConfigViewModel
  {
    private IHorizontalCrs horizontalCrs;
    private string geometry;

    public StaticRegionConfigViewModel(RegionConfig config)
      : base(config)
    {
      // The CRS list is copied from the geodesy singleton at construction, and the stored EPSG
      // code is matched against it; if no system has that code, the selection starts as null.
      AvailableCRSs = new BindableCollection<IHorizontalCrs>(Geodesy.Instance.HorizontalSystems);
      var epsgCrsId = Config.EpsgCrsId;
      horizontalCrs = AvailableCRSs.FirstOrDefault<IHorizontalCrs>(i => i.CrsCode == epsgCrsId);
      geometry = Config.Geometry;
    }

    public BindableCollection<IHorizontalCrs> AvailableCRSs { get; }

    public IHorizontalCrs HorizontalCrs
    {
      get => horizontalCrs;
      set
      {
        if (value == horizontalCrs)
          return;
        horizontalCrs = value;
        // Clearing the selection stores -1 as the EPSG code rather than keeping the previous one.
        Config.EpsgCrsId = horizontalCrs?.CrsCode ?? -1;
        this.NotifyOfPropertyChange("HorizontalCrs");
      }
    }

    public string Geometry
    {
      // While SecurityViewModel.HidePosition is set, the view sees a placeholder instead of the
      // coordinates, and the setter ignores writes so the placeholder is never saved into the
      // config.
      get => SecurityViewModel.HidePosition ? SecurityViewModel.HiddenPositionDisplayString : geometry;
      set
      {
        if (geometry == value || SecurityViewModel.HidePosition)
          return;
        geometry = value;
        Config.Geometry = value;
        this.NotifyOfPropertyChange("Geometry");
      }
    }

    /// <summary>
    /// Reads through the Geometry getter, so the summary is masked too when positions are hidden; a
    /// null CRS leaves the parentheses empty, as in '&lt;geometry&gt; ()'.
    /// </summary>
    public override string SourceString => string.Format("{0} ({1})", Geometry, HorizontalCrs?.CrsCode);
  }

  internal class GuidanceBodyRegionConfigViewModel : RegionConfigViewModel
  {
    private IGuidanceObjectService guidanceObjectService;
    private IGuidanceObject selectedItem;

    public GuidanceBodyRegionConfigViewModel(RegionConfig config, IGuidanceObjectService guidanceObjectService)
      : base(config)
    {
      this.guidanceObjectService = guidanceObjectService;
      var calcId = config.DataSourceId;
      // Assigning through the setter writes the found id back to Config, so with no match
      // DataSourceId becomes Guid.Empty. The search covers all items, not just bodies, so a
      // non-body with that id is still selected.
      SelectedItem = this.guidanceObjectService.AllItems.FirstOrDefault<IGuidanceObject>(s => s.Id == calcId);
    }

    /// <summary>
    /// Filtered again on each read, so only IGuidanceBody objects from the service's current items
    /// are offered.
    /// </summary>
    public IEnumerable<IGuidanceObject> AvailableItems => this.guidanceObjectService.AllItems.Where<IGuidanceObject>(i => i is IGuidanceBody);

    public IGuidanceObject SelectedItem
    {
      get => selectedItem;
      set
      {
        // No equality check here, unlike the base properties, so every assignment notifies and
        // rewrites DataSourceId.
        selectedItem = value;
        Config.DataSourceId = value?.Id ?? Guid.Empty;
        this.NotifyOfPropertyChange("SelectedItem");
      }
    }

    private string none => "None";


    public override string SourceString => "Guidance Body: " + (SelectedItem?.Path ?? none);

  }
  internal class GuidanceCalculationRegionConfigViewModel : RegionConfigViewModel
  {
    private IUniqueName selectedCalculation;


    public GuidanceCalculationRegionConfigViewModel(RegionConfig config, IGuidanceServiceEx guidanceCalcService)
      : base(config)
    {
      GuidanceCalculations = new BindableCollection<IUniqueName>();
      // Only network-shared calculations are offered, and the list is a snapshot taken here that
      // does not follow later changes in the service.
      foreach ( var g in guidanceCalcService.Items.Where(s => s.IsNetworkShared))
        GuidanceCalculations.Add(g);

      var calcId = config.DataSourceId;
      // A saved id for a calculation that is no longer shared finds no match, and the setter then
      // resets DataSourceId to Guid.Empty.
      SelectedCalculation = GuidanceCalculations.FirstOrDefault<IUniqueName>(s => s.Id == calcId);
    }

    public BindableCollection<IUniqueName> GuidanceCalculations { get; }

    public IUniqueName SelectedCalculation
    {
      get => selectedCalculation;
      set
      {
        selectedCalculation = value;
        Config.DataSourceId = value?.Id ?? Guid.Empty;
        this.NotifyOfPropertyChange("SelectedCalculation");
      }
    }

    /// <summary>
    /// With no selection this reads just 'Calc: ', because concatenating null adds nothing.
    /// </summary>
    public override string SourceString => "Calc: " + SelectedCalculation?.Name;

  }

  internal class Guidance3DLineRegionConfigViewModel : RegionConfigViewModel
  {
    private IGuidanceObjectService guidanceObjectService;
    private IGuidanceObject selectedItem;

    public Guidance3DLineRegionConfigViewModel(RegionConfig config, IGuidanceObjectService guidanceBodyService)
      : base(config)
    {
      guidanceObjectService = guidanceBodyService;
      var calcId = Config.DataSourceId;
      // As in the body variant, the setter writes the found id back and falls back to Guid.Empty
      // when nothing matches.
      SelectedItem = guidanceObjectService.AllItems.FirstOrDefault<IGuidanceObject>(s => s.Id == calcId);
    }

    public IEnumerable<IGuidanceObject> AvailableItems => guidanceObjectService.AllItems.Where<IGuidanceObject>(i => i is Guidance3DLine);

    public IGuidanceObject SelectedItem
    {
      get => selectedItem;
      set
      {
        selectedItem = value;
        Config.DataSourceId = value?.Id ?? Guid.Empty;
        this.NotifyOfPropertyChange("SelectedItem");
      }
    }

    /// <summary>
    /// There is no 'None' fallback here, so an empty selection shows 'Line: '.
    /// </summary>
    public override string SourceString => "Line: " + SelectedItem?.Path;

  }
}
