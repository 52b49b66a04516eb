/*
 * Abstract base for outputs that take their value from an observation data source. It also
 * provides static helpers that decide which observation properties can be exported and which units
 * each one offers. Supported properties are picked from a fixed list of types. The unit lists come
 * from the unit converter, with DateTime limited to two units. Field types are mapped to their
 * quantity types to look up units.
 */
using ElleVo.Common;
using ElleVo.Common.Extensions;
using ElleVo.Common.Units;
using ElleVo.NavViewCore.Observations;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace ElleVo.IO.Modbus.Models
{
    internal abstract class ModbusHoldingRegisterOutputDataSource : ModbusHoldingRegisterOutput
    {
        protected ModbusHoldingRegisterOutputDataSource(HoldingRegisterOutputConfig config) : base(config)
        {
        }

        /// <summary>
        /// Matches the exact property type only, so for example int? or float properties are not
        /// supported.
        /// </summary>
        public static bool IsPropertySupported(PropertyInfo propertyInfo)
        {
            var type = propertyInfo.PropertyType;
            if (type == typeof(DateTime) ||
                type == typeof(Length) ||
                type == typeof(Angle) ||
                type == typeof(Latitude) ||
                type == typeof(Longitude) ||
                type == typeof(double) ||
                type == typeof(int) ||
                type == typeof(bool) ||
                type == typeof(Force) ||
                type == typeof(Torque) ||
                type == typeof(Pressure) ||
                type == typeof(Density) ||
                type == typeof(Speed))
            {
                return true;
            }
            return false;
        }

        public static IEnumerable<PropertyInfo> GetProperties(Type type)
        {
            // Type.GetProperties() returns the type's public properties, which are then filtered
            // to the supported types.
            return type.GetProperties().Where(IsPropertySupported);
        }

        public static IEnumerable<Unit> GetUnits(Type type)
        {
            // Of all DateTime units, only seconds-since-1970 and a specified format are offered.
            if (type == typeof(DateTime))
            {
                return UnitConverter.GetUnits(type).Where(s =>
                    s.Name == DateTimeUnits.GetUnitName(DateTimeUnit.SecondsSince1970) ||
                    s.Name == DateTimeUnits.GetUnitName(DateTimeUnit.SpecifyFormat));
            }
            return UnitConverter.GetUnits(type);
        }

        /// <summary>
        /// Maps each kind of field to the quantity type whose units apply. For example, Heading,
        /// Pitch and Roll all use Angle units.
        /// </summary>
        public static IEnumerable<Unit> GetUnits(FieldType type)
        {
            switch (type)
            {
                case FieldType.Time :
                case FieldType.Duration :
                    return GetUnits(typeof(TimeSpan));
                case FieldType.Date :
                case FieldType.DateTime :
                    return GetUnits(typeof(DateTime)).Where(s =>
                        s.Name == DateTimeUnits.GetUnitName(DateTimeUnit.SecondsSince1970) ||
                        s.Name == DateTimeUnits.GetUnitName(DateTimeUnit.SpecifyFormat));
                case FieldType.Horizontal :
                case FieldType.Vertical :
                case FieldType.Height :
                case FieldType.Depth :
                case FieldType.InstrumentMechanicalAdjustment :
                case FieldType.StationOffset :
                    return GetUnits(typeof(Length));
                case FieldType.Pressure :
                    return GetUnits(typeof(Pressure));
                case FieldType.Speed :
                case FieldType.VerticalSpeed :
                case FieldType.HorizontalSpeed :
                case FieldType.HVCPSpeed :
                case FieldType.GPSSpeed :
                    return GetUnits(typeof(Speed));
                case FieldType.Heading :
                case FieldType.Course :
                case FieldType.Pitch :
                case FieldType.Roll :
                case FieldType.Sway :
                case FieldType.HullUp :
                    return GetUnits(typeof(Angle));
                case FieldType.Force :
                    return GetUnits(typeof(Force));
                case FieldType.PDOP :
                case FieldType.VDOP :
                case FieldType.HDOP :
                    // Dilution-of-precision values have no physical unit, so the scalar units are
                    // offered.
                    return UnitConverter.ScalarUnits.Units;
                case FieldType.HeaveAcceleration :
                case FieldType.SwayAcceleration :
                case FieldType.SurgeAcceleration :
                    return GetUnits(typeof(LinearAcceleration));
                case FieldType.PitchRate :
                case FieldType.RollRate :
                case FieldType.YawRate :
                    return GetUnits(typeof(AngularVelocity));
                case FieldType.PitchAcceleration :
                case FieldType.RollAcceleration :
                case FieldType.YawAcceleration :
                    return GetUnits(typeof(AngularAcceleration));
                case FieldType.Density :
                    return GetUnits(typeof(Density));
                case FieldType.Conductivity :
                    return GetUnits(typeof(Conductivity));
                case FieldType.Temperature :
                    return GetUnits(typeof(Temperature));
                case FieldType.Torque :
                    return GetUnits(typeof(Torque));
                // Unknown and Key have no unit list, and so does any value not listed above; all
                // of them throw.
                case FieldType.Unknown :
                case FieldType.Key :
                    throw new ArgumentOutOfRangeException(nameof(type), type, null);
                default:
                    throw new ArgumentOutOfRangeException(nameof(type), type, null);
            }
        }
    }
}
