/*
 * Holds the Hyperbox API endpoint and the list of available channels that a UI binds to. Only the
 * endpoint goes to and from XML. The channels are cleared on load and must be filled again through
 * UpdateChannels. UpdateFrom copies another instance's values and raises ConfigChanged, while
 * UpdateChannels and the property setters do not raise it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Caliburn.Micro;
using ElleVo.Common.Interfaces;
using ElleVo.Common.ViewModel;

namespace ElleVo.Video.Models
{
    class HyperboxSettings : BindableObject, IEquatable<HyperboxSettings> , IConfigChanged, IXSerializable
    {
        public HyperboxSettings()
        {
            ApiEndPoint = "http://localhost:62425";
            AvailableChannels = new BindableCollection<HyperboxChannel>();
        }

        /// <summary>
        /// Chaining to this() creates the collection first, since UpdateFrom calls Clear on it and
        /// would fail if it were null.
        /// </summary>
        public HyperboxSettings(HyperboxSettings other)
            : this()
        {
            UpdateFrom(other);
        }

        /// <summary>
        /// Expects a non-null element. A missing ApiEndPoint child sets the endpoint to null.
        /// </summary>
        public void FromXElement(XElement element)
        {
            ApiEndPoint = (string) element.Element("ApiEndPoint");
            AvailableChannels.Clear();
        }

        public XElement ToXElement(XName name)
        {
            var element = new XElement(name);
            element.Add(
                new XElement("ApiEndPoint", ApiEndPoint));
            return element;
        }

        public void UpdateFrom(HyperboxSettings other)
        {
            ApiEndPoint = other.ApiEndPoint;
            AvailableChannels.Clear();
            // Builds a new HyperboxChannel from each source item, so this settings object does not
            // hold the other's instances.
            AvailableChannels.AddRange(other.AvailableChannels.Select(s => new HyperboxChannel(s)));
            NotifyConfigChanged();
        }

        /// <summary>
        /// Adds the given instances directly and does not raise ConfigChanged.
        /// </summary>
        public void UpdateChannels(IEnumerable<HyperboxChannel> channels)
        {
            AvailableChannels.Clear();
            AvailableChannels.AddRange(channels);
        }

        public string ApiEndPoint { get; set; }

        public BindableCollection<HyperboxChannel> AvailableChannels { get; set; }

        public bool Equals(HyperboxSettings other)
        {
            if (ReferenceEquals(other, null)) return false;
            if (ReferenceEquals(this, other)) return true;
            // SequenceEqual depends on order and uses HyperboxChannel equality, so the same
            // channels in a different order are not equal.
            return string.Equals(ApiEndPoint, other.ApiEndPoint) && AvailableChannels.SequenceEqual(other.AvailableChannels);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            if (obj.GetType() != GetType()) return false;
            return Equals((HyperboxSettings) obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // Example: with 3 channels, the result is the endpoint hash times 397, XOR 3.
                // Unchecked lets the multiplication wrap instead of throwing. The value changes
                // whenever the endpoint or the channel count changes.
                return ((ApiEndPoint != null ? ApiEndPoint.GetHashCode() : 0) * 397) ^ (AvailableChannels != null ? AvailableChannels.Count : 0);
            }
        }

        public event EventHandler<EventArgs> ConfigChanged;

        public void NotifyConfigChanged()
        {
            ConfigChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
