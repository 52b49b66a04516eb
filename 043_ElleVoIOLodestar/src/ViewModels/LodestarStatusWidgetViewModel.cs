/*
 * Dockable status pane that tracks one Lodestar device, keeps its title in step with the device's
 * configuration, and updates a system status view model on each periodic update. The chosen device
 * is saved by its Id in layout XML. On load, it is looked up again among the device service's
 * devices of that type. The Lodestar setter owns the ConfigurationChanged subscription, so
 * assigning a new device moves the handler from the old device to the new one.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Xml.Linq;
using ElleVo.Framework;
using ElleVo.Framework.Services;
using ElleVo.IO.Lodestar.Models;
using ElleVo.IODevice;
using ElleVo.ResourceLibrary;
using ElleVo.ResourceLibrary.fa;
using ElleVo.NavViewCore.Observations.Events;
using ElleVo.NavViewCore.Observations;
using ElleVo.Common.Time;
using System.Windows;

namespace ElleVo.IO.Lodestar.ViewModels
{
    /// <summary>
    /// NonShared makes the container build a fresh widget for every import, so each pane can follow
    /// a different device.
    /// </summary>
    [Export(typeof(LodestarStatusWidgetViewModel<>))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    internal sealed class LodestarStatusWidgetViewModel<T> : DispatchPeriodicTool where T : LodestarSystemStatusViewModel
    {
        private readonly IDeviceService deviceService;
        private Lodestar lodestar;

        [ImportingConstructor]
        public LodestarStatusWidgetViewModel(IDeviceService deviceService)
        {
            this.deviceService = deviceService;
        }

        public override System.Xml.Linq.XElement SaveState(System.Xml.Linq.XName name)
        {
            var xElement1 = new XElement(name);
            if (this.Lodestar != null)
                xElement1.Add(new XElement((XName)"LodestarId", Lodestar.Id));
            return xElement1;
        }

        public override void LoadState(System.Xml.Linq.XElement element)
        {
            if (element == null)
                return;
            // The explicit conversion yields null when the child element is missing and throws
            // FormatException if its text is not a Guid.
            Guid? nullable1 = (Guid?)element.Element((XName)"LodestarId");
            if (!nullable1.HasValue)
                return;
            // If no device has a matching Id the result is null, which detaches this pane from any
            // previous device and leaves the title unchanged.
            this.Lodestar = this.deviceService.Devices.OfType<Lodestar>().FirstOrDefault<Lodestar>(i =>
            {
                Guid id = i.Id;
                Guid? nullable2 = nullable1;
                return nullable2.HasValue && id == nullable2.GetValueOrDefault();
            });
        }

        public override PaneLocation PreferredLocation
        {
            get
            {
                return PaneLocation.Right;
            }
        }

        public override double PreferredWidth
        {
            get
            {
                return 300.0;
            }
        }

        public override double PreferredHeight
        {
            get
            {
                return 400.0;
            }
        }

        public Lodestar Lodestar
        {
            get
            {
                return this.lodestar;
            }
            set
            {
                // Unsubscribing first stops a replaced device from still updating this pane's
                // title.
                if (this.lodestar != null)
                    this.lodestar.ConfigurationChanged -= new EventHandler(this.OnConfigurationChanged);
                this.lodestar = value;
                if (this.lodestar == null)
                    return;
                this.lodestar.ConfigurationChanged += new EventHandler(this.OnConfigurationChanged);
                this.DisplayName = this.GetDisplayName();
            }
        }

        public T LodestarSystemStatusViewModel { get; private set; }

        private void OnConfigurationChanged(object sender, EventArgs e)
        {
            this.DisplayName = this.GetDisplayName();
        }

        private string GetDisplayName()
        {
            // With no device the title is just the prefix followed by a space.
            return "Lodestar Control " + (this.lodestar?.Name);
        }

        protected override void OnInitialize()
        {
            this.DisplayName = this.GetDisplayName();
            base.OnInitialize();
        }

        protected override void UpdateData()
        {
            this.LodestarSystemStatusViewModel?.Update();
        }
    }
}
