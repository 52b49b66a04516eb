using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace ElleVo.NavViewCore.DataToObs.Models
{
    /// <summary>
    /// The set of data-to-observation maps of one data source.
    /// </summary>
    public class DataToObsCollectionConfig : IEquatable<DataToObsCollectionConfig>
    {
        public DataToObsCollectionConfig()
        {
            Maps = new List<DataToObsConfig>();
        }

        /// <summary>
        /// Deep copy: every map is copied with its Id.
        /// </summary>
        public DataToObsCollectionConfig(DataToObsCollectionConfig other) : this()
        {
            UpdateFrom(other);
        }

        public List<DataToObsConfig> Maps { get; private set; }

        public void Add(DataToObsConfig item) => Maps.Add(item);

        public bool Remove(DataToObsConfig item) => Maps.Remove(item);

        public void UpdateFrom(DataToObsCollectionConfig other)
        {
            Maps = other.Maps.Select(i => new DataToObsConfig(i)).ToList();
        }

        public XElement ToXElement(XName name)
        {
            return new XElement(name, Maps.Select(i => i.ToXElement("Map")));
        }

        /// <summary>
        /// Replaces the maps with those in the element; a null element leaves them unchanged.
        /// </summary>
        public void FromXElement(XElement element)
        {
            if (element == null)
            {
                return;
            }

            Maps = element.Elements("Map").Select(i => new DataToObsConfig(i)).ToList();
        }

        public bool Equals(DataToObsCollectionConfig other)
        {
            if (other is null) return false;
            if (ReferenceEquals(this, other)) return true;
            return Maps.SequenceEqual(other.Maps);
        }

        public override bool Equals(object obj) => Equals(obj as DataToObsCollectionConfig);

        public override int GetHashCode() => Maps.Count;
    }
}
