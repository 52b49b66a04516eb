/*
 * Describes one quick fix: a Guid id, a name and description, a function-key hotkey with a
 * modifier, a maximum observation age, and lists of attribute, data source id, image source, query
 * and fix position settings. The copy constructor keeps the Id and builds new lists of new items
 * through each item type's copy constructor. ToXElement and FromXElement turn a config into XML
 * and back, and ConfigToDbFormat and ConfigFromDbFormat wrap that as text under a "Config" root.
 * Equals compares every field, with lists compared through EqualsAll.
 */
using System;
using ElleVo.Common.Extensions;
using ElleVo.NavViewCore.Attributes.Models;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using System.Xml.Linq;

namespace ElleVo.DataArchive.QuickFix.Models
{
    internal class QuickFixConfig : IEquatable<QuickFixConfig>
    {
        /// <summary>
        /// A new array on each read, holding the 24 keys F1 through F24 offered as hotkeys.
        /// </summary>
        public static IEnumerable<Key> AvailableKeys =>
            new[]
            {
                Key.F1,
                Key.F2,
                Key.F3,
                Key.F4,
                Key.F5,
                Key.F6,
                Key.F7,
                Key.F8,
                Key.F9,
                Key.F10,
                Key.F11,
                Key.F12,
                Key.F13,
                Key.F14,
                Key.F15,
                Key.F16,
                Key.F17,
                Key.F18,
                Key.F19,
                Key.F20,
                Key.F21,
                Key.F22,
                Key.F23,
                Key.F24
            };

        /// <summary>
        /// Five single choices; combinations of flags are not offered here.
        /// </summary>
        public static IEnumerable<ModifierKeys> AvailableModifierKeys => new[]
            {ModifierKeys.None, ModifierKeys.Alt, ModifierKeys.Control, ModifierKeys.Shift, ModifierKeys.Windows};

        public QuickFixConfig()
        {
            // Each new config gets a fresh Guid; all lists start empty rather than null, which
            // ToXElement, FromXElement and Equals depend on because they call Any, Add and
            // EqualsAll without null checks.
            Id = Guid.NewGuid();
            Name = "Quick Fix";
            Description = string.Empty;
            Key = Key.F1;
            ModifierKeys = ModifierKeys.None;
            Attributes = new List<FixAttributeConfig>();
            DataSourceIds = new List<Guid>();
            ImageSources = new List<ImageSourceConfig>();
            // One minute, written to XML as the duration "PT1M".
            ObsMaxAge = TimeSpan.FromMinutes(1);
            FixPositionConfigs = new List<FixPositionConfig>();
            QueryConfigs = new List<QuickFixQueryConfig>();
        }

        public QuickFixConfig(QuickFixConfig other)
        {
            // The Id is kept, so the copy stands for the same quick fix; adding, removing or
            // replacing items in the copy's lists leaves other's lists unchanged.
            Id = other.Id;
            Name = other.Name;
            Description = other.Description;
            Key = other.Key;
            ModifierKeys = other.ModifierKeys;
            Attributes = new List<FixAttributeConfig>(other.Attributes.Select(i => new FixAttributeConfig(i)));
            DataSourceIds = new List<Guid>(other.DataSourceIds);
            ImageSources = new List<ImageSourceConfig>(other.ImageSources.Select(i => new ImageSourceConfig(i)));
            ObsMaxAge = other.ObsMaxAge;
            FixPositionConfigs = new List<FixPositionConfig>(other.FixPositionConfigs.Select(i => new FixPositionConfig(i)));
            QueryConfigs = new List<QuickFixQueryConfig>(other.QueryConfigs.Select(s => new QuickFixQueryConfig(s)));
        }

        public XElement ToXElement(XName name)
        {
            // Key and ModifierKeys are written by enum name, such as "F5" and "Control", and
            // ObsMaxAge in XML duration form.
            XElement element = new XElement(name,
                new XAttribute("Version", "2.0"),
                new XElement("Id", Id),
                new XElement("Name", Name),
                new XElement("Description", Description),
                new XElement("Key", Key),
                new XElement("ModifierKeys", ModifierKeys),
                new XElement("ObsMaxAge", ObsMaxAge));

            // Each list block is added only when the list is non-empty; FromXElement treats a
            // missing block as no items, so an empty list still round-trips.
            if (Attributes.Any())
            {
                XElement attributesElement = new XElement("Attributes");
                foreach (var attribute in Attributes)
                {
                    attributesElement.Add(attribute.ToXElement("Attribute"));
                }

                element.Add(attributesElement);
            }

            if (DataSourceIds.Any())
            {
                // All ids go into one comma-separated text value, so two ids become "id1,id2",
                // which FromXElement splits on commas.
                element.Add(new XElement("DataSourceIds", string.Join(",", DataSourceIds)));
            }

            if (ImageSources.Any())
            {
                XElement imageSourcesElement = new XElement("ImageSources");
                foreach (var imageSource in ImageSources)
                {
                    imageSourcesElement.Add(imageSource.ToXElement("ImageSource"));
                }

                element.Add(imageSourcesElement);
            }

            if (QueryConfigs.Any())
            {
                XElement queryConfigsElement = new XElement("QueryConfigs");
                foreach (var queryConfig in QueryConfigs)
                {
                    queryConfigsElement.Add(queryConfig.ToXElement("QueryConfig"));
                }

                element.Add(queryConfigsElement);
            }

            if (FixPositionConfigs.Any())
            {
                XElement fixPositionConfigsElement = new XElement("FixPositionConfigs");
                foreach (var fixPositionConfig in FixPositionConfigs)
                {
                    fixPositionConfigsElement.Add(fixPositionConfig.ToXElement("FixPositionConfig"));
                }
                element.Add(fixPositionConfigsElement);
            }

            return element;
        }

