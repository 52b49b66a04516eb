/*
 * Pairs a list of item configurations with one collection configuration and supports deep copying,
 * XML round-tripping and value comparison of the pair. UpdateFrom rebuilds both members from
 * copies of the source, so edits to the copy do not reach the original's items. ToXElement writes
 * an Items element of Item children followed by an ObsPropertyMapCollection element, and
 * FromXElement reads those same names back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace ElleVo.NavViewCore.DataToObs.Models
{
    public class GenericStrategyConfig : IEquatable<GenericStrategyConfig>
    {
        public GenericStrategyConfig()
        {
            ItemConfigList = new List<GenericItemConfig>();
            DataToObsCollectionConfig = new DataToObsCollectionConfig();
        }

        /// <summary>
        /// Does not chain to the parameterless constructor, because UpdateFrom assigns both
        /// properties itself. The argument must not be null.
        /// </summary>
        public GenericStrategyConfig(GenericStrategyConfig other)
        {
            UpdateFrom(other);
        }

        /// <summary>
        /// Chaining to this() first gives FromXElement an empty list and a collection config to
        /// fill.
        /// </summary>
        public GenericStrategyConfig(XElement element) : this()
        {
            FromXElement(element);
        }

        public void UpdateFrom(GenericStrategyConfig other)
        {
            ItemConfigList =
                other.ItemConfigList.Select(s => new GenericItemConfig(s)).ToList();

            DataToObsCollectionConfig = new DataToObsCollectionConfig(other.DataToObsCollectionConfig);
        }

        public DataToObsCollectionConfig DataToObsCollectionConfig { get; set; }

        public List<GenericItemConfig> ItemConfigList { get; set; }

        public XElement ToXElement(XName name)
        {
            var rootE = new XElement(name);
            var itemsE = new XElement("Items");

            foreach (var item in ItemConfigList)
            {
                itemsE.Add(item.ToXElement("Item"));
            }

            rootE.Add(itemsE);
            rootE.Add(DataToObsCollectionConfig.ToXElement("ObsPropertyMapCollection"));

            return rootE;
        }

        public void FromXElement(XElement xElement)
        {
            if (xElement == null)
            {
                return;
            }

            // The child is looked up and passed even when absent, so the argument here may be
            // null.
            DataToObsCollectionConfig.FromXElement(xElement.Element("ObsPropertyMapCollection"));

            var itemsE = xElement.Element("Items");

            if (itemsE != null)
            {
                // Parsed items are appended to the current list rather than replacing it. Each
                // item starts from defaults, so an Item without some child gets a fresh Guid or
                // the default value for that field.
                foreach (var e in itemsE.Elements("Item"))
                {
                    var item = new GenericItemConfig();
                    item.FromXElement(e);
                    ItemConfigList.Add(item);
                }
            }
        }

        public bool Equals(GenericStrategyConfig other)
        {
            if (other == null) return false;
            if (ReferenceEquals(this, other)) return true;
            // Items are compared in order through GenericItemConfig.Equals, so the same items in a
            // different order are unequal.
            return DataToObsCollectionConfig.Equals(other.DataToObsCollectionConfig) && ItemConfigList.SequenceEqual(other.ItemConfigList);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            if (obj.GetType() != this.GetType()) return false;
            return Equals((GenericStrategyConfig) obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                return ((DataToObsCollectionConfig != null ? DataToObsCollectionConfig.GetHashCode() : 0) * 397) ^ (ItemConfigList != null ? ItemConfigList.GetHashCode() : 0);
            }
        }
    }
}
