/*
 * Draws one WaypointMap3DViewModel per waypoint on a "Waypoints" layer of a single 3D map and
 * tracks them by waypoint Id. The constructor creates the layer, loads the current waypoints in
 * name order, and then subscribes to the service. Later additions and removals are queued on the
 * dispatcher of the thread that raises the event. Dispose detaches the handler, so the service
 * stops calling into this instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Threading;
using ElleVo.Maps3D.Models;
using ElleVo.Waypoints.Events;

namespace ElleVo.Waypoints.ViewModels;

public class WaypointsMap3DViewModel : IDisposable
{

    private readonly IWaypointService waypointService;
    private readonly LayerControl layer;
    private Dictionary<Guid, WaypointMap3DViewModel> vmDictionary;



    public WaypointsMap3DViewModel(Map3D map3D, IWaypointService waypointService)
    {
        this.Map3D = map3D;
        this.waypointService = waypointService;

        layer = map3D.CreateLayer("Waypoints");
        vmDictionary = new Dictionary<Guid, WaypointMap3DViewModel>();

        LoadWaypoints();

        this.waypointService.CollectionChanged += OnWaypointCollectionChanged;
    }

    public Map3D Map3D { get; }

    /// <summary>
    /// The Id check for an addition runs at once, but the add and the removal themselves run later
    /// on the dispatcher. A removal for an Id not in the dictionary is ignored. Every exception
    /// here is swallowed.
    /// </summary>
    private void OnWaypointCollectionChanged(object? sender, WaypointCollectionChangedEventArgs e)
    {
        try
        {
            if (e is WaypointRemovedEventArgs)
            {
                var wp = e.Waypoint;

                if (wp != null)
                {
                    Dispatcher.CurrentDispatcher.BeginInvoke(new Action(() =>
                    {
                        if (vmDictionary.TryGetValue(wp.Id, out var waypointMap3DViewModel))
                        {
                            waypointMap3DViewModel.Dispose();
                            vmDictionary.Remove(wp.Id);
                        }
                    }));
                }
            }
            else if (e is WaypointAddedEventArgs)
            {
                var wp = e.Waypoint;

                if (wp != null)
                {
                    if (vmDictionary.ContainsKey(wp.Id))
                        return;

                    Dispatcher.CurrentDispatcher.BeginInvoke(new Action(() => { LoadWaypoint(wp); }));
                }
            }
        }
        catch
        {
            // ignored
        }
    }

    /// <summary>
    /// Loading in name order means the view models are built, and added to the layer, in that
    /// order.
    /// </summary>
    private void LoadWaypoints()
    {
        // Render all the waypoints.
        foreach (var wp in waypointService.Waypoints.OrderBy(s => s.Name))
        {
            LoadWaypoint(wp);
        }
    }

    /// <summary>
    /// A duplicate Id makes Dictionary.Add throw after the view model has been built. The catch
    /// absorbs the exception and the first entry stays in the dictionary.
    /// </summary>
    public void LoadWaypoint(Waypoint waypoint)
    {
        try
        {
            var viewModel = new WaypointMap3DViewModel(layer, waypoint);
            vmDictionary.Add(waypoint.Id, viewModel);
        }
        catch (Exception)
        {
            // ignored
        }
    }

    public void Dispose()
    {

        waypointService.CollectionChanged -= OnWaypointCollectionChanged;
    }
}