        /// <summary>
        /// Scalars keep their current values when an element is missing, and list items are
        /// appended to the existing lists without clearing them, so reading into a config that
        /// already holds items keeps those items ahead of the new ones.
        /// </summary>
        public void FromXElement(XElement element)
        {
            if (element == null)
                return;
            // A missing element casts to null and ?? keeps the current value; a present but
            // malformed value throws instead.
            Id = (Guid?)element.Element("Id") ?? Id;
            Name = (string)element.Element("Name") ?? Name;
            Description = (string)element.Element("Description") ?? Description;
            Key = element.GetElementValue("Key", Key);
            ModifierKeys = element.GetElementValue("ModifierKeys", ModifierKeys);
            ObsMaxAge = (TimeSpan?)element.Element("ObsMaxAge") ?? ObsMaxAge;

            var attributesElement = element.Element("Attributes");
            if (attributesElement != null)
            {
                foreach (var attributeElement in attributesElement.Elements("Attribute"))
                {
                    // Each item is read by a new default-constructed instance through its own
                    // FromXElement.
                    FixAttributeConfig attribute = new FixAttributeConfig();
                    attribute.FromXElement(attributeElement);
                    Attributes.Add(attribute);
                }
            }

            var dataSourcesElement = element.Element("DataSourceIds");
            if (dataSourcesElement != null)
            {
                // Every comma-separated piece must be a valid Guid, or Guid.Parse throws with the
                // earlier fields and attributes already set.
                DataSourceIds.AddRange(Array.ConvertAll(dataSourcesElement.Value.Split(','), Guid.Parse));
            }

            var imageSourcesElement = element.Element("ImageSources");
            if (imageSourcesElement != null)
            {
                foreach (var imageSourceElement in imageSourcesElement.Elements("ImageSource"))
                {
                    ImageSourceConfig imageSource = new ImageSourceConfig();
                    imageSource.FromXElement(imageSourceElement);
                    ImageSources.Add(imageSource);
                }
            }

            var queryConfigsElement = element.Element("QueryConfigs");
            if (queryConfigsElement != null)
            {
                foreach (var queryConfigElement in queryConfigsElement.Elements("QueryConfig"))
                {
                    QuickFixQueryConfig queryConfig = new QuickFixQueryConfig();
                    queryConfig.FromXElement(queryConfigElement);
                    QueryConfigs.Add(queryConfig);
                }
            }

            var fixPositionConfigsElement = element.Element("FixPositionConfigs");
            if (fixPositionConfigsElement != null)
            {
                foreach (var fixPositionConfigElement in fixPositionConfigsElement.Elements("FixPositionConfig"))
                {
                    FixPositionConfig fixPositionConfig = new FixPositionConfig();
                    fixPositionConfig.FromXElement(fixPositionConfigElement);
                    FixPositionConfigs.Add(fixPositionConfig);
                }
            }
        }

        public string ConfigToDbFormat()
        {
            // ConfigFromDbFormat reads this text back.
            return ToXElement("Config").ToString();
        }

        public void ConfigFromDbFormat(String config)
        {
            // Null leaves every value unchanged; malformed XML makes XElement.Parse throw, and the
            // root name is not checked.
            if (config == null)
            {
                return;
            }

            XElement element = XElement.Parse(config);
            FromXElement(element);
        }

        public Guid Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public Key Key { get; set; }
        public ModifierKeys ModifierKeys { get; set; }
        public List<FixAttributeConfig> Attributes { get; set; }
        public List<Guid> DataSourceIds { get; set; }
        public List<ImageSourceConfig> ImageSources { get; set; }
        public TimeSpan ObsMaxAge { get; set; }
        public List<QuickFixQueryConfig> QueryConfigs { get; set; }
        public List<FixPositionConfig> FixPositionConfigs { get; set; }

        public bool Equals(QuickFixConfig other)
        {
            // Null is never equal and the same reference always is; otherwise the Id, name,
            // description, hotkey, observation age and all five lists must match.
            if (other == null)
                return false;

            if (ReferenceEquals(this, other))
                return true;

            if (!QueryConfigs.EqualsAll(other.QueryConfigs))
                return false;

            return Id.Equals(other.Id) && Name == other.Name && Description == other.Description &&
                   Key == other.Key && ModifierKeys == other.ModifierKeys &&
                   Attributes.EqualsAll(other.Attributes) &&
                   DataSourceIds.EqualsAll(other.DataSourceIds) &&
                   ImageSources.EqualsAll(other.ImageSources) &&
                   ObsMaxAge == other.ObsMaxAge &&
                   QueryConfigs.EqualsAll(other.QueryConfigs) &&
                   FixPositionConfigs.EqualsAll(other.FixPositionConfigs);
        }
    }
}
