/*
 * Holds one simulation setup: route id, speed, station range and looping flag, off-line settings,
 * one ship, a list of Rovs and a list of processes to start. The constructor supplies a single
 * default Rov and an empty process list. The copy constructor chains to it, then replaces both
 * lists with copies of the source's entries. ToXElement and FromXElement write and overlay the
 * whole tree by calling the same methods on the ship, on each Rov and on each process entry.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Xml.Linq;
using ElleVo.Common.Extensions;
using ElleVo.Common.Units;

namespace ElleVo.Simulation.Models
{
    internal class SimulatedNmeaPipelayConfig : INotifyPropertyChanged, IEquatable<SimulatedNmeaPipelayConfig>
    {
        public SimulatedNmeaPipelayConfig()
        {
            Name = "Route follow NMEA";
            Speed = Speed.FromMetersPerSecond(0);

            LoopBetweenStations = false;

            StartStation = Length.Empty;
            // EndStation is null by default. ToXElement writes it only when it has a value, and
            // FromXElement keeps the current value when none is read.
            EndStation = null;

            Offline = Length.Empty;
            OfflinePeak = Length.Empty;
            OfflinePeriod = TimeSpan.FromSeconds(20);

            Ship = new Vehicle
            {
                AlongLine = Length.FromMetres(300),
                OffLine = Length.Empty,
                Elevation = Length.Empty,
                ElevationRelativeToDtm = false
            };

            // The nested object initializers below assign into the HeadingOutput, SsbOutput and
            // profiler objects that the Rov constructor has already created. This is how the
            // private-set profilers can be configured here. Values left unset, such as SlotNumber,
            // keep the Rov defaults of 2 and 3.
            Rovs = new List<Rov>
            {
                new Rov
                {
                    Name = "Rov1",

                    AlongLine = Length.FromMetres(-10),
                    OffLine = Length.Empty,
                    Elevation = Length.FromMetres(2),
                    ElevationRelativeToDtm = true,

                    HeadingOutput = {IsEnabled = true, UdpPort = 52004, HeadingStdDev = Angle.FromDegrees(0.05)},

                    SsbOutput =
                    {
                        IsEnabled = true, UdpPort = 50004, PositionStdDev = Length.FromMetres(1),
                        ElevationStdDev = Length.FromMetres(0.1), BeaconCode = "B33"
                    },

                    MasterProfiler =
                    {
                        UdpPort = 50020, Offset = new Common.Coordinates.Engineering3D(
                            Length.FromMetres(-1), Length.FromMetres(2), Length.FromMetres(0.5))
                    },
                    SlaveProfiler = {
                        UdpPort = 50021, Offset = new Common.Coordinates.Engineering3D(
                            Length.FromMetres(1), Length.FromMetres(2), Length.FromMetres(0.5))}
                }
            };

            ProcessStartInfos = new List<ProcessStartInfoEx>();
        }

        /// <summary>
        /// Chaining to this() creates the lists. They are cleared before other's copied entries are
        /// added, so the default Rov1 is not kept.
        /// </summary>
        public SimulatedNmeaPipelayConfig(SimulatedNmeaPipelayConfig other) : this()
        {
            Name = other.Name;
            RouteId = other.RouteId;
            Speed = other.Speed;

            LoopBetweenStations = other.LoopBetweenStations;

            StartStation = other.StartStation;
            EndStation = other.EndStation;

            Offline = other.Offline;
            OfflinePeak = other.OfflinePeak;
            OfflinePeriod = other.OfflinePeriod;

            Ship = new Vehicle(other.Ship);

            Rovs.Clear();
            Rovs.AddRange(other.Rovs.Select(i => new Rov(i)));

            ProcessStartInfos.Clear();
            ProcessStartInfos.AddRange(other.ProcessStartInfos.Select(i => new ProcessStartInfoEx(i)));
        }

        public XElement ToXElement(XName name)
        {
            // A null Name is written as an empty string and a null RouteId as Guid.Empty. After a
            // round trip they come back as "" and Guid.Empty, not null.
            var element = new XElement(name,
                new XElement(nameof(SimulatedNmeaPipelayConfig.Name), Name ?? string.Empty),
                new XElement(nameof(SimulatedNmeaPipelayConfig.RouteId), RouteId ?? Guid.Empty),
                Speed.ToXElement("Speed"),
                new XElement(nameof(SimulatedNmeaPipelayConfig.LoopBetweenStations), LoopBetweenStations),
                StartStation.ToXElement("StartStation"),
                Offline.ToXElement("Offline"),
                OfflinePeak.ToXElement("OfflinePeak"),
                new XElement(nameof(SimulatedNmeaPipelayConfig.Offline), Offline),
                new XElement(nameof(SimulatedNmeaPipelayConfig.OfflinePeak), OfflinePeak),
                new XElement(nameof(SimulatedNmeaPipelayConfig.OfflinePeriod), OfflinePeriod));

            if (EndStation.HasValue)
            {
                element.Add(EndStation.Value.ToXElement("EndStation"));
            }

            if (Ship != null)
            {
                element.Add(Ship.ToXElement("Ship"));
            }

            // The Rovs and ProcessStartInfos wrappers are written even when empty. An empty list
            // therefore reloads as an empty list rather than falling back to the defaults.
            var rovs = new XElement(nameof(SimulatedNmeaPipelayConfig.Rovs));
            rovs.Add(Rovs.Select(i => i.ToXElement("Rov")));
            element.Add(rovs);

            var processStartInfos = new XElement(nameof(SimulatedNmeaPipelayConfig.ProcessStartInfos));
            processStartInfos.Add(ProcessStartInfos.Select(i => i.ToXElement("ProcessStartInfo")));
            element.Add(processStartInfos);

            return element;
        }

        public void FromXElement(XElement element)
        {
            if (element is null) return;

            Name = (string)element.Element(nameof(SimulatedNmeaPipelayConfig.Name)) ?? Name;
            // Unlike the other values, an absent RouteId resets to Guid.Empty instead of keeping
            // the current value. The cast throws FormatException if the text is not a valid Guid.
            RouteId = (Guid?)element.Element(nameof(SimulatedNmeaPipelayConfig.RouteId)) ?? Guid.Empty;
            Speed = (Speed?)element.Element(nameof(SimulatedNmeaPipelayConfig.Speed)) ?? Speed;
            LoopBetweenStations = (bool?)element.Element(nameof(SimulatedNmeaPipelayConfig.LoopBetweenStations)) ?? LoopBetweenStations;
            StartStation = (Length?)element.Element(nameof(SimulatedNmeaPipelayConfig.StartStation)) ?? StartStation;
            EndStation = (Length?)element.Element(nameof(SimulatedNmeaPipelayConfig.EndStation)) ?? EndStation;
            // Offline and OfflinePeak are each written twice, once through ToXElement and once as
            // plain content. XElement.Element returns the first matching child, so the ToXElement
            // form is the one read here.
            Offline = (Length?)element.Element(nameof(SimulatedNmeaPipelayConfig.Offline)) ?? Offline;
            OfflinePeak = (Length?)element.Element(nameof(SimulatedNmeaPipelayConfig.OfflinePeak)) ?? OfflinePeak;
            OfflinePeriod = (TimeSpan?)element.Element(nameof(SimulatedNmeaPipelayConfig.OfflinePeriod)) ?? OfflinePeriod;

            // Ship is updated in place, so it must not be null when this runs.
            Ship.FromXElement(element.Element(nameof(SimulatedNmeaPipelayConfig.Ship)));

            var rovs = element.Element(nameof(Rovs));
            // The list is replaced only when the Rovs element exists. A missing element keeps the
            // current entries (the default Rov1 on a fresh instance), while an empty one clears
            // them. Each Rov starts from constructor defaults before its XML is overlaid.
            if (rovs != null)
            {
                Rovs.Clear();
                Rovs.AddRange(rovs.Elements("Rov").Select(i =>
                {
                    var rov = new Rov();
                    rov.FromXElement(i);
                    return rov;
                }));
            }

            var processStartInfos = element.Element(nameof(ProcessStartInfos));
            if (processStartInfos != null)
            {
                ProcessStartInfos.Clear();
                // Each entry is parsed into a new ProcessStartInfoEx inside its own try. An entry
                // that throws, for example one whose IsEnabled text is "yes" and raises
                // FormatException, is left out while the rest are still added. Rov entries above
                // have no such guard.
                foreach (var processStartInfo in processStartInfos.Elements("ProcessStartInfo"))
                {
                    try
                    {
                        var item = new ProcessStartInfoEx();
                        item.FromXElement(processStartInfo);
                        ProcessStartInfos.Add(item);
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }

        public string Name { get; set; }
        public Guid? RouteId { get; set; }
        public Speed Speed { get; set; }

        public bool LoopBetweenStations { get; set; }

        public Length StartStation { get; set; }
        public Length? EndStation { get; set; }

        public Length Offline { get; set; }
        public Length OfflinePeak { get; set; }
        public TimeSpan OfflinePeriod { get; set; }

        public Vehicle Ship { get; set; }
        public List<Rov> Rovs { get; set; }

        public List<ProcessStartInfoEx> ProcessStartInfos { get; set; }
        public event PropertyChangedEventHandler PropertyChanged;

        #region Equality overrides

        public bool Equals(SimulatedNmeaPipelayConfig other)
        {
            if (other is null) return false;
            if (ReferenceEquals(this, other)) return true;

            // RouteId and EndStation are nullable, so their Equals treats two nulls as equal and a
            // null against a value as different.
            return string.Equals(Name, other.Name) &&
                   RouteId.Equals(other.RouteId) &&
                   Speed.Equals(other.Speed) &&
                   LoopBetweenStations.Equals(other.LoopBetweenStations) &&
                   StartStation.Equals(other.StartStation) &&
                   EndStation.Equals(other.EndStation) &&
                   Offline.Equals(other.Offline) &&
                   OfflinePeak.Equals(other.OfflinePeak) &&
                   OfflinePeriod.Equals(other.OfflinePeriod) &&
                   Ship.Equals(other.Ship) &&
                   Rovs.EqualsAll(other.Rovs) &&
                   ProcessStartInfos.EqualsAll(other.ProcessStartInfos);
        }

        /// <summary>
        /// The runtime types must match exactly, so an instance of a derived type never equals a
        /// base instance.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj is null) return false;
            if (ReferenceEquals(this, obj)) return true;
            return obj.GetType() == GetType() && Equals((SimulatedNmeaPipelayConfig)obj);
        }

        #endregion
    }
}
