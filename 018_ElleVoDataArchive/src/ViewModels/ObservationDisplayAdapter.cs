/*
 * Builds display tables from observation lists, with one overload per observation type. Each
 * overload returns a fresh table whose first two columns are the date and time of every
 * observation's UtcTime and whose remaining columns are its values as strings. The date and time
 * headers name the current DateTimeKindDisplay preference, read at each call. Rows keep the input
 * order, the input list is only read, and an empty list yields a table with headers and no rows.
 */
using System.Collections.Generic;
using ElleVo.Common.Time;
using ElleVo.DataArchive.DataModels;

namespace ElleVo.DataArchive.ViewModels
{
    /// <summary>
    /// Converts strongly-typed observation lists into the generic 3/4/5-column
    /// table view models.
    /// </summary>
    internal static class ObservationDisplayAdapter
    {
        /// <summary>
        /// Read on every call, so a preference changed between calls shows in the next table's
        /// headers.
        /// </summary>
        private static string FormatDateHeader()
        {
            return $"Date ({DateTimePreferences.DateTimeKindDisplay.ToString()})";
        }

        private static string FormatTimeHeader()
        {
            return $"Time ({DateTimePreferences.DateTimeKindDisplay.ToString()})";
        }

        /// <summary>
        /// Latitude and longitude become the third and fourth columns through each value's own
        /// ToString.
        /// </summary>
        public static FourValueTableViewModel ToDisplayData(IList<Geographic2DObs> observations)
        {
            var table = new FourValueTableViewModel
            {
                Header1 = FormatDateHeader(),
                Header2 = FormatTimeHeader(),
                Header3 = "Latitude (°)",
                Header4 = "Longitude (°)"
            };
            // Sized to the input count so the list does not regrow; a null list throws here when
            // Count is read.
            var values = new List<FourValues>(observations.Count);
            foreach (var obs in observations)
            {
                // SpecifyKind stamps UtcTime as UTC without moving its ticks, so 12:00 with
                // Unspecified kind stays 12:00 but is then treated as UTC by the user-string
                // extensions; every overload repeats this pattern.
                values.Add(new FourValues
                {
                    Value1 = System.DateTime.SpecifyKind(obs.UtcTime, System.DateTimeKind.Utc).ToDateUserString(),
                    Value2 = System.DateTime.SpecifyKind(obs.UtcTime, System.DateTimeKind.Utc).ToTimeUserString(),
                    Value3 = obs.Latitude.ToString(),
                    Value4 = obs.Longitude.ToString()
                });
            }
            // Values is set only after every row is built, so the table receives the complete list
            // in one assignment.
            table.Values = values;
            return table;
        }

        /// <summary>
        /// Date, time and elevation in metres, with the third column taken from Elevation's
        /// ToString.
        /// </summary>
        public static ThreeValueTableViewModel ToDisplayData(IList<ElevationObs> observations)
        {
            var table = new ThreeValueTableViewModel
            {
                Header1 = FormatDateHeader(),
                Header2 = FormatTimeHeader(),
                Header3 = "Elevation (m)"
            };
            var values = new List<ThreeValues>(observations.Count);
            foreach (var obs in observations)
            {
                values.Add(new ThreeValues
                {
                    Value1 = System.DateTime.SpecifyKind(obs.UtcTime, System.DateTimeKind.Utc).ToDateUserString(),
                    Value2 = System.DateTime.SpecifyKind(obs.UtcTime, System.DateTimeKind.Utc).ToTimeUserString(),
                    Value3 = obs.Elevation.ToString()
                });
            }
            table.Values = values;
            return table;
        }

        /// <summary>
        /// Same three-column shape as the elevation table, with the heading in degrees.
        /// </summary>
        public static ThreeValueTableViewModel ToDisplayData(IList<HeadingObs> observations)
        {
            var table = new ThreeValueTableViewModel
            {
                Header1 = FormatDateHeader(),
                Header2 = FormatTimeHeader(),
                Header3 = "Heading (°)"
            };
            var values = new List<ThreeValues>(observations.Count);
            foreach (var obs in observations)
            {
                values.Add(new ThreeValues
                {
                    Value1 = System.DateTime.SpecifyKind(obs.UtcTime, System.DateTimeKind.Utc).ToDateUserString(),
                    Value2 = System.DateTime.SpecifyKind(obs.UtcTime, System.DateTimeKind.Utc).ToTimeUserString(),
                    Value3 = obs.Heading.ToString()
                });
            }
            table.Values = values;
            return table;
        }

        /// <summary>
        /// Four columns like the geographic table, with pitch and roll in degrees.
        /// </summary>
        public static FourValueTableViewModel ToDisplayData(IList<PitchRollObs> observations)
        {
            var table = new FourValueTableViewModel
            {
                Header1 = FormatDateHeader(),
                Header2 = FormatTimeHeader(),
                Header3 = "Pitch (°)",
                Header4 = "Roll (°)"
            };
            var values = new List<FourValues>(observations.Count);
            foreach (var obs in observations)
            {
                values.Add(new FourValues
                {
                    Value1 = System.DateTime.SpecifyKind(obs.UtcTime, System.DateTimeKind.Utc).ToDateUserString(),
                    Value2 = System.DateTime.SpecifyKind(obs.UtcTime, System.DateTimeKind.Utc).ToTimeUserString(),
                    Value3 = obs.Pitch.ToString(),
                    Value4 = obs.Roll.ToString()
                });
            }
            table.Values = values;
            return table;
        }

        /// <summary>
        /// The only five-column table: the X and Y velocities plus a reference flag.
        /// </summary>
        public static FiveValueTableViewModel ToDisplayData(IList<VelocityHorizontalObs> observations)
        {
            var table = new FiveValueTableViewModel
            {
                Header1 = FormatDateHeader(),
                Header2 = FormatTimeHeader(),
                Header3 = "X (m/s)",
                Header4 = "Y (m/s)",
                Header5 = "Reference"
            };
            var values = new List<FiveValues>(observations.Count);
            foreach (var obs in observations)
            {
                // Value5 is "W" when IsWorldReference is true and "B" otherwise, so a
                // world-referenced sample shows W in the last column.
                values.Add(new FiveValues
                {
                    Value1 = System.DateTime.SpecifyKind(obs.UtcTime, System.DateTimeKind.Utc).ToDateUserString(),
                    Value2 = System.DateTime.SpecifyKind(obs.UtcTime, System.DateTimeKind.Utc).ToTimeUserString(),
                    Value3 = obs.X.ToString(),
                    Value4 = obs.Y.ToString(),
                    Value5 = obs.IsWorldReference ? "W" : "B"
                });
            }
            table.Values = values;
            return table;
        }

        /// <summary>
        /// Shows the observation's Z value under the Vertical (m/s) header.
        /// </summary>
        public static ThreeValueTableViewModel ToDisplayData(IList<VelocityVerticalObs> observations)
        {
            var table = new ThreeValueTableViewModel
            {
                Header1 = FormatDateHeader(),
                Header2 = FormatTimeHeader(),
                Header3 = "Vertical (m/s)"
            };
            var values = new List<ThreeValues>(observations.Count);
            foreach (var obs in observations)
            {
                values.Add(new ThreeValues
                {
                    Value1 = System.DateTime.SpecifyKind(obs.UtcTime, System.DateTimeKind.Utc).ToDateUserString(),
                    Value2 = System.DateTime.SpecifyKind(obs.UtcTime, System.DateTimeKind.Utc).ToTimeUserString(),
                    Value3 = obs.Z.ToString()
                });
            }
            table.Values = values;
            return table;
        }
    }
}
