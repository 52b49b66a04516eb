/*
 * Mirrors a vehicle's AdditionalData dictionary as child text items, one per key, each showing
 * that key's string value. Keys are built at construction and synced again when the vehicle raises
 * DataKeysChanged. UpdateData also syncs the keys first, then pushes each value with the given
 * system time. OnCleanup detaches the vehicle subscription.
 */
using ElleVo.BigTextView.Models;
using ElleVo.Common.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;

namespace ElleVo.Vehicles.Models
{
    internal class VehicleDataTextItem : TextItem
    {
        #region Private variables

        private readonly Vehicle vehicle;
        /// <summary>
        /// Maps each key to its child item; kept in step with the children added and removed below.
        /// </summary>
        private Dictionary<string, TextItem<string>> dataTextItems;

        #endregion
        #region Constructors

        public VehicleDataTextItem(Vehicle vehicle) : 
            base(UniqueName.CreateForNamespace(vehicle.Id, "Data"))
        {
            if(vehicle is null)
            {
                throw new ArgumentNullException();
            }

            this.vehicle = vehicle;

            vehicle.DataKeysChanged += OnDataKeysChanged;

            dataTextItems = new Dictionary<string, TextItem<string>>();

            // just setup the keys now, so the client can see them
            SetupKeys();


        }

    
        #endregion
        #region Private Methods

        protected override void OnCleanup()
        {
            base.OnCleanup();

            vehicle.DataKeysChanged -= OnDataKeysChanged;
        }

        private void OnDataKeysChanged(object sender, EventArgs e)
        {
            UpdateKeys();
        }

        public void UpdateData(TimeSpan systemTime)
        {
            try
            {
                UpdateKeys();

                // Copied to a list before the loop. A key missing from dataTextItems throws and
                // lands in the catch, which only traces the message.
                var items = vehicle.AdditionalData.ToList();
                foreach (var item in items)
                {
                    dataTextItems[item.Key].UpdateData(systemTime, item.Value);
                }
            }
            catch(Exception e)
            {
                Trace.Write("Error updating vehicle data: " + e.Message);
            }
        }

        private void SetupKeys()
        {

            Cleanup();

            foreach (var dataKey in vehicle.AdditionalData.Keys)
            {
                // Identity formatter, since the values are already strings.
                var dataTextItem = new TextItem<string>(
                    UniqueName.CreateForNamespace(Id,dataKey),
                    s => s);
                dataTextItems.Add(dataKey, dataTextItem);
                AddItem(dataTextItem);
            }
        }

        private void UpdateKeys()
        {
            // The comparison depends on order: the same keys in a different order still run the
            // loop below, which then finds every key present and changes nothing.
            if(vehicle.AdditionalData.Keys.SequenceEqual(dataTextItems.Keys))
            {
                return; // no need to do anything.
            }

            // Starts as all current keys. Each key still in AdditionalData is struck off, and the
            // ones left are removed after new keys are added.
            var datakeysforremoval = dataTextItems.Keys.ToList();

            foreach (var dataKey in vehicle.AdditionalData.Keys)
            {
                if(datakeysforremoval.Contains(dataKey))
                {
                    datakeysforremoval.Remove(dataKey);
                    continue;
                }
                var dataTextItem = new TextItem<string>(
                    UniqueName.CreateForNamespace(Id, dataKey),
                    s => s);
                dataTextItems.Add(dataKey, dataTextItem);
                AddItem(dataTextItem);
            }

            foreach (var dataKey in datakeysforremoval)
            {
                var item = dataTextItems[dataKey];
                RemoveItem(item);
                dataTextItems.Remove(dataKey);
            }
        }

        #endregion
    }
}
