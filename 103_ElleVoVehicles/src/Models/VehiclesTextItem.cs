/*
 * Keeps one child group per vehicle in step with the vehicle service. The constructor adds the
 * vehicles already present, the CollectionChanged handler adds or removes groups afterwards, and
 * each vehicle's StateChanged event refreshes the offsets and data items inside that vehicle's
 * group. The dictionary of vehicle to group is the shared state through which add, remove and
 * refresh find a group, and OnCleanup undoes every subscription made here.
 */
using ElleVo.BigTextView.Models;
using ElleVo.Common.Time;
using ElleVo.Vehicles.Events;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace ElleVo.Vehicles.Models
{
    /// <summary>
    /// Text items of all vehicles: one group per vehicle holding its offsets and its additional data,
    /// refreshed whenever the vehicle's state changes.
    /// </summary>
    internal class VehiclesTextItem : TextItem
    {
        private readonly IVehicleService vehicleService;
        /// <summary>
        /// Maps each vehicle to its group; this guards against adding a vehicle twice and lets
        /// removal and state refresh find the group.
        /// </summary>
        private readonly Dictionary<Vehicle, TextItem> vehicleItems = new Dictionary<Vehicle, TextItem>();

        public VehiclesTextItem(IVehicleService vehicleService) : base(vehicleService)
        {
            if (vehicleService == null)
                throw new ArgumentNullException();
            this.vehicleService = vehicleService;
            // ToList copies the current vehicles before they are added one by one.
            foreach (var vehicle in vehicleService.Vehicles.ToList())
                AddVehicle(vehicle);
            // Subscribed only after the existing vehicles have been added; OnCleanup unsubscribes.
            vehicleService.CollectionChanged += OnCollectionChanged;
        }

        /// <summary>
        /// Groups come out ordered by name, e.g. groups named "B" and "A" are listed as "A" then
        /// "B".
        /// </summary>
        public override IEnumerable<TextItem> SortedChildren => Children.OrderBy(s => s.Name);

        private void OnCollectionChanged(object sender, VehicleCollectionChangedEventArgs e)
        {
            // Events without a vehicle are ignored; event types other than Added and Removed pass
            // through both branches with no effect.
            if (e.Vehicle == null)
                return;
            // A failure while adding or removing is written to the trace with the vehicle's name
            // and is not rethrown to the service that raised the event.
            try
            {
                if (e.EventType == VehicleCollectionChangedEventType.Added)
                    AddVehicle(e.Vehicle);
                else if (e.EventType == VehicleCollectionChangedEventType.Removed)
                    RemoveVehicle(e.Vehicle);
            }
            catch (Exception)
            {
                Trace.WriteLine($"Failed to update vehicle text items: {e.Vehicle.Name}");
            }
        }

        private void AddVehicle(Vehicle vehicle)
        {
            // A vehicle that is already held is skipped, so a repeated Added event neither adds a
            // second group nor subscribes twice.
            if (vehicleItems.ContainsKey(vehicle))
                return;
            var item = new TextItem(vehicle);
            item.AddItem(new VehicleOffsetsTextItem(vehicle));
            item.AddItem(new VehicleDataTextItem(vehicle));
            vehicleItems.Add(vehicle, item);
            // One subscription per held vehicle; RemoveVehicle is the only place that undoes it.
            vehicle.StateChanged += OnVehicleStateChanged;
            AddItem(item);
        }

        private void RemoveVehicle(Vehicle vehicle)
        {
            // A vehicle that was never added is ignored.
            if (!vehicleItems.TryGetValue(vehicle, out var item))
                return;
            vehicle.StateChanged -= OnVehicleStateChanged;
            vehicleItems.Remove(vehicle);
            RemoveItem(item);
            // The group is cleaned up only after it has left the dictionary and the children.
            item.Cleanup();
        }

        private void OnVehicleStateChanged(object sender, EventArgs e)
        {
            // Only groups that are still held are refreshed, so a late event from a removed
            // vehicle finds no entry and does nothing; data items are stamped with the current
            // system time.
            if (sender is Vehicle vehicle && vehicleItems.TryGetValue(vehicle, out var item))
            {
                foreach (var offsets in item.Children.OfType<VehicleOffsetsTextItem>())
                    offsets.UpdateData();
                foreach (var data in item.Children.OfType<VehicleDataTextItem>())
                    data.UpdateData(TimeController.SystemNow);
            }
        }

        protected override void OnCleanup()
        {
            vehicleService.CollectionChanged -= OnCollectionChanged;
            // The keys are copied because RemoveVehicle changes the dictionary while the loop
            // runs.
            foreach (var vehicle in vehicleItems.Keys.ToList())
                RemoveVehicle(vehicle);
        }
    }
}
