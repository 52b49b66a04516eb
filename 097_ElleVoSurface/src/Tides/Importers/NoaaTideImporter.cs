/*
 * Reads tide records from a tab-separated text file. Only lines that split into exactly four
 * non-empty fields, and whose first field does not start with D, are used. The date comes from the
 * first field, the time of day from the third and the height in metres from the fourth; the second
 * field is not read. Lines that fail to parse are dropped without a trace.
 */
using ElleVo.Common;
using ElleVo.NavViewCore.Tides;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

namespace ElleVo.Surface.Tides.Importers
{
    public class NoaaTideImporter : ITideImporter
    {
        public const string DisplayName = "NOAA";
        public IList<TideRecord> LoadTides(string filename)
        {
            List<TideRecord> items = new List<TideRecord>();
            using (var sr = File.OpenText(filename))
            {
                var line = sr.ReadLine();
                while (line != null)
                {
                    try
                    {
                        var parts = line.Split(separator: new[] { '\t' }, options: StringSplitOptions.RemoveEmptyEntries);
                        if (parts.Length == 4 && !parts[0].StartsWith("D"))
                        {
                            // DateTime.Parse here follows the current culture, unlike the height
                            // parse below.
                            DateTime dateTime = DateTime.Parse(parts[0]);
                            DateTime time = DateTime.Parse(parts[2]);
                            // Year, month and day come from the first field and hour, minute and
                            // second from the third; no DateTimeKind is passed, so Kind is
                            // Unspecified.
                            var datetime = new DateTime(dateTime.Year, 
                                                        dateTime.Month,
                                                        dateTime.Day, 
                                                        time.Hour, 
                                                        time.Minute, 
                                                        time.Second);
                            // Parsing uses the invariant culture, so a decimal point is expected
                            // regardless of machine settings.
                            double meters = double.Parse(parts[3], System.Globalization.CultureInfo.InvariantCulture);
                            items.Add(new TideRecord
                            {
                                DateTimeUtc = datetime,
                                TideInMeters = meters
                            });
                        }
                    }
                    catch
                    {
                        //  for invalid data just move on
                    }
                    line = sr.ReadLine();
                }
            }
            return items;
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
