/*
 * Stores a nominal speed, a size and a scaling flag, and turns an input speed into a size that is
 * either fixed or grows linearly with speed. Values round-trip through XML and can be copied from
 * another instance, which raises ConfigChanged for subscribers. Instances compare by value across
 * all three properties.
 */
using System;
using System.Xml.Linq;
using ElleVo.Common.Extensions;
using ElleVo.Common.Interfaces;
using ElleVo.Common.Units;

namespace ElleVo.Vehicles.Models
{
    public class VehicleServiceSettings : IVehicleServiceSettings, IConfigChanged, IEquatable<VehicleServiceSettings>, IXSerializable
    {
        /// <summary>
        /// These defaults match the fallbacks that FromXElement passes in.
        /// </summary>
        public VehicleServiceSettings()
        {
            NominalSpeed    = Speed.FromKnots(10);
            SizeAtSpeed     = 30;
            ScaleWithSpeed  = true;
        }

        /// <summary>
        /// other must not be null. ConfigChanged is raised by UpdateFrom here but reaches no
        /// handler, since none can be attached yet.
        /// </summary>
        public VehicleServiceSettings(VehicleServiceSettings other)
        {
            UpdateFrom(other);
        }

        #region Serialization

        public XElement ToXElement(XName name)
        {
            return new XElement(name,
                NominalSpeed.ToXElement("NominalSpeed"),
                new XElement("SizeAtSpeed", SizeAtSpeed),
                new XElement("ScaleWithSpeed", ScaleWithSpeed));
        }

        public void FromXElement(XElement element)
        {
            // A null element leaves the current values unchanged. Unlike UpdateFrom, loading does
            // not raise ConfigChanged.
            if (element == null)
            {
                return;
            }
            NominalSpeed = new Speed(element.Element("NominalSpeed"), Speed.FromKnots(10));
            SizeAtSpeed = element.GetElementValue("SizeAtSpeed", 30);
            ScaleWithSpeed = element.GetElementValue("ScaleWithSpeed", true);
        }

        #endregion

        public Speed NominalSpeed { get; set; }
        public double SizeAtSpeed { get; set; }
        public bool ScaleWithSpeed { get; set; }

        public double ArrowSize(Speed inputSpeed)
        {
            // Example: with SizeAtSpeed 30 and NominalSpeed 10 knots, an input of 20 knots gives
            // 30 * 2 = 60 and 5 knots gives 15. Only the ratio of the speeds matters, so both are
            // taken in metres per second.
            if (!ScaleWithSpeed)
            {
                return SizeAtSpeed;
            }
            return SizeAtSpeed * inputSpeed.MetresPerSecond / NominalSpeed.MetresPerSecond;
        }

        public void UpdateFrom(VehicleServiceSettings other)
        {
            NominalSpeed = other.NominalSpeed;
            SizeAtSpeed = other.SizeAtSpeed;
            ScaleWithSpeed = other.ScaleWithSpeed;

            // Listeners are notified once, after all three values are copied, so they never see a
            // partial update.
            NotifyConfigChanged();
        }

        #region Equality members

        public event EventHandler<EventArgs> ConfigChanged;

        public void NotifyConfigChanged()
        {
            ConfigChanged?.Invoke(this, EventArgs.Empty);
        }

        public bool Equals(VehicleServiceSettings other)
        {
            if (other is null) return false;
            if (ReferenceEquals(this, other)) return true;
            return NominalSpeed.Equals(other.NominalSpeed) && SizeAtSpeed.Equals(other.SizeAtSpeed)
                   && ScaleWithSpeed == other.ScaleWithSpeed;
        }

        public override bool Equals(object obj)
        {
            if (obj is null) return false;
            if (ReferenceEquals(this, obj)) return true;
            // The exact type check means a derived instance never equals a base instance, which
            // keeps equality symmetric.
            if (obj.GetType() != GetType()) return false;
            return Equals((VehicleServiceSettings) obj);
        }

        public override int GetHashCode()
        {
            // unchecked lets the multiply by 397 wrap on overflow whatever the project's overflow
            // checking setting is. The hash uses the same three properties as Equals, so equal
            // instances hash alike. Changing a property changes the hash.
            unchecked
            {
                var hashCode = NominalSpeed.GetHashCode();
                hashCode = (hashCode * 397) ^ SizeAtSpeed.GetHashCode();
                hashCode = (hashCode * 397) ^ ScaleWithSpeed.GetHashCode();
                return hashCode;
            }
        }
        #endregion
    }
}
