using System;
using System.Linq;
using System.Xml.Linq;
using ElleVo.Common.Units;

// ReSharper disable ArrangeStaticMemberQualifier

namespace ElleVo.ConnectionService.DitGo.Models
{
    /// <summary>
    /// Represents an item in the awaiting/due/complete/pulled list on the cable body page.
    /// </summary>
    internal class CableBodyItem : IEquatable<CableBodyItem>
    {
        /// <summary>
        /// Constructs a new <see cref="CableBodyItem"/> from an XML element.
        /// </summary>
        /// <param name="element">An XML element.</param>
        /// <returns>A new <see cref="CableBodyItem"/>.</returns>
        public static CableBodyItem Create(XElement element)
        {
            var item = new CableBodyItem();
            item.FromXElement(element);

            return item;
        }

        /// <summary>
        /// Initialises a new instance of the <see cref="CableBodyItem"/> class.
        /// </summary>
        public CableBodyItem()
        {
            ItemId = string.Empty;
            ItemType = string.Empty;
            TypeId = string.Empty;
            Category = string.Empty;
            CableDistance = Length.Empty;
            // ActualDistance starts invalid so it stays out of the XML until it is set.
            ActualDistance = Length.Invalid;
            ActualTimeStamp = DateTime.MinValue;
        }

        /// <summary>
        /// Initialises a new instance of the <see cref="CableBodyItem"/> class.
        /// </summary>
        /// <param name="other">To be copied from.</param>
        public CableBodyItem(CableBodyItem other)
        {
            // A null other throws NullReferenceException.
            ItemId = other.ItemId;
            ItemType = other.ItemType;
            TypeId = other.TypeId;
            Category = other.Category;
            CableDistance = other.CableDistance;
            ActualDistance = other.ActualDistance;
            ActualTimeStamp = other.ActualTimeStamp;
        }

        /// <summary>
        /// Converts to an XML element.
        /// </summary>
        /// <param name="name">An XML element name.</param>
        /// <returns>An XML element.</returns>
        public XElement ToXElement(XName name)
        {
            var element = new XElement(name,
                new XElement("ItemId", ItemId),
                new XElement("ItemType", ItemType),
                new XElement("TypeId", TypeId),
                new XElement("Category", Category),
                CableDistance.ToXElement("CableDistance"));

            // A distance that is not valid is left out of the XML. FromXElement keeps the current
            // value when the element is missing, so an unset distance reads back as
            // Length.Invalid.
            if (ActualDistance.IsValid)
            {
                element.Add(ActualDistance.ToXElement("ActualDistance"));
            }

            // DateTime.MinValue means "not yet placed" and is never written. A missing element
            // reads back as MinValue from the constructor default.
            if (ActualTimeStamp != DateTime.MinValue)
            {
                // The timestamp is stored as UTC, so it reads back as a UTC value. Equals compares
                // ticks, so it differs from a local-time original unless the UTC offset is zero.
                element.Add(new XElement("ActualTimeStamp", ActualTimeStamp.ToUniversalTime()));
            }

            return element;
        }

        public void FromXElement(XElement element)
        {
            // A null element leaves every field as it was, so Create(null) returns a default item.
            if (element == null)
            {
                return;
            }

            // A missing child element yields null, and ?? then keeps the current value. Create
            // therefore fills absent fields with the constructor defaults.
            ItemId = (string)element.Element("ItemId") ?? ItemId;
            ItemType = (string)element.Element("ItemType") ?? ItemType;
            TypeId = (string)element.Element("TypeId") ?? TypeId;
            Category = (string)element.Element("Category") ?? Category;
            CableDistance = (Length?)element.Element("CableDistance") ?? CableDistance;
            ActualDistance = (Length?)element.Element("ActualDistance") ?? ActualDistance;
            ActualTimeStamp = (DateTime?)element.Element("ActualTimeStamp") ?? ActualTimeStamp;
        }

        public string ItemId { get; set; }

        public string ItemType { get; set; }

        public string TypeId { get; set; }

        public string Category { get; set; }

        public Length CableDistance { get; set; }

        public Length ActualDistance { get; set; }

        public DateTime ActualTimeStamp { get; set; }

        public string DisplayName => $"{ItemId} - {Category} @ {CableDistance}";

        /// <summary>
        /// Gets the name of the body for the next/edit dialog.
        /// </summary>
        public string NextBodyName => ItemId + " - " + Category;

        /// <summary>
        /// Indicates whether the current object is equal to another object of the same type.
        /// </summary>
        /// <param name="other">An object to compare with this object.</param>
        /// <returns>True if the current object is equal to the <paramref name="other" /> parameter, otherwise False.</returns>
        public bool Equals(CableBodyItem other)
        {
            if (other == null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            // Every property takes part in equality. GetHashCode must combine exactly the same
            // set, or equal items could hash differently.
            return ItemId == other.ItemId
                && ItemType == other.ItemType
                && TypeId == other.TypeId
                && Category == other.Category
                && CableDistance.Equals(other.CableDistance)
                && ActualDistance.Equals(other.ActualDistance)
                && ActualTimeStamp == other.ActualTimeStamp;
        }

        /// <summary>
        /// Determines whether the specified object is equal to the current object.
        /// </summary>
        /// <param name="obj">The object to compare with the current object.</param>
        /// <returns>True if the objects are same, otherwise False.</returns>
        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj))
            {
                return false;
            }

            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            // The exact type is required, so a derived instance never equals a base instance.
            if (obj.GetType() != this.GetType())
            {
                return false;
            }

            return Equals((CableBodyItem)obj);
        }

        /// <summary>
        /// Returns the hash code for this instance.
        /// </summary>
        /// <returns>The hash code for this instance.</returns>
        public override int GetHashCode()
        {
            unchecked
            {
                // Setters accept null even though the constructor uses empty strings, so null
                // hashes to 0 here.
                var hashCode = ItemId != null ? ItemId.GetHashCode() : 0;

                hashCode = (hashCode * 397) ^ (ItemType != null ? ItemType.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (TypeId != null ? TypeId.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (Category != null ? Category.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ CableDistance.GetHashCode();
                hashCode = (hashCode * 397) ^ ActualDistance.GetHashCode();
                hashCode = (hashCode * 397) ^ ActualTimeStamp.GetHashCode();

                return hashCode;
            }
        }
    }
}
