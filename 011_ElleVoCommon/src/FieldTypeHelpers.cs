/*
 * Maps a FieldType to the unit or format strings offered for it (GetUnitAbreviations) and to the
 * one picked by default (GetDefaultUnit). Types without units, such as text, category and plain
 * numbers, get the placeholder "--". Most measurement lists are tuple collections projected to one
 * string element, while the defaults come from the current display preference properties or from
 * the first entry of an option list. For Time, Date and DateTime, a caller-supplied format name
 * not already in the options goes first in the returned list.
 */
using System.Collections.Generic;
using System.Linq;
using ElleVo.Common;
using ElleVo.Common.Time;
using static ElleVo.Common.Units.Length;

namespace ElleVo.Common 
{
    public static class FieldTypeHelpers
    {
        /// <summary>
        /// Returns available units for logger settings to choose from for a given input field type.
        /// </summary>
        /// <param name="fieldType"></param>
        /// <returns></returns>
        public static IEnumerable<string> GetUnitAbreviations(this FieldType fieldType, string name = null)
        {
            // Stacked case labels fall through, so every label in a group returns the same list. A
            // FieldType with no label gets a one-entry "Not supported" list instead of an
            // exception.
            switch (fieldType)
            {
                case FieldType.Empty:
                case FieldType.Unknown:
                case FieldType.Name:
                case FieldType.Description:
                case FieldType.Text:
                case FieldType.Boolean:
                case FieldType.Category:
                case FieldType.Double:
                case FieldType.Int:
                    return new[] { "--" };
                case FieldType.Time:
                {
                    var time = new List<string>();

                    // A non-blank name missing from the options is put first, so a saved custom
                    // format stays selectable. Example: with 3 options and an unlisted name the
                    // result has 4 entries, name first. A name that matches an option gives just
                    // the 3.
                    if (!string.IsNullOrWhiteSpace(name) && !TimeController.TimeFormatOptions.Contains(name))
                    {
                        time.Add(name);
                    }

                    // Each call builds a new list, so a caller that edits the result leaves
                    // TimeController's options unchanged.
                    time.AddRange(TimeController.TimeFormatOptions);

                    return time;
                }
                case FieldType.Date:
                {
                    var date = new List<string>();

                    // The same custom-name-first rule as for Time, applied to the date format
                    // options.
                    if (!string.IsNullOrWhiteSpace(name) && !TimeController.DateFormatOptions.Contains(name))
                    {
                        date.Add(name);
                    }

                    date.AddRange(TimeController.DateFormatOptions);

                    return date;
                }
                case FieldType.DateTime:
                 {
                    var dateTime = new List<string>();

                    // The same rule again, applied to the combined date and time format options.
                    if (!string.IsNullOrWhiteSpace(name) && !TimeController.DateTimeFormatOptions.Contains(name))
                    {
                        dateTime.Add(name);
                    }

                    dateTime.AddRange(TimeController.DateTimeFormatOptions);

                    return dateTime;
                }
                case FieldType.Pressure:
                    // Select projects each tuple to its second element. The result is lazy and
                    // re-reads the options each time it is enumerated.
                    return Units.Pressure.CommonPressureUnitOfMeasureOptions.Select(s => s.Item2);
                case FieldType.Density:
                    return Units.Density.CommonDensityUnitOfMeasureOptions.Select(s => s.Item2);
                case FieldType.Conductivity:
                    return Units.Conductivity.CommonConductivityUnitOfMeasureOptions.Select(s => s.Item2);
                case FieldType.Salinity:
                    // Salinity has exactly one unit choice.
                    return new[] { "PSU" };
                case FieldType.Temperature:
                    return Units.Temperature.CommonTemperatureUnitOfMeasureOptions.Select(s => s.Item2);
                case FieldType.Speed:
                // The three linear velocity axes share the speed units, while SoundVelocity on its
                // own uses a separate list.
                case FieldType.LinearVelocityX:
                case FieldType.LinearVelocityY:
                case FieldType.LinearVelocityZ:
                    return Units.Speed.SpeedUnitOfMeasureOptions.Select(s => s.Item2);
                case FieldType.SoundVelocity:
                    return Units.Speed.SoundVelocityUnitOfMeasureOptions.Select(s => s.Item2);
                case FieldType.Latitude:
                case FieldType.Longitude:
                    // Geographic formats come back as stored, without a tuple projection.
                    return Units.Angle.GeographicImportFormatOptions;
                case FieldType.Force:
                    return Units.Force.ForceUnitOfMeasureOptions.Select(s => s.Item2);
                case FieldType.Elevation:
                case FieldType.Depth:
                case FieldType.Heave:
                    // Elevation, Depth and Heave share one list. Distance and the coordinate and
                    // sigma types use a different one below.
                    return Units.Length.ElevationUnitOfMeasureOptions.Select(s => s.Item2);
                case FieldType.Distance:
                case FieldType.Easting:
                case FieldType.Northing:
                case FieldType.SigmaY:
                case FieldType.SigmaX:
                    return Units.Length.DistanceUnitOfMeasureOptions.Select(s => s.Item2);
                case FieldType.Angle:
                case FieldType.Pitch:
                case FieldType.Roll:
                case FieldType.Heading:
                    // Angle units are projected from the third tuple element, not the second as
                    // elsewhere.
                    return Units.Angle.AngleUnitOfMeasureOptions.Select(s => s.Item3);
                case FieldType.AngularVelocityX:
                case FieldType.AngularVelocityY:
                case FieldType.AngularVelocityZ:
                    return Units.AngularVelocity.AngularVelocityUnitOfMeasureOptions.Select(s => s.Item2);
                case FieldType.LinearAccelerationX:
                case FieldType.LinearAccelerationY:
                case FieldType.LinearAccelerationZ:
                    return Units.LinearAcceleration.LinearAccelerationUnitOfMeasureOptions.Select(s => s.Item2);
                case FieldType.AngularAccelerationX:
                case FieldType.AngularAccelerationY:
                case FieldType.AngularAccelerationZ:
                    return Units.AngularAcceleration.AngularAccelerationUnitOfMeasureOptions.Select(s => s.Item2);
                case FieldType.TimeSpan:
                    // TimeSpan choices come straight from TimeController, unprojected.
                    return TimeController.TimeSpanUnitOptions;
                case FieldType.Torque:
                    return Units.Torque.TorqueUnitOfMeasureOptions.Select(s => s.Item2);
                default:
                    // The fallback text is returned as the only entry, so it shows as a choice
                    // rather than being an error.
                    return new[] { "Not supported" };
            }
        }

