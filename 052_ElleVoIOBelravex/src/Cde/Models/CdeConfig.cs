/*
 * Holds the correction settings for two cable engines, an offset length and a scale factor for
 * each. The copy constructor lets callers take independent snapshots. ToXElement and FromXElement
 * round-trip the four values under fixed child names. Equals compares the values one by one, so an
 * edited copy can be checked against the one in use.
 */
using System;
using System.Xml.Linq;
using ElleVo.Common.Units;

namespace ElleVo.IO.Belravex.Cde.Models
{
    internal class CdeConfig : IEquatable<CdeConfig>
    {
        #region Constructor

        public CdeConfig()
        {
            Cable1CMinusO = Length.Empty;
            Cable1Scalar = 1.0;
            Cable2CMinusO = Length.Empty;
            Cable2Scalar = 1.0;
        }

        /// <summary>
        /// Each property is assigned from other, so setting a property on either instance
        /// afterwards does not change the other; other must not be null.
        /// </summary>
        public CdeConfig(CdeConfig other)
        {
            Cable1CMinusO = other.Cable1CMinusO;
            Cable1Scalar = other.Cable1Scalar;
            Cable2CMinusO = other.Cable2CMinusO;
            Cable2Scalar = other.Cable2Scalar;
        }

        #endregion

        #region Properties

        public Length Cable1CMinusO { get; set; }

        public double Cable1Scalar { get; set; }

        public Length Cable2CMinusO { get; set; }

        public double Cable2Scalar { get; set; }

        #endregion

        #region Serialisation

        public XElement ToXElement(XName name)
        {
            return new XElement(name,
                Cable1CMinusO.ToXElement("Cable1CMinusO"),
                new XElement("Cable1Scalar", Cable1Scalar),
                Cable2CMinusO.ToXElement("Cable2CMinusO"),
                new XElement("Cable2Scalar", Cable2Scalar));
        }

        /// <summary>
        /// Each setting keeps its current value when its conversion yields null, as the double?
        /// conversion does for a missing child, so a partial element updates only what it contains
        /// and a null element changes nothing.
        /// </summary>
        public void FromXElement(XElement element)
        {
            if (element == null)
            {
                return;
            }

            Cable1CMinusO = (Length?)element.Element("Cable1CMinusO") ?? Cable1CMinusO;
            Cable1Scalar = (double?)element.Element("Cable1Scalar") ?? Cable1Scalar;

            Cable2CMinusO = (Length?)element.Element("Cable2CMinusO") ?? Cable2CMinusO;
            Cable2Scalar = (double?)element.Element("Cable2Scalar") ?? Cable2Scalar;
        }

        #endregion

        #region IEquatable

        /// <summary>
        /// A null argument gives false; otherwise all four values must match, and the scalars must
        /// be exactly equal as doubles.
        /// </summary>
        public bool Equals(CdeConfig other)
        {
            if (other == null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            return Cable1CMinusO == other.Cable1CMinusO &&
                   Cable1Scalar == other.Cable1Scalar &&
                   Cable2CMinusO == other.Cable2CMinusO &&
                   Cable2Scalar == other.Cable2Scalar;
        }
        #endregion
    }
}
