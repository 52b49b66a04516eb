/*
 * Describes a change to a vehicle collection as event data: which Vehicle was affected and whether
 * it was updated, added or removed.
 */
#region Using Directives

using System;

#endregion

namespace ElleVo.Vehicles.Events
{
    public enum VehicleCollectionChangedEventType
    {
        Updated,
        Added,
        Removed
    }

    //---------------------------------------------------------
    public class VehicleCollectionChangedEventArgs : EventArgs
    {
        public VehicleCollectionChangedEventArgs(Vehicle vehicle, VehicleCollectionChangedEventType eventType)
        {
            Vehicle = vehicle;
            EventType = eventType;
        }

        /// <summary>
        /// Setters are protected, so only the constructor or a subclass assigns these.
        /// </summary>
        public Vehicle Vehicle { get; protected set; }

        public VehicleCollectionChangedEventType EventType { get; protected set; }
    }
}
