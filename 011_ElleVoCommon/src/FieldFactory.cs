/*
 * Builds converters that turn raw field input, either a binary byte slice or a piece of text, into
 * typed values such as lengths, angles, coordinates, physical quantities, times and plain numbers.
 * CreateDataField and CreateStringField switch on FieldType and resolve a unit of measure once,
 * when the field is created. They start from a display preference and replace it when unitName
 * matches a known option, then return a DataField or StringField holding a converter lambda and a
 * validity test. Binary converters decode bytes through BytesToDouble, and text converters isolate
 * the numeric part with GetNumbers before calling the quantity's own parser. The preferences are
 * read at creation, so a later change to them does not affect fields already built.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using ElleVo.Common.Extensions;
using ElleVo.Common.Units;

namespace ElleVo.Common
{
    /// <summary>
    /// Stateless helpers; every returned field captures its own unit, scale, byte order and culture
    /// in closures, so fields can be created independently of each other.
    /// </summary>
    internal static class FieldFactory
    {
        /// <summary>
        /// Swaps the high and low byte of a 16-bit value, e.g. 0x1234 becomes 0x3412.
        /// </summary>
        private static ushort ReverseBytes(ushort value)
        {
            return (ushort)((value & 0xFFU) << 8 | (value & 0xFF00U) >> 8);
        }
        /// <summary>
        /// Returns a new two-element array holding the first two input bytes in swapped order; any
        /// bytes past index 1 are ignored, and fewer than two bytes throws.
        /// </summary>
        private static byte[] ReverseBytes(byte[] value)
        {
            byte[] reverse = new byte[] { value[1], value[0] };

            return reverse;
        }

        /// <summary>
        /// Decodes data starting at index 0 into a double. It needs at least 2, 4 or 8 bytes
        /// depending on type, or indexing and BitConverter throw. BitConverter reads in the
        /// machine's own byte order, so the non-big-endian branches pass data straight through. Any
        /// ValueDataType without a case here leaves the result as NaN. Int64 and UInt64 values
        /// above 2^53 lose precision when stored in a double.
        /// </summary>
        public static double BytesToDouble(byte[] data, bool isBigEndian, ValueDataType type)
        {
            // NaN is the result for unhandled types, and the DataField validity tests receive it
            // as an invalid value.
            double result = double.NaN;
            byte[] convertedData;
            switch (type)
            {
                case ValueDataType.Int16:
                    if (isBigEndian)
                    {
                        // For 16-bit values, big-endian input is a plain byte swap of the first
                        // two bytes.
                        result = BitConverter.ToInt16(ReverseBytes(data), 0);
                    }
                    else
                    {
                        result = BitConverter.ToInt16(data, 0);
                    }
                    break;
                case ValueDataType.UInt16:
                    if (isBigEndian)
                    {
                        result = BitConverter.ToUInt16(ReverseBytes(data), 0);
                    }
                    else
                    {
                        result = BitConverter.ToUInt16(data, 0);
                    }
                    break;
                case ValueDataType.Int32:
                    // For 4-byte big-endian input, the bytes inside each 16-bit pair are swapped
                    // and the pairs keep their order: [A,B,C,D] becomes [B,A,D,C]. On a
                    // little-endian machine the bytes 00 01 00 02 become 01 00 02 00, which reads
                    // as 0x00020001 = 131073, so the first 16-bit word lands in the low half.
                    convertedData = new byte[] { data[1], data[0], data[3], data[2] };
                    if (isBigEndian)
                    {
                        result = BitConverter.ToInt32(convertedData, 0);
                    }
                    else
                    {
                        result = BitConverter.ToInt32(data, 0);
                    }
                    break;
                case ValueDataType.UInt32:
                    // Same pair-wise swap as the Int32 case, read as unsigned.
                    convertedData = new byte[] { data[1], data[0], data[3], data[2] };
                    if (isBigEndian)
                    {
                        result = BitConverter.ToUInt32(convertedData, 0);
                    }
                    else
                    {
                        result = BitConverter.ToUInt32(data, 0);
                    }
                    break;
                case ValueDataType.Float:
                    // Same pair-wise swap, with the four bytes reinterpreted as an IEEE single and
                    // widened to double.
                    convertedData = new byte[] { data[1], data[0], data[3], data[2] };
                    if (isBigEndian)
                    {
                        result = BitConverter.ToSingle(convertedData, 0);
                    }
                    else
                    {
                        result = BitConverter.ToSingle(data, 0);
                    }
                    break;
                case ValueDataType.Int64:
                    // For 8-byte big-endian input, each of the four 16-bit pairs is swapped in
                    // place: [A,B,C,D,E,F,G,H] becomes [B,A,D,C,F,E,H,G], and the pair order is
                    // kept.
                    convertedData = new byte[] { data[1], data[0], data[3], data[2], data[5], data[4], data[7], data[6] };
                    if (isBigEndian)
                    {
                        result = BitConverter.ToInt64(convertedData, 0);
                    }
                    else
                    {
                        result = BitConverter.ToInt64(data, 0);
                    }
                    break;
                case ValueDataType.UInt64:
                    convertedData = new byte[] { data[1], data[0], data[3], data[2], data[5], data[4], data[7], data[6] };
                    if (isBigEndian)
                    {
                        result = BitConverter.ToUInt64(convertedData, 0);
                    }
                    else
                    {
                        result = BitConverter.ToUInt64(data, 0);
                    }
                    break;

                case ValueDataType.Double:
                    // Same eight-byte pair swap, with the bytes reinterpreted as an IEEE double.
                    convertedData = new byte[] { data[1], data[0], data[3], data[2], data[5], data[4], data[7], data[6] };
                    if (isBigEndian)
                    {
                        result = BitConverter.ToDouble(convertedData, 0);
                    }
                    else
                    {
                        result = BitConverter.ToDouble(data, 0);
                    }
                    break;

            }
            return result;
        }

        /// <summary>
        /// Extracts the numeric part of a text value so a unit parser sees only the number. The
        /// first match of a decimal pattern wins; otherwise all digits, minus signs and decimal
        /// separators in the string are kept in order. A null input throws.
        /// </summary>
        public static string GetNumbers(string input, CultureInfo cultureinfo)
        {
            // Only "." counts as a point separator; a culture with any other decimal separator is
            // handled with the comma pattern.
            bool isDecimalPoint = cultureinfo.NumberFormat.NumberDecimalSeparator.Equals(".");
            // The pattern needs digits on both sides of the separator, with an optional sign and
            // optional exponent. With "." as separator, "Depth: -12.50 m" yields "-12.50" and "x
            // 1.5e-3" yields "1.5e-3". Lower-casing does not change what the pattern can match,
            // since it accepts both E and e.
            var match = (isDecimalPoint ? new Regex(@"[-\+]?\d+\.\d+(?:[Ee]-?\+?\d+)?") : new Regex(@"[-\+]?\d+\,\d+(?:[Ee]-?\+?\d+)?")).Match(input.ToLower());

            if (match.Success)
            {
                return (match.Value);
            }
            else
            {
                // Fallback for text without a decimal number. "Depth 42m" keeps only "42", and
                // "N-5" gives "-5". Letters, spaces and the other culture's separator are dropped.
                return new string(input.Where(c => char.IsDigit(c) || c == '-' || (isDecimalPoint && c == '.') || (!isDecimalPoint && c == ',')).ToArray());
            }
        }

        /// <summary>
        /// Builds a field that converts a binary slice. Each conversion calls BytesToDouble with
        /// the captured isBigEndian and valueType, wraps the number in the resolved unit and
        /// multiplies by scale. The cultureinfo argument is not read on any path here.
        /// </summary>
        public static Field CreateDataField(FieldType type, string unitName, bool isBigEndian, ValueDataType valueType, double scale, CultureInfo cultureinfo)
        {
            switch (type)
            {
                case FieldType.Easting:
                case FieldType.Northing:
                case FieldType.Elevation:
                case FieldType.Depth:
                case FieldType.Distance:
                    {
                        // Distance starts from the distance unit. Easting and Northing switch to
                        // the projected 2D unit, and Elevation and Depth to the elevation unit.
                        LengthUnit uom = Length.DistanceUnitOfMeasureCode;
                        switch (type)
                        {
                            case FieldType.Easting:
                            case FieldType.Northing:
                            case FieldType.SigmaY:
                            case FieldType.SigmaX:
                                uom = Length.Projected2DUnitOfMeasureCode;
                                break;
                            case FieldType.Elevation:
                            case FieldType.Depth:
                                uom = Length.ElevationUnitOfMeasureCode;
                                break;
                            case FieldType.Distance:
                                break;
                        }
                        // If unitName matches the default unit's name, ignoring case, the default
                        // is kept. Otherwise the first option whose Item2 matches unitName,
                        // ignoring case, supplies the unit. When no option matches, the default
                        // stays.
                        if (!string.Equals(unitName, LengthUnits.GetUnit(uom).Name, StringComparison.InvariantCultureIgnoreCase))
                        {
                            var unit = Length.DistanceUnitOfMeasureOptions.FirstOrDefault(s => string.Equals(s.Item2, unitName, StringComparison.InvariantCultureIgnoreCase));
                            if (unit != null)
                            {
                                uom = unit.Item1;
                            }
                        }

                        // The closure runs once per value: raw number in uom, then scaled;
                        // validity is delegated to Length.IsValid.
                        return new DataField<Length>((d) => { return (new Length(BytesToDouble(d, isBigEndian, valueType), uom)).Multiply(scale); }, a => a.IsValid);
                    }

                case FieldType.Angle:
                case FieldType.Heading:
                case FieldType.Pitch:
                case FieldType.Roll:
                    // The unit is chosen at each conversion: any unitName containing "rad" in any
                    // case, such as "Radians", means radians, and anything else means degrees.
                    // unitName must be non-null here, because ToLower is called on every
                    // conversion.
                    return new DataField<Angle>((d) => { if (unitName.ToLower().Contains("rad")) { return Angle.FromRadians(BytesToDouble(d, isBigEndian, valueType)).Multiply(scale); } return Angle.FromDegrees(BytesToDouble(d, isBigEndian, valueType)).Multiply(scale); }, a => a.IsValid);

                case FieldType.Latitude:
                    // Same radians-or-degrees rule as the angle case, producing a Latitude.
                    return new DataField<Latitude>((d) => { if (unitName.ToLower().Contains("rad")) { return Latitude.FromRadians(BytesToDouble(d, isBigEndian, valueType)).Multiply(scale); } return Latitude.FromDegrees(BytesToDouble(d, isBigEndian, valueType)).Multiply(scale); }, a => a.IsValid);

                case FieldType.Longitude:
                    // Same radians-or-degrees rule as the angle case, producing a Longitude.
                    return new DataField<Longitude>((d) => { if (unitName.ToLower().Contains("rad")) { return Longitude.FromRadians(BytesToDouble(d, isBigEndian, valueType)).Multiply(scale); } return Longitude.FromDegrees(BytesToDouble(d, isBigEndian, valueType)).Multiply(scale); }, a => a.IsValid);

                case FieldType.Speed:
                case FieldType.SoundVelocity:
                    {
                        // Speed and SoundVelocity have separate display defaults, so the two types
                        // can start from different units.
                        SpeedUnit uom = SpeedPreferences.DisplaySpeedUoM;
                        if (type == FieldType.SoundVelocity)
                        {
                            uom = SpeedPreferences.DisplaySoundVelocityUoM;
                        }
                        // Unlike the length lookup, these comparisons are exact and
                        // case-sensitive. unitName may match either the option's Item2 or its
                        // Item3.
                        if (unitName != SpeedUnits.GetUnitOfMeasureName(uom))
                        {
                            var unit = Speed.SpeedUnitOfMeasureOptions.FirstOrDefault(s => s.Item2 == unitName || s.Item3 == unitName);
                            if (unit != null)
                            {
                                uom = unit.Item1;
                            }
                        }
                        return new DataField<Speed>((d) => { return (new Speed(BytesToDouble(d, isBigEndian, valueType), uom)).Multiply(scale); }, a => a.IsValid);
                    }
                case FieldType.Force:
                    {
                        ForceUnit uom = ForcePreferences.DisplayForceUoM;
                        // Same lookup as speed, applied to force units.
                        if (unitName != ForceUnits.GetUnitOfMeasureName(uom))
                        {
                            var unit = Force.ForceUnitOfMeasureOptions.FirstOrDefault(s => s.Item2 == unitName || s.Item3 == unitName);
                            if (unit != null)
                            {
                                uom = unit.Item1;
                            }
                            else
                            {
                                // Force alone has a second fallback: when no option matches, uom
                                // takes whatever TryParseForceUnit writes to its out parameter.
                                ForceUnits.TryParseForceUnit(unitName, out uom);
                            }
                        }
                        return new DataField<Force>((d) => { return (new Force(BytesToDouble(d, isBigEndian, valueType), uom)).Multiply(scale); }, a => a.IsValid);
                    }
                case FieldType.Pressure:
                    {
                        PressureUnit uom = PressurePreferences.DisplayPressureUoM;
                        // Same exact-match lookup, applied to pressure units.
                        if (unitName != PressureUnits.GetUnitOfMeasureName(uom))
                        {
                            var unit = Pressure.PressureUnitOfMeasureOptions.FirstOrDefault(s => s.Item2 == unitName || s.Item3 == unitName);
                            if (unit != null)
                            {
                                uom = unit.Item1;
                            }
                        }
                        return new DataField<Pressure>((d) => { return (new Pressure(BytesToDouble(d, isBigEndian, valueType), uom)).Multiply(scale); }, a => a.IsValid);
                    }
                case FieldType.Density:
                    {
                        DensityUnit uom = DensityPreferences.DisplayDensityUoM;
                        // Same exact-match lookup, applied to density units.
                        if (unitName != DensityUnits.GetUnitOfMeasureName(uom))
                        {
                            var unit = Density.DensityUnitOfMeasureOptions.FirstOrDefault(s => s.Item2 == unitName || s.Item3 == unitName);
                            if (unit != null)
                            {
                                uom = unit.Item1;
                            }
                        }
                        return new DataField<Density>((d) => { return (new Density(BytesToDouble(d, isBigEndian, valueType), uom)).Multiply(scale); }, a => a.IsValid);
                    }
                case FieldType.Conductivity:
                    {
                        ConductivityUnit uom = ConductivityPreferences.DisplayConductivityUoM;
                        // Same exact-match lookup, applied to conductivity units.
                        if (unitName != ConductivityUnits.GetUnitOfMeasureName(uom))
                        {
                            var unit = Conductivity.ConductivityUnitOfMeasureOptions.FirstOrDefault(s => s.Item2 == unitName || s.Item3 == unitName);
                            if (unit != null)
                            {
                                uom = unit.Item1;
                            }
                        }
                        return new DataField<Conductivity>((d) => { return (new Conductivity(BytesToDouble(d, isBigEndian, valueType), uom)).Multiply(scale); }, a => a.IsValid);
                    }
                case FieldType.Temperature:
                    {
                        TemperatureUnit uom = TemperaturePreferences.DisplayTemperatureUoM;
                        // Same exact-match lookup, applied to temperature units.
                        if (unitName != TemperatureUnits.GetUnitOfMeasureName(uom))
                        {
                            var unit = Temperature.TemperatureUnitOfMeasureOptions.FirstOrDefault(s => s.Item2 == unitName || s.Item3 == unitName);
                            if (unit != null)
                            {
                                uom = unit.Item1;
                            }
                        }
                        return new DataField<Temperature>((d) => { return (new Temperature(BytesToDouble(d, isBigEndian, valueType), uom)).Multiply(scale); }, a => a.IsValid);
                    }
                case FieldType.Time:
                case FieldType.Date:
                case FieldType.DateTime:
                    // The raw number is scaled first and then turned into a DateTime in the unit
                    // named by unitName, which is looked up on every conversion. Only results
                    // after DateTime.MinValue count as valid.
                    return new DataField<DateTime>((d) => { return DateTimeUnits.ToDateTime(BytesToDouble(d, isBigEndian, valueType) * scale, DateTimeUnits.GetDateTimeUnit(unitName), 1.0); }, a => a > DateTime.MinValue);

                case FieldType.Int:
                    // The cast truncates toward zero: a raw 1234 with scale 0.01 gives 12.34 and
                    // then 12. Every result is treated as valid.
                    return new DataField<int>((d) => { return (int)(BytesToDouble(d, isBigEndian, valueType) * scale); }, a => true);

                case FieldType.Double:
                    // IsValid here is the double extension from ElleVo.Common.Extensions.
                    return new DataField<double>((d) => { return (BytesToDouble(d, isBigEndian, valueType) * scale); }, a => a.IsValid());

                default:
                    // Any other FieldType gets the raw bytes decoded as UTF-8 text, valid whenever
                    // the result is non-null.
                    return new DataField<string>((d) => { return Encoding.UTF8.GetString(d); }, a => a != null);
            }
        }

        /// <summary>
        /// Text counterpart of CreateDataField. It covers additional types such as SigmaX, SigmaY,
        /// Heave, velocities, accelerations, Boolean, TimeSpan and Salinity. Most quantity lambdas
        /// return that type's Invalid value for blank text or for any exception during parsing, so
        /// those conversions report failure through the validity test instead of throwing.
        /// cultureInfo drives both number extraction and parsing.
        /// </summary>
        public static Field CreateStringField(FieldType type, string unitName, double scale, CultureInfo cultureInfo)
        {
            switch (type)
            {
                case FieldType.Easting:
                case FieldType.Northing:
                case FieldType.SigmaY:
                case FieldType.SigmaX:
                case FieldType.Elevation:
                case FieldType.Depth:
                case FieldType.Heave:
                case FieldType.Distance:
                    {
                        // SigmaX and SigmaY keep the distance unit, and Heave joins Elevation and
                        // Depth on the elevation unit.
                        LengthUnit lengthUnit = Length.DistanceUnitOfMeasureCode;
                        switch (type)
                        {
                            case FieldType.Easting:
                            case FieldType.Northing:
                                lengthUnit = Length.Projected2DUnitOfMeasureCode;
                                break;
                            case FieldType.Elevation:
                            case FieldType.Depth:
                            case FieldType.Heave:
                                lengthUnit = Length.ElevationUnitOfMeasureCode;
                                break;
                            case FieldType.Distance:
                                break;
                        }
                        // This check runs at creation time, and a null unitName throws here. The
                        // default comparison is ordinal and ignores case, while the option lookup
                        // ignores case under the invariant culture.
                        if (!unitName.Equals(LengthUnits.GetUnit(lengthUnit).Name, StringComparison.OrdinalIgnoreCase))
                        {
                            var unit = Length.DistanceUnitOfMeasureOptions.FirstOrDefault(s => s.Item2.Equals(unitName, StringComparison.InvariantCultureIgnoreCase));
                            if (unit != null)
                            {
                                lengthUnit = unit.Item1;
                            }
                        }

                        return new StringField<Length>((d) =>
                        {
                            // Blank or whitespace text yields Length.Invalid without parsing.
                            if (string.IsNullOrWhiteSpace(d)) return Length.Invalid;
                            Length result;
                            try
                            {
                                // Only the extracted number reaches the Length parser. With "." as
                                // separator, "12.5 m" becomes "12.5" in lengthUnit and is then
                                // scaled.
                                result = new Length(GetNumbers(d, cultureInfo), cultureInfo, lengthUnit);
                                result = result.Multiply(scale);
                            }
                            catch
                            {
                                // Any failure in extraction, parsing or scaling collapses to
                                // Length.Invalid.
                                result = Length.Invalid;
                            }
                            return result;
                        }, s => s.IsValid);
                    }

                case FieldType.Angle:
                case FieldType.Pitch:
                case FieldType.Roll:
                case FieldType.Heading:
                    // The angle unit is parsed from unitName on each conversion, and DEG is used
                    // when ParseAngleUnit throws. A failure in the outer parse returns
                    // Angle.Invalid.
                    return new StringField<Angle>((s) => { if (string.IsNullOrWhiteSpace(s)) return Angle.Invalid; try { AngleUnit angleUnit = AngleUnit.DEG; try { angleUnit = AngleUnits.ParseAngleUnit(unitName); } catch { angleUnit = AngleUnit.DEG; } return (new Angle(GetNumbers(s, cultureInfo), cultureInfo, angleUnit)).Multiply(scale); } catch { return Angle.Invalid; } }, s => s.IsValid);

                case FieldType.Latitude:
                    // With a unit containing "rad", the extracted number is scaled and then
                    // multiplied by 180/π, converting radians to degrees. Otherwise the whole
                    // text, not just the extracted number, goes to the Latitude parser, so any
                    // formatting it accepts reaches it intact. Errors give Latitude.Invalid.
                    return new StringField<Latitude>((d) => { if (string.IsNullOrWhiteSpace(d)) return Latitude.Invalid; try { Latitude result; if (unitName.ToLower().Contains("rad")) { result = new Latitude(GetNumbers(d, cultureInfo), cultureInfo); result = result.Multiply(scale); result = result.Multiply(57.29577951308232); } else { result = new Latitude(d, cultureInfo).Multiply(scale); } return result; } catch { return Latitude.Invalid; } }, s => s.IsValid);

                case FieldType.Longitude:
                    // Mirrors the latitude branch: radians are scaled and converted by 180/π,
                    // other text goes unmodified to the Longitude parser, and errors give
                    // Longitude.Invalid.
                    return new StringField<Longitude>((d) => { if (string.IsNullOrWhiteSpace(d)) return Longitude.Invalid; try { Longitude result; if (unitName.ToLower().Contains("rad")) { result = new Longitude(GetNumbers(d, cultureInfo), cultureInfo); result = result.Multiply(scale); result = result.Multiply(57.29577951308232); } else { result = new Longitude(d, cultureInfo).Multiply(scale); } return result; } catch { return Longitude.Invalid; } }, s => s.IsValid);

                case FieldType.Speed:
                case FieldType.SoundVelocity:
                // The linear velocity axes are parsed as Speed values and start from the speed
                // display unit.
                case FieldType.LinearVelocityX:
                case FieldType.LinearVelocityY:
                case FieldType.LinearVelocityZ:
                    {
                        SpeedUnit uom = SpeedPreferences.DisplaySpeedUoM;
                        if (type == FieldType.SoundVelocity)
                        {
                            uom = SpeedPreferences.DisplaySoundVelocityUoM;
                        }
                        if (unitName != SpeedUnits.GetUnitOfMeasureName(uom))
                        {
                            var unit = Speed.SpeedUnitOfMeasureOptions.FirstOrDefault(s => s.Item2 == unitName || s.Item3 == unitName);
                            if (unit != null)
                            {
                                uom = unit.Item1;
                            }
                        }

                        // Blank text or a parse error yields Speed.Invalid; otherwise the
                        // extracted number in uom is scaled.
                        return new StringField<Speed>((d) => { if (string.IsNullOrWhiteSpace(d)) return Speed.Invalid; try { return (new Speed(GetNumbers(d, cultureInfo), cultureInfo, uom)).Multiply(scale); } catch { return Speed.Invalid; } }, s => s.IsValid);
                    }
                case FieldType.Force:
                    {
                        ForceUnit uom = ForcePreferences.DisplayForceUoM;
                        if (unitName != ForceUnits.GetUnitOfMeasureName(uom))
                        {
                            var unit = Force.ForceUnitOfMeasureOptions.FirstOrDefault(s => s.Item2 == unitName || s.Item3 == unitName);
                            if (unit != null)
                            {
                                uom = unit.Item1;
                            }
                            else
                            {
                                // As in the binary path, an unmatched force unit name falls back
                                // to whatever TryParseForceUnit writes to uom.
                                ForceUnits.TryParseForceUnit(unitName, out uom);
                            }
                        }

                        return new StringField<Force>((d) => { if (string.IsNullOrWhiteSpace(d)) return Force.Invalid; try { return (new Force(GetNumbers(d, cultureInfo), cultureInfo, uom)).Multiply(scale); } catch { return Force.Invalid; } }, s => s.IsValid);
                    }
                case FieldType.Pressure:
                    {
                        PressureUnit uom = PressurePreferences.DisplayPressureUoM;
                        if (unitName != PressureUnits.GetUnitOfMeasureName(uom))
                        {
                            var unit = Pressure.PressureUnitOfMeasureOptions.FirstOrDefault(s => s.Item2 == unitName || s.Item3 == unitName);
                            if (unit != null)
                            {
                                uom = unit.Item1;
                            }
                        }

                        // Same pattern as speed: blank or unparsable text gives Pressure.Invalid.
                        return new StringField<Pressure>((d) => { if (string.IsNullOrWhiteSpace(d)) return Pressure.Invalid; try { return (new Pressure(GetNumbers(d, cultureInfo), cultureInfo, uom)).Multiply(scale); } catch { return Pressure.Invalid; } }, s => s.IsValid);
                    }
                case FieldType.Density:
                    {
                        DensityUnit uom = DensityPreferences.DisplayDensityUoM;
                        if (unitName != DensityUnits.GetUnitOfMeasureName(uom))
                        {
                            var unit = Density.DensityUnitOfMeasureOptions.FirstOrDefault(s => s.Item2 == unitName || s.Item3 == unitName);
                            if (unit != null)
                            {
                                uom = unit.Item1;
                            }
                        }
                        // Same pattern: blank or unparsable text gives Density.Invalid.
                        return new StringField<Density>((d) => { if (string.IsNullOrWhiteSpace(d)) return Density.Invalid; try { return (new Density(GetNumbers(d, cultureInfo), cultureInfo, uom)).Multiply(scale); } catch { return Density.Invalid; } }, s => s.IsValid);
                    }
                case FieldType.Conductivity:
                    {
                        ConductivityUnit uom = ConductivityPreferences.DisplayConductivityUoM;
                        if (unitName != ConductivityUnits.GetUnitOfMeasureName(uom))
                        {
                            var unit = Conductivity.ConductivityUnitOfMeasureOptions.FirstOrDefault(s => s.Item2 == unitName || s.Item3 == unitName);
                            if (unit != null)
                            {
                                uom = unit.Item1;
                            }
                        }
                        // Same pattern: blank or unparsable text gives Conductivity.Invalid.
                        return new StringField<Conductivity>((d) => { if (string.IsNullOrWhiteSpace(d)) return Conductivity.Invalid; try { return (new Conductivity(GetNumbers(d, cultureInfo), cultureInfo, uom)).Multiply(scale); } catch { return Conductivity.Invalid; } }, s => s.IsValid);
                    }
                case FieldType.Temperature:
                    {
                        TemperatureUnit uom = TemperaturePreferences.DisplayTemperatureUoM;
                        if (unitName != TemperatureUnits.GetUnitOfMeasureName(uom))
                        {
                            var unit = Temperature.TemperatureUnitOfMeasureOptions.FirstOrDefault(s => s.Item2 == unitName || s.Item3 == unitName);
                            if (unit != null)
                            {
                                uom = unit.Item1;
                            }
                        }
                        // Same pattern: blank or unparsable text gives Temperature.Invalid.
                        return new StringField<Temperature>((d) => { if (string.IsNullOrWhiteSpace(d)) return Temperature.Invalid; try { return (new Temperature(GetNumbers(d, cultureInfo), cultureInfo, uom)).Multiply(scale); } catch { return Temperature.Invalid; } }, s => s.IsValid);
                    }

                case FieldType.Boolean:
                    // True only when the extracted digits parse to exactly 1. "1" gives true; "0",
                    // "yes" (which extracts to an empty string) and "1.0" (which extracts to "1.0"
                    // and fails int parsing) all give false. Every result counts as valid.
                    return new StringField<bool>((d) => { int result; return int.TryParse(GetNumbers(d, cultureInfo), out result) && result == 1; }, s => true);

                case FieldType.Time:
                case FieldType.Date:
                case FieldType.DateTime:
                    // Parsing, unit handling and scaling are delegated to
                    // DateTimeField.StringToDateTime. Only results after DateTime.MinValue are
                    // valid.
                    return new StringField<DateTime>((d) => { return DateTimeField.StringToDateTime(d, type, unitName, scale); }, s => s > DateTime.MinValue);

                case FieldType.TimeSpan:
                    // Delegated to DateTimeField.StringToTimeSpan; scale is not applied, and every
                    // result counts as valid.
                    return new StringField<TimeSpan>((d) => { return DateTimeField.StringToTimeSpan(d, unitName, cultureInfo); }, s => true);                    

                case FieldType.LinearAccelerationX:
                case FieldType.LinearAccelerationY:
                case FieldType.LinearAccelerationZ:
                    {
                        LinearAccelerationUnit linearAccelerationUoM = LinearAcceleration.DisplayUoM;

                        // Here the unit name is compared with the type's DisplayUnitName directly,
                        // with no GetUnitOfMeasureName call. Matching against the options is
                        // exact, on Item2 or Item3.
                        if (unitName != LinearAcceleration.DisplayUnitName)
                        {
                            var unit = LinearAcceleration.LinearAccelerationUnitOfMeasureOptions.FirstOrDefault(s => s.Item2 == unitName || s.Item3 == unitName);
                            if (unit != null)
                            {
                                linearAccelerationUoM = unit.Item1;
                            }
                        }
                        // Blank or unparsable text gives LinearAcceleration.Invalid.
                        return new StringField<LinearAcceleration>((d) => { if (string.IsNullOrWhiteSpace(d)) return LinearAcceleration.Invalid; try { return (new LinearAcceleration(GetNumbers(d, cultureInfo), cultureInfo, linearAccelerationUoM)).Multiply(scale); } catch { return LinearAcceleration.Invalid; } }, s => s.IsValid);
                    }

                case FieldType.AngularVelocityX:
                case FieldType.AngularVelocityY:
                case FieldType.AngularVelocityZ:
                    {
                        AngularVelocityUnit angularVelocityUoM = AngularVelocity.DisplayUoM;
                        // Same exact-match lookup against AngularVelocity's display name and
                        // options.
                        if (unitName != AngularVelocity.DisplayUnitName)
                        {
                            var unit = AngularVelocity.AngularVelocityUnitOfMeasureOptions.FirstOrDefault(s => s.Item2 == unitName || s.Item3 == unitName);
                            if (unit != null)
                            {
                                angularVelocityUoM = unit.Item1;
                            }
                        }

                        // Blank or unparsable text gives AngularVelocity.Invalid.
                        return new StringField<AngularVelocity>((d) => { if (string.IsNullOrWhiteSpace(d)) return AngularVelocity.Invalid; try { return (new AngularVelocity(GetNumbers(d, cultureInfo), cultureInfo, angularVelocityUoM)).Multiply(scale); } catch { return AngularVelocity.Invalid; } }, s => s.IsValid);
                    }

                case FieldType.AngularAccelerationX:
                case FieldType.AngularAccelerationY:
                case FieldType.AngularAccelerationZ:
                    {
                        AngularAccelerationUnit angularAccelerationUoM = AngularAcceleration.DisplayUoM;
                        // Same exact-match lookup against AngularAcceleration's display name and
                        // options.
                        if (unitName != AngularAcceleration.DisplayUnitName)
                        {
                            var unit = AngularAcceleration.AngularAccelerationUnitOfMeasureOptions.FirstOrDefault(s => s.Item2 == unitName || s.Item3 == unitName);
                            if (unit != null)
                            {
                                angularAccelerationUoM = unit.Item1;
                            }
                        }

                        // Blank or unparsable text gives AngularAcceleration.Invalid.
                        return new StringField<AngularAcceleration>((d) => { if (string.IsNullOrWhiteSpace(d)) return AngularAcceleration.Invalid; try { return (new AngularAcceleration(GetNumbers(d, cultureInfo), cultureInfo, angularAccelerationUoM)).Multiply(scale); } catch { return AngularAcceleration.Invalid; } }, s => s.IsValid);
                    }

                case FieldType.Int:
                    // Failures return int.MaxValue, and the validity test accepts every value.
                    // With "." as separator, "12.7 V" extracts "12.7", int.Parse throws, and the
                    // result is int.MaxValue. "40 Hz" with scale 0.5 gives 20.
                    return new StringField<int>((d) => { try { return (int)(int.Parse(GetNumbers(d, cultureInfo)) * scale); } catch { return int.MaxValue; } }, s => true);

                case FieldType.Salinity:
                case FieldType.Double:
                    // Salinity is parsed as a plain double. Any parse failure gives NaN, which the
                    // IsValid extension then evaluates.
                    return new StringField<double>((d) => { try { return (double.Parse(GetNumbers(d, cultureInfo), cultureInfo) * scale); } catch { return double.NaN; } }, s => s.IsValid());

                default:
                    // Any other FieldType passes the text through unchanged, valid whenever it is
                    // non-null.
                    return new StringField<string>((d) => { return d; }, s => s != null);
            }
        }
    }

}
