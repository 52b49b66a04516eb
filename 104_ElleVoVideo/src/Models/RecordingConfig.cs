/*
 * Holds the settings for a recording: a base folder, an encoder option string, and an optional
 * duration limit. The parameterless constructor sets the defaults, and UpdateFrom copies every
 * setting from another instance. Value equality compares all four settings, and ToXElement and
 * FromXElement write and read them as XML child elements.
 */
using System;
using System.Xml.Linq;

using ElleVo.Common.Interfaces;

namespace ElleVo.Video.Models
{
    internal class RecordingConfig : IEquatable<RecordingConfig>, IXSerializable
    {
        public RecordingConfig()
        {
            BaseFolder = @"D:/Recordings";

            ConfigString = "video::b='5M' audio::codec='null'";
            MaxDuration = TimeSpan.FromMinutes(30);
            LimitTime = true;
        }

        public RecordingConfig(RecordingConfig other)
        {
            // A null argument throws NullReferenceException when the first property is read.
            UpdateFrom(other);
        }

        public void UpdateFrom(RecordingConfig other)
        {
            BaseFolder = other.BaseFolder;
            ConfigString = other.ConfigString;
            LimitTime = other.LimitTime;
            MaxDuration = other.MaxDuration;
        }

        public string BaseFolder { get; set; }

        public string ConfigString { get; set; }

        public bool LimitTime { get; set; }

        public TimeSpan MaxDuration { get; set; }

        public bool Equals(RecordingConfig other)
        {
            // The cast to object avoids the overloaded == operator, which would call back into
            // Equals and recurse.
            if ((object)other == null)
                return false;
            if (ReferenceEquals(this, other))
                return true;
            return string.Equals(BaseFolder, other.BaseFolder) && string.Equals(ConfigString, other.ConfigString) && LimitTime == other.LimitTime && MaxDuration.Equals(other.MaxDuration);
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;
            if (ReferenceEquals(this, obj))
                return true;
            // Requiring the exact same type keeps equality symmetric when a subclass is compared
            // with a base instance.
            if (obj.GetType() != GetType())
                return false;
            return Equals((RecordingConfig)obj);
        }

        public override int GetHashCode()
        {
            // Combines the same four fields that Equals compares. Unchecked lets the multiply by
            // 397 wrap on overflow instead of throwing.
            unchecked
            {
                int num = ((BaseFolder != null ? BaseFolder.GetHashCode() : 0) * 397 ^ (ConfigString != null ? ConfigString.GetHashCode() : 0)) * 397 ^ LimitTime.GetHashCode();
                return num * 397 ^ MaxDuration.GetHashCode();
            }
        }

        public static bool operator ==(RecordingConfig left, RecordingConfig right)
        {
            // Static object.Equals handles a null on either side, so two nulls compare equal, and
            // otherwise calls the overridden Equals.
            return Equals(left, right);
        }

        public static bool operator !=(RecordingConfig left, RecordingConfig right)
        {
            return !Equals(left, right);
        }

        public XElement ToXElement(XName name)
        {
            // MaxDuration is written as an XML duration, such as PT30M for 30 minutes, which the
            // TimeSpan? cast in FromXElement reads back.
            return new XElement(name, new XElement("Folder", BaseFolder), new XElement("ConfigString", ConfigString),
                new XElement("LimitTime", LimitTime), new XElement("MaxDuration", MaxDuration));
        }

        public void FromXElement(XElement element)
        {
            if (element == null)
                return;

            // If Folder or ConfigString is missing, the property becomes null.
            BaseFolder = (string)element.Element("Folder");
            ConfigString = (string)element.Element("ConfigString");
            // A missing LimitTime becomes false, not the constructor default of true. A missing
            // MaxDuration keeps the current value.
            LimitTime = (bool?)element.Element("LimitTime") ?? false;
            MaxDuration = (TimeSpan?)element.Element("MaxDuration") ?? MaxDuration;
        }
    }
}
