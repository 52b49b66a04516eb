/*
 * Holds the settings for reading PosMv data: checksum use, message-time use, publishing only when
 * aligned, a CRS code and an optional time offset. ToXElement and FromXElement round-trip them as
 * child elements of one XML element. Loading a time offset also writes it into the shared
 * Helpers.PosMvOffset, so other code sees it once configuration is read. Equality and hashing use
 * the same four fields.
 */
using System;
using System.Xml.Linq;
using ElleVo.Common.Time;
using ElleVo.Geodetics;

namespace ElleVo.IO.PosMv.Models
{
    internal class Config : IEquatable<Config>
    {
        /// <summary>
        /// Defaults: both flags true, CRS code taken from the WGS84 entry of the Geodesy singleton,
        /// OnlyPublishIfAligned false and no time offset.
        /// </summary>
        public Config()
        {
            UseMessageTime = true;
            UseChecksum = true;
            CrsCode = Geodesy.Instance.WGS84.CrsCode;
        }

        public Config(Config other)
        {
            UseMessageTime = other.UseMessageTime;
            UseChecksum = other.UseChecksum;
            OnlyPublishIfAligned = other.OnlyPublishIfAligned;
            CrsCode = other.CrsCode;
            TimeOffset = other.TimeOffset;
        }

        public bool UseChecksum { get; set; }

        public bool UseMessageTime { get; set; }

        public int CrsCode { get; set; }

        public bool OnlyPublishIfAligned { get; set; }

        public DateTime? TimeOffset { get; set; }


        public XElement ToXElement(XName name)
        {
            var e = new XElement(name,
                new XElement("UseChecksum", UseChecksum),
                new XElement("UseMessageTime", UseMessageTime),
                new XElement("OnlyPublishIfAligned", OnlyPublishIfAligned),
                new XElement("CrsCode", CrsCode));

            // TimeOffset is written only when set, so a config without an offset round-trips with
            // no TimeOffset element.
            if (TimeOffset.HasValue)
                e.Add(new XElement("TimeOffset", TimeOffset.Value));

            return e;
        }

        public void FromXElement(XElement element)
        {
            if (element == null)
                return;

            // A missing child casts to null, so each setting keeps its current value rather than
            // resetting.
            UseChecksum = (bool?)element.Element("UseChecksum") ?? UseChecksum;
            UseMessageTime = (bool?)element.Element("UseMessageTime") ?? UseMessageTime;
            OnlyPublishIfAligned = (bool?)element.Element("OnlyPublishIfAligned") ?? OnlyPublishIfAligned;
            CrsCode = (int?)element.Element("CrsCode") ?? CrsCode;
            TimeOffset = (DateTime?)element.Element("TimeOffset") ?? TimeOffset;

            // Side effect on static state: any offset, loaded or already held, is marked UTC via
            // SpecifyKind and stored globally.
            if (TimeOffset.HasValue)
                Helpers.PosMvOffset = TimeOffset.Value.SpecifyKind(DateTimeKind.Utc);
        }

        public bool Equals(Config other)
        {
            if (other is null)
                return false;

            if (ReferenceEquals(this, other))
                return true;

            // Compares the same fields GetHashCode mixes, so equal configs always hash equally.
            return UseChecksum == other.UseChecksum
                   && UseMessageTime == other.UseMessageTime
                   && CrsCode == other.CrsCode
                   && OnlyPublishIfAligned == other.OnlyPublishIfAligned;
        }

        public override bool Equals(object obj)
        {
            if (obj is null)
                return false;
            if (ReferenceEquals(this, obj))
                return true;
            if (obj.GetType() != GetType())
                return false;

            return Equals((Config) obj);
        }

        public override int GetHashCode()
        {
            // Overflow from the 397 multiplications wraps instead of throwing.
            unchecked
            {
                return (((UseChecksum.GetHashCode() * 397
                          ^ UseMessageTime.GetHashCode()) * 397)
                        ^ CrsCode) * 397
                       ^ OnlyPublishIfAligned.GetHashCode();
            }
        }
    }
}
