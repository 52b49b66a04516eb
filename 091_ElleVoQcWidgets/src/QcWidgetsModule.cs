/*
 * MEF-exported module that sets up quality-control widgets. Load first runs the base load, then
 * copies buffer bounds in seconds from application local storage into the static
 * QcObservationMonitor durations. Initialize then adds four buttons to a ribbon group on the View
 * tab. Each button's command runs an iterator that yields a single Show.Tool result, which opens
 * the matching widget tool.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Diagnostics;

using Caliburn.Micro;

using ElleVo.Common.Charts;
using ElleVo.Framework;
using ElleVo.Framework.LocalStorage;
using ElleVo.Framework.Results;
using ElleVo.QcWidgets.Models;
using ElleVo.QcWidgets.ViewModels;
using ElleVo.ResourceLibrary.Fonts;

namespace ElleVo.QcWidgets
{
  using ElleVo.Modules.Ribbon.Models;

  using GroupData = ElleVo.Modules.Ribbon.Models.GroupData;

  /// <summary>
  /// The IModule export lets the framework discover this module through MEF.
  /// </summary>
  [Export(typeof (IModule))]
  [ModuleMetadata(50, null)]
  public class QcWidgetsModule : ModuleBase
  {
    private QcWidgetsModule()
    {
    }

    public override void Load()
    {
      base.Load();

      // Base Load runs before the stored buffer bounds are applied.
      LoadLocalStorageTimeSeriesConstraints();
    }

    private void LoadLocalStorageTimeSeriesConstraints()
    {
      try
      {
        // The catch covers a failed IoC lookup and any failure inside Load(storage). It only
        // writes a trace line, so the monitor keeps whatever durations it already had.
        var storage = IoC.Get<ILocalStorageProvider>()
                         .ApplicationLocalStorage;

        if (storage != null)
          Load(storage);
      }
      catch (Exception)
      {
        Trace.WriteLine("Error loading local storage map settings.");
      }
    }

    /// <summary>
    /// Refreshes the storage before reading so the values are current. A missing or unreadable
    /// entry falls back to 1 s for the minimum and 3600 s (one hour) for the maximum. A stored 30
    /// becomes TimeSpan 00:00:30.
    /// </summary>
    public void Load(LocalStorage localStorage)
    {
      localStorage.Load();

      var min = localStorage.ReadValue<int>("MinBuffer", 1);
      var max = localStorage.ReadValue<int>("MaxBuffer", 3600);

      QcObservationMonitor.MinBufferDuration = TimeSpan.FromSeconds(min);
      QcObservationMonitor.MaxBufferDuration = TimeSpan.FromSeconds(max);
    }

    public override void Initialize()
    {
      // Create ribbon menu entry under View tab.
      if (Ribbon != null)
      {
        // Reuses the group if it already exists under View, otherwise creates it, so calling
        // Initialize again finds the same group.
        GroupData group = Ribbon.FindOrCreateGroup(ElleVo.Framework.LocalizedResources.Strings.View, LocalizedResources.Strings.QcWidgets, 0);

        // Buttons appear in the group in the order they are added here.
        group.ControlDataCollection.Add(
          new ButtonData
          {
            Label        = LocalizedResources.Strings.Position,
            Command      = new DelegateResultCommand(ShowPositionWidget, CanViewPositionWidget),
            SmallImageSource = new IconGraph2().GetImageSource(),
            ToolTipTitle = LocalizedResources.Strings.Position,
            ToolTipDescription = LocalizedResources.Strings.PositionToolTip,
            ToolTipImageSource = new IconGraph2().GetImageSource(),
            KeyTip = "PW"
          }
          );

        // The Time Series label opens the scalar widget, and its tooltip uses the Scalar strings.
        group.ControlDataCollection.Add(
          new ButtonData
          {
            Label        = LocalizedResources.Strings.TimeSeries,
            Command      = new DelegateResultCommand(ShowScalarWidget, CanViewPositionWidget),
            SmallImageSource = new IconGraph2().GetImageSource(),
            ToolTipTitle = LocalizedResources.Strings.Scalar,
            ToolTipDescription = LocalizedResources.Strings.ScalarToolTip,
            ToolTipImageSource = new IconGraph2().GetImageSource(),
            KeyTip = "HW"
          }
          );

        group.ControlDataCollection.Add(
          new ButtonData
          {
            Label        = LocalizedResources.Strings.BarChart,
            Command      = new DelegateResultCommand(ShowBarChartWidget, CanViewPositionWidget),
            SmallImageSource = new IconGraph2().GetImageSource(),
            ToolTipTitle = LocalizedResources.Strings.BarChart,
            ToolTipDescription = LocalizedResources.Strings.BarChartToolTip,
            ToolTipImageSource = new IconRelativeElevation().GetImageSource(),
            KeyTip = "BW"
          }
          );

        // Gets no can-execute delegate, unlike the three buttons above, which share
        // CanViewPositionWidget.
        group.ControlDataCollection.Add(
          new ButtonData
          {
            Label        = LocalizedResources.Strings.InclinationWidget,
            Command      = new DelegateResultCommand(ShowInclinationWidget, null),
            SmallImageSource = new IconGraph2().GetImageSource(),
            ToolTipTitle = LocalizedResources.Strings.InclinationWidget,
            ToolTipDescription = LocalizedResources.Strings.InclinationWidgetToolTip,
            ToolTipImageSource = new IconRelativeElevation().GetImageSource(),
            KeyTip = "I"
          }
          );
      }
    }

    /// <summary>
    /// A new view model instance is created on each click, so every click gets a fresh tool.
    /// </summary>
    private static IEnumerable<IResult> ShowPositionWidget()
    {
      yield return Show.Tool<PositionWidgetToolViewModel>(new PositionWidgetToolViewModel());
    }

    private static IEnumerable<IResult> ShowScalarWidget()
    {
      yield return Show.Tool<ScalarWidgetToolViewModel>(new ScalarWidgetToolViewModel());
    }

    private static IEnumerable<IResult> ShowBarChartWidget()
    {
      yield return Show.Tool<BarChartWidgetToolViewModel>(new BarChartWidgetToolViewModel());
    }

    private IEnumerable<IResult> ShowInclinationWidget()
    {
      // Unlike the others, passes only the type and constructs no instance here.
      yield return Show.Tool<InclinationMonitorViewModel>();
    }

    /// <summary>
    /// Always returns true, so the three buttons that share it are always executable.
    /// </summary>
    private bool CanViewPositionWidget()
    {
      return true;
    }
  }
}
