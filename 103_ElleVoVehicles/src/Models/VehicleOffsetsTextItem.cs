/*
 * Groups one text item per offset location of a vehicle, listed sorted by name. The items are kept
 * in step with the vehicle's OffsetAdded and OffsetRemoved events. UpdateData forwards to each
 * offset item, and OnCleanup detaches both handlers.
 */
using ElleVo.BigTextView.Models;
using ElleVo.Common.Events;
using System;
using System.Collections.Generic;
using System.Linq;
using ElleVo.Common.Helpers;

namespace ElleVo.Vehicles.Models
{
    internal class VehicleOffsetsTextItem : TextItem
    {
        #region Private variables

        private readonly Vehicle vehicle;

        #endregion
        #region Constructors


        public VehicleOffsetsTextItem(Vehicle vehicle) : base(UniqueName.CreateForNamespace(vehicle.Id,"Offsets"))
        {
            if(vehicle is null)
            {
                throw new ArgumentNullException();
            }

            this.vehicle = vehicle;

            // Existing offsets are added before subscribing; these keep the default StaleAge,
            // while later additions copy this item's StaleAge.
            foreach (var offset in vehicle.OffsetLocations)
            {
                var offsetTextItem = new OffsetTextItem(offset);
                AddItem(offsetTextItem);
            }

            vehicle.OffsetAdded += OnVehicleOffsetAdded;

            vehicle.OffsetRemoved+= OnVehicleOffsetRemoved;

        }

        public override IEnumerable<TextItem> SortedChildren => Children.OrderBy(s=>s.Name);

        #endregion
        #region Private Methods

        private void OnVehicleOffsetAdded(object sender, EventArgs<OffsetLocation> e)
        {
            if (e.Value is null)
            {
                return;
            }

            try
            {
                AddItem(new OffsetTextItem(e.Value) { StaleAge = StaleAge });
            }
            catch (Exception)
            {
                System.Diagnostics.Trace.WriteLine($"Failed to added offset text item: {e.Value.Name}");
            }

        }

        private void OnVehicleOffsetRemoved(object sender, EventArgs<OffsetLocation> e)
        {
            if (e.Value is null)
            {
                return;
            }

            try
            {
                // Matched by reference to the removed offset; an offset with no item is ignored.
                var item = Children.OfType<OffsetTextItem>().FirstOrDefault(i => i.Offset == e.Value);
                if (item is not null)
                {
                    RemoveItem(item);
                    // Removed from the children first, then cleaned up.
                    item.Cleanup();
                }
            }
            catch (Exception)
            {
                System.Diagnostics.Trace.WriteLine($"Failed to added offset text item: {e.Value.Name}");
            }

        }

        public void UpdateData()
        {
            // Lazy query over Children, evaluated by the loop below.
            var offsets = Children.OfType<OffsetTextItem>();

            foreach (var offset in offsets)
            {
                offset.UpdateData();
            }

        }

        protected override void OnCleanup()
        {
            vehicle.OffsetAdded -= OnVehicleOffsetAdded;

            vehicle.OffsetRemoved -= OnVehicleOffsetRemoved;

         
        } 

        #endregion


    }
}