        /// <summary>
        /// Returns the default unit for a given field type choosen using at the Display preferences stored in 4MelbeVel.
        /// </summary>
        /// <param name="fieldType"></param>
        /// <returns></returns>
        public static string GetDefaultUnit(this FieldType fieldType)
        {
            // The case groups mostly match GetUnitAbreviations, with some differences. Distance
            // here has its own default, separate from Easting, Northing, SigmaY and SigmaX, angles
            // use AngleFormatOptions, and unmatched types get "--" instead of "Not supported".
            switch (fieldType)
            {
                case FieldType.Empty:
                case FieldType.Unknown:
                case FieldType.Name:
                case FieldType.Description:
                case FieldType.Text:
                case FieldType.Boolean:
                case FieldType.Category:
                case FieldType.Double:
                case FieldType.Int:
                    return "--";
                case FieldType.Time:
                    // FirstOrDefault returns null if the option list is empty.
                    return TimeController.TimeFormatOptions.FirstOrDefault();
                case FieldType.Date:
                    return TimeController.DateFormatOptions.FirstOrDefault();
                case FieldType.DateTime:
                    return TimeController.DateTimeFormatOptions.FirstOrDefault();
                case FieldType.Pressure:
                    // The preference is read on every call, so the default follows any change to
                    // the display setting.
                    return Units.PressurePreferences.DisplayPressureUnitName;
                case FieldType.Density:
                    return Units.DensityPreferences.DisplayDensityUnitName;
                case FieldType.Temperature:
                    return Units.TemperaturePreferences.DisplayTemperatureUnitName;
                case FieldType.Conductivity:
                    return Units.ConductivityPreferences.DisplayConductivityUnitName;
                case FieldType.Salinity:
                    return "PSU";
                case FieldType.Speed:
                case FieldType.LinearVelocityX:
                case FieldType.LinearVelocityY:
                case FieldType.LinearVelocityZ:
                    return Units.SpeedPreferences.DisplaySpeedUnitName;
                case FieldType.SoundVelocity:
                    return Units.SpeedPreferences.DisplaySoundVelocityUnitName;
                case FieldType.Latitude:
                case FieldType.Longitude:
                    // The first geographic format is the default.
                    return Units.Angle.GeographicImportFormatOptions.FirstOrDefault();
                case FieldType.Force:
                    return Units.ForcePreferences.DisplayForceUnitName;
                case FieldType.Elevation:
                case FieldType.Depth:
                case FieldType.Heave:
                    // The display elevation code is resolved to a unit through
                    // LengthUnits.GetUnit, and its Name is returned.
                    return Units.LengthUnits.GetUnit(Units.Length.DisplayElevationUnitOfMeasureCode).Name;
                case FieldType.Distance:
                    // DistanceUnitOfMeasureCode is unqualified because the file has a using static
                    // for Units.Length.
                    return Units.LengthUnits.GetUnit(DistanceUnitOfMeasureCode).Name;
                case FieldType.Easting:
                case FieldType.Northing:
                case FieldType.SigmaY:
                case FieldType.SigmaX:
                    // Coordinate and sigma types default to the projected 2D unit code, also
                    // brought in by the using static, not the distance code.
                    return Units.LengthUnits.GetUnit(Projected2DUnitOfMeasureCode).Name;
                case FieldType.Angle:
                case FieldType.Pitch:
                case FieldType.Roll:
                case FieldType.Heading:
                    // The default comes from AngleFormatOptions, a different collection from the
                    // AngleUnitOfMeasureOptions offered as choices.
                    return Units.Angle.AngleFormatOptions.FirstOrDefault();
                case FieldType.TimeSpan:
                    // This literal is not read from TimeController.TimeSpanUnitOptions, so it only
                    // matches a choice if that list holds the same string.
                    return "Milliseconds";
                case FieldType.AngularVelocityX:
                case FieldType.AngularVelocityY:
                case FieldType.AngularVelocityZ:
                    return Units.AngularVelocity.DisplayUnitName;
                case FieldType.LinearAccelerationX:
                case FieldType.LinearAccelerationY:
                case FieldType.LinearAccelerationZ:
                    return Units.LinearAcceleration.DisplayUnitName;
                case FieldType.AngularAccelerationX:
                case FieldType.AngularAccelerationY:
                case FieldType.AngularAccelerationZ:
                    return Units.AngularAcceleration.DisplayUnitName;
                case FieldType.Torque:
                    // Torque returns the abbreviation property, not a unit name.
                    return Units.TorquePreferences.DisplayTorqueUnitAbbreviation;
                default:
                    return "--";
            }
        }

    }
}
