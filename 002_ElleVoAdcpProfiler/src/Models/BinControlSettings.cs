/*
 * Holds an ADCP bin layout (mode, bin count, bin size, working depth) with value equality and XML
 * round-tripping. Every constructor first applies the defaults, then copies another instance or
 * overlays values read from XML. ToXElement writes the child elements that FromXElement reads
 * back, so their names must stay in step.
 */
using System;
using System.Xml.Linq;
using ElleVo.Common.Extensions;
using ElleVo.Common.Units;

namespace ElleVo.AdcpProfiler.Models
{
    internal class BinControlSettings : IEquatable<BinControlSettings>
    {
        public BinControlSettings()
        {
            // Defaults are 3 bins of 25 m at 100 m working depth; they stay wherever XML supplies
            // no value.
            Mode = BinControlMode.SetNumber;
            NumberOfBins = 3;
            BinSize = Length.FromMetres(25);
            WorkingDepth = Length.FromMetres(100);
        }

        public BinControlSettings(BinControlSettings other) : this()
        {
            // The source must not be null, since its properties are read directly.
            UpdateFrom(other);
        }

        public BinControlSettings(XElement element) : this()
        {
            FromXElement(element);
        }

        public void UpdateFrom(BinControlSettings other)
        {
            Mode = other.Mode;
            BinSize = other.BinSize;
            NumberOfBins = other.NumberOfBins;
            WorkingDepth = other.WorkingDepth;
        }

        /// <summary>
        /// Returns the XML Element representing this object
        /// </summary>
        public XElement ToXElement(XName name)
        {
            return new XElement(name,
                new XElement("Mode", Mode),
                BinSize.ToXElement("BinSize"),
                WorkingDepth.ToXElement("WorkingDepth"),
                new XElement("NumberOfBins", NumberOfBins));
        }

        /// <summary>
        /// Update the properties from a xml element (e.g. Settings file).
        /// </summary>
        public void FromXElement(XElement element)
        {
            if (element == null)
            {
                // A null element leaves the object unchanged, so a missing settings section keeps
                // the defaults.
                return;
            }
            // The current value is passed as the fallback for an absent child.
            BinSize = new Length(element.Element("BinSize"), BinSize);
            WorkingDepth = new Length(element.Element("WorkingDepth"), WorkingDepth);
            // A missing element casts to null and keeps the current count; non-integer text makes
            // the cast throw.
            NumberOfBins = (int?)element.Element("NumberOfBins") ?? NumberOfBins;
            Mode = element.GetElementValue("Mode", Mode);
        }

        public BinControlMode Mode { get; set; }

        public Length BinSize { get; set; }

        public Length WorkingDepth { get; set; }

        public int NumberOfBins { get; set; }

        public bool Equals(BinControlSettings other)
        {
            if (other is null)
            {
                return false;
            }
            if (ReferenceEquals(this, other))
            {
                return true;
            }
            return Mode == other.Mode && BinSize.Equals(other.BinSize) && NumberOfBins == other.NumberOfBins && WorkingDepth.Equals(other.WorkingDepth);
        }

        public override bool Equals(object obj)
        {
            if (obj is null)
            {
                return false;
            }
            if (ReferenceEquals(this, obj))
            {
                return true;
            }
            // The exact type match means a derived instance never equals a base one.
            if (obj.GetType() != GetType())
            {
                return false;
            }
            return Equals((BinControlSettings)obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // WorkingDepth is left out of the hash; equal objects still hash alike because
                // Equals compares a superset.
                var hashCode = (int)Mode;
                hashCode = (hashCode * 397) ^ BinSize.GetHashCode();
                return (hashCode * 397) ^ NumberOfBins;
            }
        }

        public static bool operator ==(BinControlSettings left, BinControlSettings right)
        {
            // The static Equals handles null on either side, so two nulls compare equal.
            return Equals(left, right);
        }

        public static bool operator !=(BinControlSettings left, BinControlSettings right)
        {
            return !Equals(left, right);
        }
    }
}
