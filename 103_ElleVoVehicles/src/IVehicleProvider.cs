/*
 * Exposes a list of vehicles with their settings and file sync service, lookup by predicate, a
 * yes/no check for drawing an AIS target by mmsi, and a CollectionChanged event.
 */
#region Using Directives

using System.Collections.Generic;

using ElleVo.Common.Interfaces;
using ElleVo.Framework.Framework;
using ElleVo.Vehicles.Events;
using ElleVo.Vehicles.Models;

#endregion

namespace ElleVo.Vehicles
{
    public interface IVehicleProvider
    {
        IList<Vehicle> Vehicles { get; }

        VehicleServiceSettings Settings { get; }

        IFileSyncService FileSyncService { get; }

        Vehicle FindVehicle(System.Predicate<Vehicle> match);

        bool DrawThisAisTarget(uint mmsi);

        event System.EventHandler<VehicleCollectionChangedEventArgs> CollectionChanged;
    }
}
