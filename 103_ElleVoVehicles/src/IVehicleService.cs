#region Using Directives

using System;

using ElleVo.Common.Interfaces;

#endregion

namespace ElleVo.Vehicles
{
    /// <summary>
    /// Adds the editing, load and unload lifecycle and persistence to the read-only provider.
    /// </summary>
    public interface IVehicleService : IVehicleProvider, IUniqueName, ILoadable
    {
        bool CanAddRealtimeVehicle();

        bool HasRemoteTelemetryVehicles();

        /// <summary>
        /// With shouldSave set to false, the change is not persisted immediately; call Save
        /// afterwards to store a batch.
        /// </summary>
        void Add(Vehicle item, bool shouldSave = true);

        void Remove(Vehicle item, bool shouldSave = true);

        /// <summary>
        /// Unloads the vehicle before removing it, so Unload runs while the item is still present.
        /// </summary>
        void UnloadAndRemove(Vehicle item, bool shouldSave = true);

        /// <summary>
        /// Loads the vehicle and then adds it; shouldSave behaves as it does in Add.
        /// </summary>
        void LoadAndAdd(Vehicle item, bool shouldSave = true);

        /// <summary>
        ///     Add an item to this instance. This function must be called before Uload.
        ///     Call OnLoaded before exiting this function.
        /// </summary>
        void Load(Vehicle item);

        /// <summary>
        ///     Call this function before exiting Load to ensure the Loaded event gets
        ///     raised.
        /// </summary>
        void OnLoaded(Vehicle item);

        /// <summary>
        ///     Remove the specified item from this instance.
        /// </summary>
        void Unload(Vehicle item);

        /// <summary>
        ///     Call this function before exiting Unload to ensure the Unloaded event gets
        ///     raised.
        /// </summary>
        void OnUnloaded(Vehicle item);

        void Save();

        event EventHandler<EventArgs> ConfigChanged;
    }
}
