/*
 * Wraps a Ranger 2 protocol implementation as a named system with a fixed id, a settings object
 * and a data source that refers back to the system. The constructor creates the settings with
 * their defaults, builds the data source from this instance, and then subscribes five private
 * handlers to the protocol's alarm, event, status and position events. Listeners learn of changes
 * through the Changed event.
 */
using System;
using System.Xml.Linq;
using ElleVo.Acoustics.IO.Ranger2;
using ElleVo.Common.Interfaces;
using ElleVo.Geodetics;
using ElleVo.NavViewCore.Observations;

namespace ElleVo.IO.Ixmebex.Ranger2.Models
{
    /// <summary>
    /// Settings for one system. Only Retries and Timeout get values in the constructor, so both
    /// coordinate reference system properties start out null until a caller assigns them.
    /// </summary>
    internal class Ranger2SystemConfig
    {
        public Ranger2SystemConfig()
        {
            // The defaults are three retries and a two-second timeout.
            Retries = 3;
            Timeout = TimeSpan.FromSeconds(2.0);
        }

        public int Retries { get; set; }
        public TimeSpan Timeout { get; set; }

        public IGeographic2DCrs Geographic2DCrs { get; set; }
        public IProjectedCrs ProjectedCrs { get; set; }
    }

    internal class Ranger2System : IRanger2System, IUniqueName
    {
        public string Name { get; set; } = "Ranger 2";

        public string Description { get; set; } = "";

        public string DisplayName { get; set; } = "";
        public Ranger2System(Guid id, IRanger2ProtocolImpl ranger2ProtocolImpl)
        {
            Id = id;
            Ranger2ProtocolImpl = ranger2ProtocolImpl;
            Ranger2SystemConfig = new Ranger2SystemConfig();
            // The data source receives this system as its first argument and null for the other
            // two.
            DataSource = new DataSource(this, null, null);

            // ranger2ProtocolImpl must not be null, because subscribing to its events dereferences
            // it and would throw.
            Ranger2ProtocolImpl.AlarmsReceived += OnAlarmsReceived;
            Ranger2ProtocolImpl.EventsReceived += OnEventReceived;
            Ranger2ProtocolImpl.DeviceStatusReceived += OnDeviceStatusReceived;
            Ranger2ProtocolImpl.GridPositionsReceived += OnGridPositionsReceived;
            Ranger2ProtocolImpl.GeographicPositionsReceived += OnGeographicPositionsReceived;
        }

        #region IXSerializable

        /// <summary>
        /// Returns an element with the given name and no attributes or children, and FromXElement
        /// reads nothing, so a round trip restores no state.
        /// </summary>
        public XElement ToXElement(XName name)
        {
            var element = new XElement(name);
            return element;
        }

        public void FromXElement(XElement element)
        {
        }

        #endregion

        public Guid Id { get; }
        public IRanger2ProtocolImpl Ranger2ProtocolImpl { get; }

        public Ranger2SystemConfig Ranger2SystemConfig { get; private set; }

        public DataSource DataSource { get; }

        public event EventHandler Changed;

        private void NotifyChanged()
        {
            // The null-conditional call makes this a no-op when nothing is subscribed.
            Changed?.Invoke(this, EventArgs.Empty);
        }

        // Handlers for Ranger2 events
        private void OnAlarmsReceived(object sender, AlarmsEventArgs e)
        {
        }

        private void OnEventReceived(object sender, EventsEventArgs e)
        {
        }

        private void OnDeviceStatusReceived(object sender, DeviceStatusEventArgs e)
        {
        }

        private void OnGridPositionsReceived(object sender, GridPositionsEventArgs e)
        {
        }

        private void OnGeographicPositionsReceived(object sender, GeographicPositionsEventArgs e)
        {
        }

        public void Init()
        {
        }

        public void Cleanup()
        {
        }
    }
}
