/*
 * Maintains an "Adcps" layer on one 3D map, holding one AdcpMap3DViewModel per ADCP profile from
 * the service. Existing profiles are loaded in name order at construction. After that, the
 * service's Added and Removed events add or remove models as profiles come and go. Dispose
 * unsubscribes from the service and calls Cleanup on every tracked model.
 */
using System;
using System.Linq;
using ElleVo.AdcpProfiler.Models;
using ElleVo.Maps3D.Models;
using ElleVo.Common.Units;
using System.Collections.Generic;

namespace ElleVo.AdcpProfiler.ViewModels
{
    internal class AdcpsMap3DViewModel : IDisposable
    {
        public AdcpsMap3DViewModel(Maps3D.Models.Map3D map3D, IAdcpService adcpService)
        {
            Map3D = map3D;
            this.adcpService = adcpService;
            layer = map3D.CreateLayer("Adcps");
            vmList = new List<AdcpMap3DViewModel>();
            LoadAdcps();
            this.adcpService.Added += AdcpServiceOnAdded;
            this.adcpService.Removed += AdcpServiceOnRemoved;
        }

        public Map3D Map3D { get; private set; }

        private void AdcpServiceOnRemoved(object sender, Common.Events.EventArgs<IAdcpProfile> eventArgs)
        {
            RemoveAdcp(eventArgs.Value);
        }

        private void AdcpServiceOnAdded(object sender, Common.Events.EventArgs<IAdcpProfile> eventArgs)
        {
            LoadAdcp(eventArgs.Value);
        }

        private bool LoadAdcps()
        {
            // ToList snapshots the sorted items before any model is created.
            foreach (var adcp in adcpService.Items.OrderBy(s => s.Name).ToList())
            {
                LoadAdcp(adcp);
            }
            return true;
        }

        private void LoadAdcp(IAdcpProfile adcp)
        {
            // If constructing or adding the model throws, that profile is skipped and not tracked
            // in vmList, so a later removal of it finds nothing.
            try
            {
                var model = new AdcpMap3DViewModel(layer, adcp);
                layer.Map3D.Add(layer, model);
                vmList.Add(model);
            }
            catch (System.Exception)
            {
            }
        }

        private void RemoveAdcp(IAdcpProfile adcp)
        {
            // Matches on Id rather than reference, so every tracked model with that Id is removed.
            // ToArray copies the matches so vmList can change inside the loop.
            foreach (var item in vmList.Where(i => i.Adcp.Id == adcp.Id).ToArray())
            {
                // Cleanup only detaches the status and config handlers, so the model is also taken
                // off the map.
                item.Cleanup();
                layer.Map3D.Remove(item);
                vmList.Remove(item);
            }
        }

        public void Dispose()
        {
            this.adcpService.Added -= AdcpServiceOnAdded;
            this.adcpService.Removed -= AdcpServiceOnRemoved;
            // Cleanup only detaches each model's handlers, and the list is then emptied.
            foreach (var item in vmList)
            {
                item.Cleanup();
            }
            vmList.Clear();
        }

        private IAdcpService adcpService;
        private LayerControl layer;
        private List<AdcpMap3DViewModel> vmList;
    }
}
