/*
 * Holds the persisted settings of one DitGo connection: identity, enabled state, the configs for
 * the cable counter and cable speed inputs, the list of planned cable bodies, and the index of the
 * next body to reach. It round-trips through XML with ToXElement and FromXElement. The copy
 * constructor builds new provider configs and new body items, so a copy does not hold the source's
 * instances. Every cable body lookup first clamps NextBodyIndex with EnsureValid.
 */
using ElleVo.Common.Extensions;
using ElleVo.Common.Units;
using ElleVo.NavViewCore.Observations;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Xml.Linq;

#nullable  enable

namespace ElleVo.ConnectionService.DitGo.Models
{
    [DebuggerDisplay("Config({Id}, {Name})")]
    internal class Config : IEquatable<Config>
    {
        public static Guid ParseId(XElement? element)
        {
            // A missing Id yields a new random Guid on every call, so an element without one gets
            // a different identity each time it is loaded.
            return element?.Element("Id") is { } xElement ? (Guid)xElement : Guid.NewGuid();
        }

        public Config(Guid id)
        {
            Id = id;
            Name = "Cable DitGo";
            Description = string.Empty;
            IsEnabled = true;

            // By default the counter config uses Length.Empty for both ConstantValue and CMinusO,
            // and the speed config uses Speed.Zero for both.
            CableCounterConfig = new ObservationDataProviderExConfig<DistanceObservation, Length>(element => (Length?)element)
            {
                ConstantValue = Length.Empty,
                CMinusO = Length.Empty,
            };

            CableSpeedConfig = new ObservationDataProviderExConfig<SpeedObservation, Speed>(element => (Speed?)element)
            {
                ConstantValue = Speed.Zero,
                CMinusO = Speed.Zero,
            };

            CableBodies = new List<CableBodyItem>();
        }

        public Config(Config other)
        {
            Id = other.Id;
            Name = other.Name;
            Description = other.Description;
            RowVersion = other.RowVersion;
            IsEnabled = other.IsEnabled;
            CableCounterConfig = new ObservationDataProviderExConfig<DistanceObservation, Length>(other.CableCounterConfig);
            CableSpeedConfig = new ObservationDataProviderExConfig<SpeedObservation, Speed>(other.CableSpeedConfig);
            CableBodiesFileName = other.CableBodiesFileName;
            CableBodies = other.CableBodies.Select(i => new CableBodyItem(i)).ToList();
            NextBodyIndex = other.NextBodyIndex;
        }

        public Guid Id { get; set; }

        public string? Name { get; set; }

        public string? Description { get; set; }

        public string? RowVersion { get; set; }

        /// <summary>
        /// Reads as true while RowVersion is null or empty. Setting it to true clears RowVersion
        /// and setting it to false changes nothing, so only loading a new RowVersion makes it false
        /// again.
        /// </summary>
        public bool IsUpdated
        {
            get => string.IsNullOrEmpty(RowVersion);
            set
            {
                if (value)
                {
                    RowVersion = string.Empty;
                }
            }
        }

        public bool IsEnabled { get; set; }

        public ObservationDataProviderExConfig<DistanceObservation, Length> CableCounterConfig { get; set; }

        public ObservationDataProviderExConfig<SpeedObservation, Speed> CableSpeedConfig { get; set; }

        public string? CableBodiesFileName { get; set; }

        public List<CableBodyItem> CableBodies { get; set; }

        public int NextBodyIndex { get; set; }

        public void EnsureValid()
        {
            // Example: with 3 bodies, an index of 5 becomes 2. An index of 3, equal to the count,
            // is kept and means every body has been passed: the next body is then null and the
            // previous one is the last.
            if (NextBodyIndex < 0)
            {
                NextBodyIndex = 0;
            }

            if (NextBodyIndex > CableBodies.Count)
            {
                NextBodyIndex = CableBodies.Count - 1;
            }
        }

        public CableBodyItem? GetNextCableBody()
        {
            EnsureValid();
            return GetCableBody(NextBodyIndex);
        }

        public CableBodyItem? GetPreviousCableBody()
        {
            EnsureValid();
            return GetCableBody(NextBodyIndex - 1);
        }

        public CableBodyItem? GetCableBody(int idx)
        {
            EnsureValid();
            return idx >= 0 && idx <= CableBodies.Count - 1 ? CableBodies[idx] : null;
        }

        public void MarkNextCableBody(Length cableCount, DateTime timeStamp)
        {
            var cableBodyItem = GetNextCableBody()!;
            // Storing the actual distance and time on the body is what lets LocalDitGo measure the
            // following leg from this mark instead of from the planned distances.
            cableBodyItem.ActualDistance = cableCount;
            cableBodyItem.ActualTimeStamp = timeStamp;
            NextBodyIndex += 1;
            EnsureValid();
        }

        public XElement ToXElement(XName name)
        {
            var element = new XElement(
                name,
                new XElement("Id", Id),
                new XElement("Name", Name),
                new XElement("Description", Description),
                new XElement("IsEnabled", IsEnabled),
                CableCounterConfig.ToXElement("CableCounterConfig"),
                CableSpeedConfig.ToXElement("CableSpeedConfig"),
                new XElement("NextBodyIndex", NextBodyIndex),
                new XElement("CableBodiesFileName", CableBodiesFileName ?? string.Empty));

            // RowVersion is written as an attribute only when it is set, and the CableBodies
            // element only when the list has items.
            if (!string.IsNullOrEmpty(RowVersion))
            {
                element.Add(new XAttribute("RowVersion", RowVersion));
            }

            if (CableBodies.Any())
            {
                element.Add(CableBodies.ToArrayXElement(i => i.ToXElement("CableBody"), "CableBodies"));
            }

            return element;
        }

        public void FromXElement(XElement? element)
        {
            if (element is null)
            {
                return;
            }

            // Each missing element keeps the current value, with two exceptions. RowVersion
            // becomes empty when its attribute is absent, and CableBodies is always replaced by
            // what the element yields.
            Id = element.Element("Id") is { } xElement ? (Guid)xElement : Id;
            Name = (string?)element.Element("Name") ?? Name;
            Description = (string?)element.Element("Description") ?? Description;
            RowVersion = (string?)element.Attribute("RowVersion") ?? string.Empty;
            IsEnabled = element.Element("IsEnabled") is { } xElement1 ? (bool)xElement1 : IsEnabled;
            CableCounterConfig.FromXElement(element.Element("CableCounterConfig"));
            CableSpeedConfig.FromXElement(element.Element("CableSpeedConfig"));
            CableBodies = element.Element("CableBodies").FromArrayXElement(CableBodyItem.Create, "CableBody").ToList();
            NextBodyIndex = element.Element("NextBodyIndex") is { } xElement2 ? (int)xElement2 : NextBodyIndex;
            CableBodiesFileName = (string?)element.Element("CableBodiesFileName") ?? CableBodiesFileName;
            // The index is clamped after the list is replaced, since the saved index may not fit
            // the loaded bodies.
            EnsureValid();
        }

        public bool Equals(Config? other)
        {
            if (other is null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            // RowVersion and CableBodiesFileName are not compared, so two configs that differ only
            // in those two are equal.
            return Id.Equals(other.Id)
                && Name == other.Name
                && Description == other.Description
                && IsEnabled == other.IsEnabled
                && CableCounterConfig.Equals(other.CableCounterConfig)
                && CableSpeedConfig.Equals(other.CableSpeedConfig)
                && CableBodies.EqualsAll(other.CableBodies)
                && NextBodyIndex == other.NextBodyIndex;
        }
    }
}
