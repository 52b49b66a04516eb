/*
 * Holds a display label and an ordered list of allowed string values, and converts them to and
 * from XML. The copy and XML constructors first run the default constructor, then fill the fields
 * through UpdateFrom or FromXElement. Equality and hashing compare the label and the values in
 * order. Listeners are told of changes only when NotifyConfigChanged is called explicitly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using ElleVo.Common.Interfaces;

namespace ElleVo.NavViewCore.Attributes.Models
{
    public class FixAttributeConfig : IXSerializable, IEquatable<FixAttributeConfig>, IConfigChanged
    {
        public FixAttributeConfig()
        {
            PossibleValues = new List<string>();
            Label = "Label";
        }

        public FixAttributeConfig(FixAttributeConfig other) : this()
        {
            // Copies the list contents rather than sharing the list, so later edits to either
            // instance do not affect the other.
            UpdateFrom(other);
        }

        public FixAttributeConfig(XElement element) : this()
        {
            FromXElement(element);
        }

        public void UpdateFrom(FixAttributeConfig other)
        {
            Label = other.Label;
            // Clearing first keeps repeated updates from piling up values.
            PossibleValues.Clear();
            PossibleValues.AddRange(other.PossibleValues);
        }

        public XElement ToXElement(XName name)
        {
            var element = new XElement(name, new XElement("Label", Label));

            if (PossibleValues.Any())
            {
                foreach (var possibleValue in PossibleValues)
                {
                    element.Add(new XElement("AvailableValue", possibleValue));
                }
            }

            return element;
        }

        public void FromXElement(XElement element)
        {
            // A missing Label element gives null, which replaces the default label.
            Label = (string)element.Element("Label");
            // Values are appended without clearing, so a second call on the same instance adds
            // them again.
            foreach (var p in element.Elements("AvailableValue"))
            {
                PossibleValues.Add(p.Value);
            }
        }

        public string Label { get; set; }
        public List<string> PossibleValues { get; set; }
        public bool Equals(FixAttributeConfig other)
        {
            if (ReferenceEquals(null, other)) return false;
            if (ReferenceEquals(this, other)) return true;
            // Order matters: ["a","b"] and ["b","a"] are not equal.
            return string.Equals(Label, other.Label) && PossibleValues.SequenceEqual(other.PossibleValues);
        }
        
        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            // Exact type match, so a subclass instance never equals a base instance.
            if (obj.GetType() != this.GetType()) return false;
            return Equals((FixAttributeConfig) obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // Folds the values in order, matching the order-sensitive Equals; a null label
                // contributes 0.
                return ((Label != null ? Label.GetHashCode() : 0) * 397) ^ (PossibleValues != null ? PossibleValues.Aggregate(0, (h, v) => h * 31 + (v != null ? v.GetHashCode() : 0)) : 0);
            }
        }
        
        public static bool operator ==(FixAttributeConfig left, FixAttributeConfig right)
        {
            return Equals(left, right);
        }
        public static bool operator !=(FixAttributeConfig left, FixAttributeConfig right)
        {
            return !Equals(left, right);
        }

        public event EventHandler<EventArgs> ConfigChanged;
        public void NotifyConfigChanged()
        {
            ConfigChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
