/*
 * Holds the outcome of an alarm expression (level, message, sound choice and custom sound file)
 * and round-trips it through XML. ToXElement writes four child elements under a name the caller
 * chooses, and FromXElement reads them back into the existing instance, with each property's
 * current value passed along as the fallback. Equality and the hash code both cover all four
 * properties, so two instances with the same values match.
 */
using ElleVo.Common.Extensions;
using ElleVo.Common.Interfaces;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Xml.Linq;

namespace ElleVo.Alarm.Models
{
    /// <summary>
    /// Results produced by execution of an alarm expression.
    /// </summary>
    internal class AlarmResultsConfig : IEquatable<AlarmResultsConfig>
    {
        /// <summary>
        /// Strings start empty rather than null, so two fresh instances compare equal and serialize
        /// to empty elements.
        /// </summary>
        public AlarmResultsConfig()
        {
            AlarmLevel = AlarmLevel.None;
            Message = string.Empty;
            CustomSoundSourceFileName = string.Empty;
            SoundOption = AlarmSounds.None;
        }

        /// <summary>
        /// Throws NullReferenceException if other is null; the copy shares nothing mutable, since
        /// enums are values and strings are immutable.
        /// </summary>
        public AlarmResultsConfig(AlarmResultsConfig other)
        {
            AlarmLevel = other.AlarmLevel;
            Message = other.Message;
            CustomSoundSourceFileName = other.CustomSoundSourceFileName;
            SoundOption = other.SoundOption;
        }

        /// <summary>
        /// Enum properties become element text; the child element names must match those
        /// FromXElement looks up.
        /// </summary>
        public XElement ToXElement(XName name) => new XElement(name,
            new XElement("AlarmLevel", AlarmLevel),
            new XElement("Message", Message),
            new XElement("SoundOption", SoundOption),
            new XElement("CustomSoundSourceFileName", CustomSoundSourceFileName)
        );

        public void FromXElement(XElement element)
        {
            // The current value goes in as the fallback argument, so a default instance keeps its
            // defaults where the helper supplies no value.
            AlarmLevel = element.GetElementValue<AlarmLevel>("AlarmLevel", AlarmLevel);
            // Casting a missing element to string yields null, so ?? keeps the current Message,
            // while a present empty element sets it to an empty string.
            Message = (string) element.Element("Message") ?? Message;
            SoundOption = element.GetElementValue<AlarmSounds>("SoundOption", SoundOption);
            CustomSoundSourceFileName = (string)element.Element("CustomSoundSourceFileName") ?? CustomSoundSourceFileName;
        }

        #region Properties

        /// <summary>
        /// AlarmLevel level.
        /// </summary>
        public AlarmLevel AlarmLevel { get; set; }

        /// <summary>
        /// Alarm notification message.
        /// </summary>
        public string Message { get; set; }

        /// <summary>
        /// Sound to be played.
        /// </summary>
        public AlarmSounds SoundOption { get; set; }

        /// <summary>
        /// Source file name, if sound was selected from a file.
        /// </summary>
        public string CustomSoundSourceFileName { get; set; }

        #endregion

        #region Equality and hash code
        public bool Equals(AlarmResultsConfig other)
        {
            if (other == null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            // String == compares ordinally by value, so a null Message and an empty one are
            // unequal.
            return AlarmLevel == other.AlarmLevel && Message == other.Message && SoundOption == other.SoundOption &&
                   CustomSoundSourceFileName == other.CustomSoundSourceFileName;
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            // Comparing exact runtime types makes a derived instance unequal to a base instance
            // even when all values match.
            if (obj.GetType() != GetType())
            {
                return false;
            }

            return Equals((AlarmResultsConfig)obj);
        }

        [SuppressMessage("ReSharper", "NonReadonlyMemberInGetHashCode")]
        public override int GetHashCode()
        {
            // Unchecked lets the multiply by 397 wrap on overflow instead of throwing, and because
            // every property is settable the hash changes on any set, so an instance should not be
            // changed while it is a dictionary key.
            unchecked
            {
                int hashCode = (int)AlarmLevel;
                hashCode = (hashCode * 397) ^ (Message != null ? Message.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (int)SoundOption;
                hashCode = (hashCode * 397) ^ (CustomSoundSourceFileName != null ? CustomSoundSourceFileName.GetHashCode() : 0);
                return hashCode;
            }
        }
        #endregion

    }
}
