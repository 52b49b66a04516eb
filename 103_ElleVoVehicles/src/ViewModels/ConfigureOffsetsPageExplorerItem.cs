/*
 * Shows a vehicle's offset locations as a folder node in the explorer tree, with one
 * OffsetLocationExplorerItem child for each entry in the vehicle's OffsetLocations. The node's own
 * page is a ConfigureOffsetsPageViewModel built by the factory passed to the base constructor. The
 * Vehicle setter fills the children and subscribes to OffsetAdded and OffsetRemoved, so later
 * additions and removals on the vehicle add or remove child nodes. Dispose sets Vehicle to null,
 * which detaches those handlers and disposes every child.
 */
using ElleVo.Common.Events;
using ElleVo.Modules.Explorer.Models;
using ElleVo.ResourceLibrary.Fonts;
using ElleVo.Vehicles.Models;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ElleVo.Vehicles.ViewModels
{
    public class ConfigureOffsetsPageExplorerItem : ExplorerItem
    {
        private Vehicle vehicle;
        /// <summary>
        /// The factory lambda captures the constructor argument itself, so the page always edits
        /// the vehicle given here.
        /// </summary>
        public ConfigureOffsetsPageExplorerItem(Vehicle vehicle) :base(LocalizedResources.Strings.StaticOffsetsPageTitle, () => new ConfigureOffsetsPageViewModel(vehicle, Framework.DialogButtons.OKCancel))
        {
            // Icon: SensorEye
            SymbolContent = IconTextBlock.GetIconTextBlock(IconSymbol.SensorEye);
            // Assigning through the property rather than the field runs the setter, which
            // subscribes to the vehicle and builds the child nodes; the field is still null here,
            // so only the attach branch runs.
            this.Vehicle = vehicle;
        }

        public Vehicle Vehicle
        {
            get => vehicle;
            private set
            {
                // Assigning the same vehicle again does nothing, so handlers are never subscribed
                // twice and children are never duplicated.
                if (vehicle != value)
                {
                    if (vehicle != null)
                    {
                        vehicle.OffsetAdded -= OnOffsetAdded;
                        vehicle.OffsetRemoved -= OnOffsetRemoved;
                        // Old children are disposed and removed before switching, so nodes from
                        // the previous vehicle never mix with nodes from the new one.
                        ClearOffsets();
                    }
                    vehicle = value;
                    if (vehicle != null)
                    {
                        vehicle.OffsetAdded += OnOffsetAdded;
                        vehicle.OffsetRemoved += OnOffsetRemoved;
                        AddAllOffsets(vehicle);
                    }
                }
            }
        }

        private void AddAllOffsets(Vehicle vehicle)
        {
            foreach (var offsetLocation in vehicle.OffsetLocations)
                AddOffset(offsetLocation);
        }

        private void ClearOffsets()
        {
            // Each child is disposed before the collection is cleared, which lets each
            // OffsetLocationExplorerItem unsubscribe from its OffsetLocation.
            foreach (var item in Children)
                item.Dispose();
            Children.Clear();
        }

        private void AddOffset(OffsetLocation offsetLocation)
        {
            Children.Add(new OffsetLocationExplorerItem(offsetLocation));
        }

        private void RemoveOffset(OffsetLocation offsetLocation)
        {
            // Where never returns null, so the null check below always passes; the lookup compares
            // OffsetLocation with ==, and only the first match is disposed and removed. An unknown
            // location is ignored.
            var items = Children.Where(s => s is OffsetLocationExplorerItem);
            if (items != null)
            {
                var item = items.FirstOrDefault(s => (s as OffsetLocationExplorerItem).OffsetLocation == offsetLocation);
                if (item != null)
                {
                    item.Dispose();
                    Children.Remove(item);
                }
            }
        }

        private void OnOffsetAdded(object sender, EventArgs<OffsetLocation> e)
        {
            AddOffset(e.Value);
        }

        private void OnOffsetRemoved(object sender, EventArgs<OffsetLocation> e)
        {
            RemoveOffset(e.Value);
        }

        public override void Dispose()
        {
            base.Dispose();
            // Setting Vehicle to null detaches both event handlers and disposes and clears all
            // offset children.
            Vehicle = null;
        }
    }

}
