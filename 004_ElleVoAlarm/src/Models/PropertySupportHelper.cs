using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using ElleVo.Common.Units;

namespace ElleVo.Alarm.Models
{
    /// <summary>
    /// Finds the properties of an observation type that an alarm can take as a value.
    /// </summary>
    internal static class PropertySupportHelper
    {
        /// <summary>
        /// The browsable, readable public properties whose type is one of acceptedTypes.
        /// </summary>
        public static IEnumerable<PropertyInfo> GetProperties(Type type, IEnumerable<Type> acceptedTypes)
        {
            var accepted = new HashSet<Type>(acceptedTypes);
            return type.GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .Where(p => p.CanRead && accepted.Contains(p.PropertyType))
                .Where(p => p.GetCustomAttribute<BrowsableAttribute>()?.Browsable ?? true);
        }

        /// <summary>
        /// The types that UnitConverter can turn into a number.
        /// </summary>
        public static IEnumerable<Type> GetDefaultAcceptedTypes()
        {
            return new[]
            {
                typeof(Angle), typeof(Latitude), typeof(Longitude), typeof(Length), typeof(Force), typeof(Torque),
                typeof(Speed), typeof(Pressure), typeof(Density), typeof(Temperature), typeof(Conductivity),
                typeof(DateTime), typeof(LinearAcceleration), typeof(AngularVelocity), typeof(AngularAcceleration),
                typeof(Mass), typeof(int), typeof(double), typeof(bool), typeof(TimeSpan), typeof(Area), typeof(MagneticField),
            };
        }
    }
}
