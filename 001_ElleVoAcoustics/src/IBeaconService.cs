/*
 * Declares a named, loadable service holding the current beacon collection, with Add and Remove
 * and events for loading, additions, removals and configuration changes. It also looks up a USBL
 * sensor by code string and a beacon from an XML element.
 */
using System;
using System.Collections.Generic;
using ElleVo.Acoustics.Interfaces;
using ElleVo.Acoustics.Models;
using ElleVo.Common;
using ElleVo.Common.Interfaces;
using ElleVo.Common.Events;

namespace ElleVo.Acoustics
{
    /// <summary>
    /// Provides some contreol over the undelying technology used real-time tracking system
    /// </summary>
    public interface IBeaconService : IUniqueName, ILoadable, IGuardRemoval<Beacon>
    {
        IEnumerable<Beacon> Beacons { get; }

        event EventHandler Loaded;
        event EventHandler<EventArgs<Beacon>> Added;
        event EventHandler<EventArgs<Beacon>> Removed;


        void Add(Beacon item);
        IUsblSensor FindUsblSensor(string code);
        Beacon FindBeacon(System.Xml.Linq.XElement element);
        event EventHandler<EventArgs> ConfigChanged;
        void Remove(Beacon item);
    }
}
