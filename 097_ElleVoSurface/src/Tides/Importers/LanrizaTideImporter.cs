/*
 * Reads tide records from a text file whose lines hold a year-month-day date, an
 * hours:minutes:seconds time and a height in metres, separated by spaces or commas. Comment lines
 * and short lines are skipped. Other lines that fail to parse are traced with their line number
 * and dropped. LoadTidesAsync runs the same parse on a thread-pool thread.
 */
using ElleVo.NavViewCore.Tides;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Threading.Tasks;

namespace ElleVo.Surface.Tides.Importers
{
    public class LanrizaTideImporter : ITideImporter
    {
        public const string DisplayName = "Lanriza";
        public const string ToolTip = "YYYY-MM-DD HH:MM:SS TIDE_HEIGHT_(m)";
        public IList<TideRecord> LoadTides(string filename)
        {
            List<TideRecord> tideRecords = new List<TideRecord>();
            // The count is raised before the skip checks, so the traced number matches the
            // physical line in the file, counting from 1.
            int linenumber = 0;
            using (StreamReader sr = File.OpenText(filename))
            {
                string tide;
                while ((tide = sr.ReadLine()) != null)
                {
                    linenumber++;
                    try
                    {
                        if (tide.StartsWith("#"))
                            continue;
                        // The date and time take 19 characters, so 21 is the shortest length that
                        // still leaves one separator and one digit of height.
                        if (tide.Length < 21)
                            continue;
                        // Splitting on both spaces and commas, with empty entries removed, accepts
                        // either separator and any run of them; sections after the third are
                        // ignored.
                        string[] sections = tide.Split(separator: new[] { ',', ' ' }, options: StringSplitOptions.RemoveEmptyEntries);
                        string[] parts = sections[0].Split('-');
                        int year = Int32.Parse(parts[0]);
                        int mon = Int32.Parse(parts[1]);
                        int day = Int32.Parse(parts[2]);
                        string[] c = sections[1].Split(':');
                        int hour = Int32.Parse(c[0]);
                        int min = Int32.Parse(c[1]);
                        int sec = Int32.Parse(c[2]);
                        double ht = double.Parse(sections[2], CultureInfo.InvariantCulture);
                        // An out-of-range value such as hour 25 throws here, and the line is
                        // dropped like any other parse failure.
                        var dt = new DateTime(year, mon, day, hour, min, sec, DateTimeKind.Utc);
                        tideRecords.Add(new TideRecord
                        {
                            DateTimeUtc = dt,
                            TideInMeters = ht
                        });
                    }
                    catch (Exception e)
                    {
                        //  for invalid data just move on
                        Trace.WriteLine($"failed to parse line {linenumber}: {e.Message}");
                    }
                }
            }
            return tideRecords;
        }

        public async Task<IList<TideRecord>> LoadTidesAsync(string fileName)
        {
            return await Task.Run(() =>
            {
                return LoadTides(fileName);
            });
        }
    }
}
