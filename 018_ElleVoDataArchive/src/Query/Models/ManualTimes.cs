/*
 * Holds an ordered list of timestamps with value semantics and round-trips it through XML, one
 * child "Time" element per timestamp. The copy constructor and UpdateFrom replace the list
 * contents from another instance, while the XElement constructor and FromXElement replace them
 * from XML. Equality and hashing both follow the list's contents in order, so two instances
 * compare equal only when they hold the same timestamps in the same sequence.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace ElleVo.DataArchive.Query.Models
{
    public class ManualTimes : IEquatable<ManualTimes>
    {
        public ManualTimes()
        {
            TimeStamps = new List<DateTime>();
        }

        public ManualTimes(ManualTimes other)
            : this()
        {
            UpdateFrom(other);
        }

        /// <summary>
        /// Clears the existing list and refills it, so the result is a replacement of the contents
        /// rather than a merge.
        /// </summary>
        public void UpdateFrom(ManualTimes other)
        {
            TimeStamps.Clear();
            foreach (DateTime time in other.TimeStamps)
            {
                TimeStamps.Add(time);
            }
        }

        public ManualTimes(XElement element)
            : this()
        {
            // A null element leaves the list empty.
            if (element == null) return;

            FromXElement(element);
        }

        public XElement ToXElement(XName name)
        {
            XElement e = new XElement(name);

            foreach (DateTime time in TimeStamps)
            {
                e.Add(new XElement("Time", time));
            }

            return e;
        }

        public void FromXElement(XElement element)
        {
            TimeStamps.Clear();

            // Only direct children named "Time" are read; any other children are ignored.
            foreach (XElement e in element.Elements("Time"))
            {
                TimeStamps.Add((DateTime?)e ?? DateTime.MinValue);
            }
        }

        public List<DateTime> TimeStamps { get; set; }

        #region IEquatable Members

        public bool Equals(ManualTimes other)
        {
            if (other == null) return false;

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            // Order and duplicates both count: [a, b] differs from [b, a] and from [a, a, b].
            return TimeStamps.SequenceEqual(other.TimeStamps);
        }

        #endregion IEquatable Members

        #region class members

        public override bool Equals(object obj)
        {
            if (obj == null) return false;

            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            // An exact runtime type match is required, so an instance of a derived type never
            // equals a base instance.
            if (obj.GetType() != GetType())
            {
                return false;
            }

            return Equals((ManualTimes)obj);
        }

        public override int GetHashCode()
        {
            // The property has a public setter, so the list can be null here.
            if (TimeStamps == null) return 0;

            unchecked
            {
                // This is an order-sensitive fold matching SequenceEqual. An empty list hashes to
                // 17.
                var hashCode = 17;
                foreach (DateTime time in TimeStamps)
                {
                    hashCode = hashCode * 31 + time.GetHashCode();
                }

                return hashCode;
            }
        }

        public static bool operator ==(ManualTimes left, ManualTimes right)
        {
            // The static object.Equals returns true for two nulls and false for one null, and
            // otherwise calls the override above.
            return Equals(left, right);
        }

        public static bool operator !=(ManualTimes left, ManualTimes right)
        {
            return !Equals(left, right);
        }

        #endregion class members
    }
}
