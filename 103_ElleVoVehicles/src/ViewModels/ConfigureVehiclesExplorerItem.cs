/*
 * Keeps the top-level Vehicles node of the explorer in step with an IVehicleService, with one
 * ConfigureVehicleExplorerItem child per vehicle. Its own page is a ConfigureVehiclesViewModel for
 * the same service. Setting VehicleService fills the children sorted by name and subscribes to
 * CollectionChanged and ConfigChanged. Added and removed vehicles add or remove single children. A
 * configuration change re-sorts the existing children by display name on the UI dispatcher.
 * Dispose sets the service to null, which unsubscribes and disposes every child.
 */
using ElleVo.ResourceLibrary.Fonts;
using ElleVo.Vehicles.Events;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace ElleVo.Vehicles.ViewModels
{
    public class ConfigureVehiclesExplorerItem : Modules.Explorer.Models.ExplorerItem
    {
        private IVehicleService vehicleService;
        public ConfigureVehiclesExplorerItem(IVehicleService vehicleService) : base(LocalizedResources.Strings.Vehicles, () => new ConfigureVehiclesViewModel(vehicleService))
        {
            VehicleService = vehicleService;
            SymbolContent = IconTextBlock.GetIconTextBlock(IconSymbol.Car);
        }

        public IVehicleService VehicleService
        {
            get => vehicleService;
            // Unlike the other explorer items, this setter is public, so the service can be
            // swapped; each swap tears down all old children first.
            set
            {
                if (value != vehicleService)
                {
                    if (vehicleService != null)
                    {
                        vehicleService.CollectionChanged -= OnVehicleCollectionChanged;
                        vehicleService.ConfigChanged -= OnConfigChanged;
                        ClearAllVehicles();
                    }
                    vehicleService = value;
                    if (vehicleService != null)
                    {
                        // Children start sorted by name, but AddVehicle appends later vehicles at
                        // the end; the order is only restored when the service raises
                        // ConfigChanged.
                        AddAllVehicles(vehicleService.Vehicles.OrderBy(s => s.Name).ToList());
                        vehicleService.CollectionChanged += OnVehicleCollectionChanged;
                        vehicleService.ConfigChanged += OnConfigChanged;
                    }
                }
            }
        }

        /// <summary>
        /// The children are copied on the calling thread. Dispatcher.Invoke then runs synchronously
        /// on the UI thread, clears the list and re-adds the same item objects ordered by
        /// DisplayName, so nothing is disposed or rebuilt. For example, children "Tug", "Barge"
        /// become "Barge", "Tug".
        /// </summary>
        private void OnConfigChanged(object sender, EventArgs e)
        {
            var tempChildren = Children.ToArray();
            Application.Current.Dispatcher.Invoke(new Action(delegate
            {
                Children.Clear();
                Children.AddRange(tempChildren.OrderBy(s => s.DisplayName));
            }));
        }

        private void AddAllVehicles(IList<Vehicle> vehicles)
        {
            foreach (var vehicle in vehicles)
                AddVehicle(vehicle);
        }

        private void ClearAllVehicles()
        {
            foreach (var item in Children)
            {
                // A selected item is deselected before it is disposed, so the tree's selection
                // does not keep pointing at a dead node.
                if (item.IsSelected)
                {
                    item.IsSelected = false;
                }
                item.Dispose();
            }
            Children.Clear();
        }

        private void AddVehicle(Vehicle vehicle)
        {
            Children.Add(new ConfigureVehicleExplorerItem(vehicle));
        }

        private void RemoveVehicle(Vehicle vehicle)
        {
            var items = Children.Where(s => s is ConfigureVehicleExplorerItem);
            // Count() enumerates the filtered sequence once only to check that it is not empty; a
            // vehicle with no matching child leaves the children unchanged.
            if (items.Count() > 0)
            {
                var item = items.Where(s => (s as ConfigureVehicleExplorerItem).Vehicle == vehicle).FirstOrDefault();
                if (item != null)
                {
                    item.Dispose();
                    Children.Remove(item);
                }
            }
        }

        private void OnVehicleCollectionChanged(object sender, VehicleCollectionChangedEventArgs e)
        {
            // Only Added and Removed are handled; any other event type is ignored.
            if (e.EventType == VehicleCollectionChangedEventType.Added)
                AddVehicle(e.Vehicle);
            else if (e.EventType == VehicleCollectionChangedEventType.Removed)
                RemoveVehicle(e.Vehicle);
        }

        public override void Dispose()
        {
            base.Dispose();
            // Setting VehicleService to null unsubscribes both handlers and deselects, disposes
            // and clears every vehicle node.
            VehicleService = null;
        }
    }
}
