/*
 * Adds waypoint creation to every 3D map, both the maps present at construction and those added
 * later. It keeps one WaypointsMap3DViewModel per map to draw that map's waypoints. AddMap
 * registers a waypoint entry on the map's measurement tool and builds the per-map model;
 * OnMapRemoved disposes of that model and drops it. The menu entry and CreateWaypointCommand both
 * lead to CreateWaypoint. CreateWaypoint opens an OK/Cancel dialog for each picked point and adds
 * the waypoint to the service only when the user confirms.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Caliburn.Micro;
using ElleVo.Common;
using ElleVo.Common.Commands;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Time;
using ElleVo.Framework;
using ElleVo.Geodetics.Extensions;
using ElleVo.Maps3D;
using ElleVo.Maps3D.Models;
using ElleVo.Maps3D.Tools;
using ElleVo.Modules.Menu.Models;
using ElleVo.Waypoints.LocalizedResources;

namespace ElleVo.Waypoints.ViewModels;

public class WaypointsMap3DCollectionViewModel : ElleVo.Maps3D.ViewModels.Map3DCollectionViewModel
{
    private readonly IWaypointService waypointService;
    /// <summary>
    /// Holds one entry per map that AddMap handled without error; OnMapRemoved removes entries by
    /// matching Map3D with ==.
    /// </summary>
    private readonly List<WaypointsMap3DViewModel> mapModels;

    public WaypointsMap3DCollectionViewModel(IWaypointService waypointService)
    {
        this.waypointService = waypointService;
        mapModels = [];

        foreach (var map in Map3DCollection.Instance)
        {
            AddMap(map);
        }
    }

    protected override void OnMapAdded(Map3D map3D)
    {
        AddMap(map3D);
    }

    protected override void OnMapRemoved(Map3D map3D)
    {
        var model = mapModels.FirstOrDefault(i => i.Map3D == map3D);
        if (model != null)
        {
            model.Dispose();
            mapModels.Remove(model);
        }
    }

    /// <summary>
    /// Any exception is swallowed, so one failing map does not stop the others. A map without a
    /// MeasurementTool still gets its model. If registration or model creation throws, that map is
    /// left without a model.
    /// </summary>
    private void AddMap(Map3D map3D)
    {
        try
        {
            var tool = map3D.ToolsLayer.Tools.OfType<MeasurementTool>().FirstOrDefault();
            tool?.RegisterMenuItem(new MenuItem<IEnumerable<Projected3D>>(Strings.Waypoint,
                MenuItemCreateWaypoint));

            var model = new WaypointsMap3DViewModel(map3D, waypointService);
            mapModels.Add(model);
        }
        catch
        {
            // ignored
        }
    }

    private IEnumerable<MenuItem<IEnumerable<Projected3D>>> MenuItem
    {
        get
        {
            return
            [
                new MenuItem<IEnumerable<Projected3D>>(Strings.Waypoint,
                    MenuItemCreateWaypoint)
            ];
        }
    }

    /// <summary>
    /// Deferred: CreateWaypoint runs only when the returned result is executed, not when this
    /// sequence is built.
    /// </summary>
    private IEnumerable<IResult> MenuItemCreateWaypoint(IEnumerable<Projected3D> items)
    {
        yield return new ElleVo.Framework.Results.LambdaResult(_ => CreateWaypoint(items));
    }

    private IEnumerable<WPFMenuItem> MapMenu
    {
        get
        {
            yield return new WPFMenuItem(Strings.Waypoints) { 
                Command = CreateWaypointCommand, 
                ToolTip = Strings.CreateWaypointToolTip };
        }
    }



    private ICommand createWaypointCommand;
    /// <summary>
    /// Built once on first read and reused; the predicate always allows execution.
    /// </summary>
    public ICommand CreateWaypointCommand
    {
        get
        {
            return createWaypointCommand ??=
                new DelegateCommand<IEnumerable<Projected3D>>(
                    CreateWaypoint,
                    param => true);
        }
    }

    /// <summary>
    /// Each point gets its own dialog in turn, so cancelling one does not stop the rest. The view
    /// model is saved before Add, so the service receives the waypoint only after the dialog's
    /// edits are saved.
    /// </summary>
    private void CreateWaypoint(IEnumerable<Projected3D> items)
    {
        if (items.Any())
        {
            foreach (var item in items)
            {
                var wp = new Waypoint(waypointService.FileSyncService)
                {
                    Name = DateTime.Now.ToDateTimeUserString(),
                    Geographic2D = item.Projected2D.ToGeographic2D(),
                    Elevation = item.Depth.Inverse(),
                    Active = true
                };
                var viewModel = new WaypointViewModel(wp, waypointService)
                {
                    DialogButtons = DialogButtons.OKCancel
                };

                if (DialogHelper.ShowDialog(viewModel) == true)
                {
                    viewModel.SaveChanges();
                    waypointService.Add(wp, true);
                }
            }
        }
    }
}
