/*
 * Reads tide records from a comma-separated text file whose lines hold hour, minute, day, month,
 * year and height, in that order. Every line that parses is kept and the rest are skipped
 * silently. LoadTidesAsync only moves the same synchronous parse onto a thread-pool thread.
 */
using ElleVo.NavViewCore.Tides;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Threading.Tasks;

namespace ElleVo.Surface.Tides.Importers
{
    public class CSVHHmmDDMMYYYVTideImporter : ITideImporter
    {
        public const string DisplayName = "CSV (1)";
        public const string ToolTip = "HH,mm,DD,MM,YYYY,V";

        public IList<TideRecord> LoadTides(string filename)
        {
            List<TideRecord> tideRecords = new List<TideRecord>();
            using (StreamReader sr = File.OpenText(filename))
            {
                string tide = sr.ReadLine();
                while (tide != null)
                {
                    try
                    {
                        // CR and LF are also separators and empty entries are dropped, so a
                        // trailing line ending or a doubled comma does not shift the field
                        // positions; fields past the sixth are ignored.
                        string[] words = tide.Split(new[] { ',', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);

                        int hour = int.Parse(words[0]);
                        int min = int.Parse(words[1]);
                        int day = int.Parse(words[2]);
                        int mon = int.Parse(words[3]);
                        int year = int.Parse(words[4]);
                        double ht = double.Parse(words[5], CultureInfo.InvariantCulture);
                        // A missing field, non-numeric text or an impossible value such as month
                        // 13 throws here or above, and the catch skips the line; the time is
                        // marked UTC with seconds set to zero.
                        var dt = new DateTime(year, mon, day, hour, min, 0, DateTimeKind.Utc);

                        tideRecords.Add(new TideRecord
                        {
                            DateTimeUtc = dt,
                            TideInMeters = ht
                        });
                    }
                    catch
                    {
                        //  for invalid data just move on
                    }
                    tide = sr.ReadLine();  //  read next line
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
