using System.Collections.Generic;
using ElleVo.Common.Interfaces;
using ElleVo.Framework.Framework;
using ElleVo.Waypoints.Events;
using Waypoint = ElleVo.Waypoints.Waypoint;

namespace ElleVo.Waypoints
{
    /// <summary>
    /// Supplies the category names a waypoint's category can be chosen from.
    /// </summary>
    public interface ICategoryProvider
    {
        IEnumerable<string> Categories { get; }
    }

    public interface IWaypointsProvider : IUniqueName, ICategoryProvider
    {
        /// <summary>
        /// A mutable list; changes to it should still go through the service's Add, Update and
        /// Remove so that the change event is raised.
        /// </summary>
        IList<Waypoint> Waypoints { get; }
        IFileSyncService FileSyncService { get; }
        /// <summary>
        /// Raised when the waypoint collection changes, so listeners can refresh.
        /// </summary>
        event System.EventHandler<WaypointCollectionChangedEventArgs> CollectionChanged;
    }

    /// <summary>
    /// Exposes the waypoint service API to the application
    /// </summary>
    public interface IWaypointService : IWaypointsProvider, IUniqueName, ICategoryProvider
    {
        /// <summary>
        /// Builds a waypoint with the given id but, going by the name, does not add it; pass it to
        /// Add to store it.
        /// </summary>
        Waypoint CreateWaypoint(System.Guid id);

        /// <summary>
        /// Check if an item of the specified type with the same name exists
        /// </summary>
        /// <param name="item">Item to check for</param>
        /// <returns>TRUE if such an existent item exists</returns>
        bool Exists(Waypoint item);

        /// <summary>
        /// Add a new item of the specified type to the service
        /// </summary>
        /// <param name="item">Item to add</param>
        /// <param name="shouldSave">Indicates whether the add should immediately be saved to file</param>
        void Add(Waypoint item, bool shouldSave = true);


        /// <summary>
        /// Update the specified item
        /// </summary>
        /// <param name="item">Item to update</param>
        /// <param name="shouldSave">Indicates whether the update should immediately be saved to file</param>
        void Update(Waypoint item, bool shouldSave = true);

        /// <summary>
        /// Remove an existing item with the specified type
        /// </summary>
        /// <param name="item">Item to remove</param>
        /// <param name="shouldSave">Indicates whether the remove should immediately be saved to file</param>
        void Remove(Waypoint item, bool shouldSave = true);

        void Load();

        void Unload();

        /// <summary>
        /// Writes the current waypoints to file, including changes made with shouldSave false.
        /// </summary>
        void Save();

        /// <summary>
        /// Passing true holds back automatic saves during batch edits; call Save afterwards.
        /// </summary>
        void SupressSaveChanges(bool suppressChanges);
    }


}
