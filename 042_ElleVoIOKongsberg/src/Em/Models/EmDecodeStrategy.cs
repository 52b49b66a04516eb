/*
 * Turns each received EM byte array into a MultibeamObservation and publishes it on a "Multibeam"
 * data source nested under an "ALL" child. Decode validates the packet, publishes it stamped with
 * the caller's system time, then resets the stale-data watchdog. XML configuration goes through
 * the base class unchanged.
 */
using System;
using System.Xml.Linq;
using ElleVo.NavViewCore.Observations;
using ElleVo.NavViewCore.Observations.DataSentences;
using Microsoft.Extensions.Logging;
using ElleVo.Common.Interfaces;
using ElleVo.Gms.Core.Protocols.Em;

namespace ElleVo.IO.Kongsberg.Em.Models
{
    internal class EmDecodeStrategy : EmStrategyBase
    {
        private readonly ILogger _logger;
        private readonly DataSource<MultibeamObservation> _multibeamDataSource;

        public EmDecodeStrategy(IUniqueName parent, ILogger logger)
            : base(parent, "EM", typeof(MultibeamObservation))
        {
            _logger = logger;
            // The ALL node only groups sources; observations are published on its Multibeam child.
            var dataSource = DataSource.AddChild("ALL", "ALL");
            _multibeamDataSource = dataSource.AddChild<MultibeamObservation>("Multibeam", "Multibeam");
        }

        public override XElement ToXElement(XName name) {
            return base.ToXElement(name);
        }

        public override void FromXElement(XElement element) {
            if (element == null) { return; }
            base.FromXElement(element);
        }

        public override bool Decode(TimeSpan systemTime, byte[] data)
        {
            // If validation throws, nothing is published and the watchdog is not reset; EmDevice
            // catches the exception and counts it.
            PacketParser.ValidateMessage(data);
            _multibeamDataSource.Publish(new MultibeamObservation(systemTime, MultibeamProtocol.KongsbergEm, data));
            StaleDataMonitor.PetTheDog();
            return true;
        }
    }
}
