/*
 * Holds a hand-entered current profile, a list of items plus a location, and builds a
 * ProfileStatus from it on demand with one record per item. Add, Remove and UpdateFrom raise no
 * events; callers announce changes with NotifyConfigChanged, which raises ConfigChanged and then
 * StatusUpdated with a fresh status. The profile saves to and loads from XML with its Type
 * element, which the factory checks when it reads a profile back. The copy constructor, through
 * UpdateFrom, gives an editable copy with newly built items.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using ElleVo.AdcpProfiler.Models.Status;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Events;
using ElleVo.Common.Time;
using ElleVo.Common.Units;
using ElleVo.NavViewCore.Observations;

namespace ElleVo.AdcpProfiler.Models
{
    /// <summary>
    /// A profile entered by hand: fixed currents at a list of elevations, at one location. Its
    /// status is built from the items whenever it is asked for.
    /// </summary>
    internal class StaticProfile : IAdcpProfile, IEquatable<StaticProfile>
    {
        public const string TypeName = "Static";

        /// <summary>
        /// The list is private so that changes go only through Add, Remove, UpdateFrom and
        /// FromXElement.
        /// </summary>
        private readonly List<StaticProfileItem> items = new List<StaticProfileItem>();

        public StaticProfile(Guid id)
        {
            Id = id;
            Name = string.Empty;
            Description = string.Empty;
            Location = new Geographic2D();
            DataSource = DataSourceFactory.Create(this);
        }

        /// <summary>
        /// A copy for editing: same Id, its own items.
        /// </summary>
        public StaticProfile(StaticProfile other) : this(other.Id)
        {
            UpdateFrom(other);
        }

        public Guid Id { get; }

        public string Name { get; set; }

        public string Description { get; set; }

        public Geographic2D Location { get; set; }

        /// <summary>
        /// AsReadOnly wraps the live list, so readers see later changes; it is not a snapshot.
        /// </summary>
        public IReadOnlyList<StaticProfileItem> Items => items.AsReadOnly();

        public DataSource DataSource { get; }

        public void Add(StaticProfileItem item)
        {
            items.Add(item);
        }

        public void Remove(StaticProfileItem item)
        {
            items.Remove(item);
        }

        public void UpdateFrom(StaticProfile other)
        {
            Name = other.Name;
            Description = other.Description;
            Location = other.Location;
            items.Clear();
            // The items are replaced wholesale, each built anew from other's item, so a later Add
            // or Remove on either profile leaves the other's list unchanged.
            items.AddRange(other.Items.Select(i => new StaticProfileItem(i)));
        }

        /// <summary>
        /// One record per item, ordered from the highest elevation down.
        /// </summary>
        public ProfileStatus GetStatus()
        {
            var now = TimeController.UtcNow;
            // Sorting by metres puts the highest elevation first: items at −5 m, −20 m and −10 m
            // give records in the order −5, −10, −20. Every record and the status share one
            // timestamp. Min and max depth both come from the single elevation, and the spread and
            // vertical terms are zero.
            var records = items.OrderByDescending(i => i.Elevation.Metres).Select(i => new ProfileRecord
            {
                UpdateTimeStamp = now,
                Elevation = i.Elevation,
                MinDepth = i.Elevation.Inverse(),
                MaxDepth = i.Elevation.Inverse(),
                VelocityEastAvg = i.VelocityX,
                VelocityNorthAvg = i.VelocityY,
                VelocityEastMed = i.VelocityX,
                VelocityNorthMed = i.VelocityY,
                VelocityEastStd = Speed.FromMetersPerSecond(0),
                VelocityNorthStd = Speed.FromMetersPerSecond(0),
                VelocityUpAvg = Speed.FromMetersPerSecond(0),
                VelocityUpMed = Speed.FromMetersPerSecond(0),
                VelocityUpStd = Speed.FromMetersPerSecond(0),
                NumObservation = 1,
                VelocityUsedCount = 1,
            }).ToList();

            // There is no measured temperature or final length, so both are Invalid; the two
            // angles and the speed are zero.
            return new ProfileStatus(Id, now, Location, records, Temperature.Invalid, Angle.FromDegrees(0),
                Angle.FromDegrees(0), Speed.FromMetersPerSecond(0), Length.Invalid);
        }

        public event EventHandler<EventArgs<ProfileStatus>> StatusUpdated;

        public event EventHandler<EventArgs> ConfigChanged;

        /// <summary>
        /// A change of the items is a new status too.
        /// </summary>
        public void NotifyConfigChanged()
        {
            ConfigChanged?.Invoke(this, EventArgs.Empty);
            // The status is rebuilt from the current items, so listeners get the edited values
            // right after ConfigChanged.
            StatusUpdated?.Invoke(this, new EventArgs<ProfileStatus>(GetStatus()));
        }

        /// <summary>
        /// There is nothing to start or stop, because the status is built on request.
        /// </summary>
        public void Load()
        {
        }

        public void Unload()
        {
        }

        /// <summary>
        /// Unlike the continuous profile, no RowVersion is written.
        /// </summary>
        public XElement ToXElement(XName name)
        {
            return new XElement(name,
                new XElement("Id", Id),
                new XElement("Type", TypeName),
                new XElement("Name", Name),
                new XElement("Description", Description),
                Location.ToXElement("Location"),
                new XElement("Items", items.Select(i => i.ToXElement("Item"))));
        }

        public void FromXElement(XElement element)
        {
            if (element == null)
                return;

            Name = (string)element.Element("Name") ?? Name;
            Description = (string)element.Element("Description") ?? Description;
            Location = new Geographic2D(element.Element("Location"), Location);
            var itemsElement = element.Element("Items");
            // A missing Items element keeps the current items, while an empty one clears them.
            if (itemsElement != null)
            {
                items.Clear();
                foreach (var e in itemsElement.Elements("Item"))
                {
                    var item = new StaticProfileItem();
                    item.FromXElement(e);
                    items.Add(item);
                }
            }
        }

        public bool Equals(StaticProfile other)
        {
            // Id is not compared, so profiles with different Ids but the same content are equal.
            // Items are compared in order, using their own Equals.
            return other != null && Name == other.Name && Description == other.Description
                && Equals(Location, other.Location) && items.SequenceEqual(other.Items);
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as StaticProfile);
        }

        public override int GetHashCode()
        {
            return Id.GetHashCode();
        }
    }
}
