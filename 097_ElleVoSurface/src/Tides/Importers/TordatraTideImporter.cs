/*
 * Reads tide records from a text file whose lines hold a day-month-year date, an hours:minutes
 * time and one height column per station. On the first line longer than 20 characters, a modal
 * window asks the user which station column to read, and that column is then taken from every
 * later qualifying line. Cancelling the window returns an empty list. Lines that fail to parse are
 * traced and dropped, and LoadTidesAsync runs the whole read, dialog included, from a thread-pool
 * thread.
 */
using ElleVo.NavViewCore.Tides;
using ElleVo.Surface.Tides.ViewModels;
using ElleVo.Surface.Tides.Views;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;

namespace ElleVo.Surface.Tides.Importers
{
    public class TordatraTideImporter : ITideImporter
    {
        public const string DisplayName = "Tordatra";
        public const string ToolTip = "DD,mm,YYYY,HH,MM,V";
        //  main method
        public IList<TideRecord> LoadTides(string filename)
        {
            List<TideRecord> tideRecords = new List<TideRecord>();
            // first becomes true once a station is chosen, and pos then holds the index of that
            // station's height in the split line; the dialog is shown only while first is false.
            bool first = false;
            int pos = 2;
            using (StreamReader sr = File.OpenText(filename))
            {
                string tide = sr.ReadLine();
                while (tide != null)
                {
                    try
                    {
                        // Lines of 20 characters or fewer are skipped and never trigger the
                        // station dialog.
                        if (tide.Length > 20)
                        {
                            string[] words = tide.Split(separator: new[] { ',',' ' }, options: StringSplitOptions.RemoveEmptyEntries);
                            if (!first)
                            {
                                List<string> columns = new List<string>();
                                // Two entries (date and time) are taken off the count when listing
                                // stations, so a line with 7 entries offers Stn 1 to Stn 5.
                                for (int i = 0; i < words.Count() - 2; i++)
                                {
                                    columns.Add($"Stn {i + 1}");
                                }
                                var viewModel = new TideImporterStationSelectionViewModel(columns);
                                // Opens a window, so this is run on the UI thread through the
                                // dispatcher.
                                bool? result = Application.Current.Dispatcher.Invoke(() =>
                                {
                                    var view = new TideImporterStationSelectionView()
                                    {
                                        DataContext = viewModel,
                                        Owner = Application.Current.MainWindow,
                                        WindowStartupLocation = WindowStartupLocation.CenterOwner,
                                    };
                                    return view.ShowDialog();
                                });
                                // A cancelled or closed window gives false or null and ends the
                                // import with the records gathered so far, which is none, since
                                // this is the first qualifying line.
                                if (result.HasValue && result.Value)
                                {
                                     // The selected label reads "Stn n", and words[0] and words[1]
                                     // hold the date and time, so station n sits at index n + 1:
                                     // choosing Stn 3 reads words[4].
                                     pos = 1 + Int32.Parse(viewModel.SelectedItem.Split(' ')[1]);
                                     // first is set before this line is parsed, so a parse failure
                                     // below does not bring the dialog back.
                                     first = true;
                                }
                                else
                                {
                                    return tideRecords;
                                }                            
                            }
                            // The date is split on '-' and read as day, month, year; the time
                            // supplies hour and minute, with seconds set to zero and the result
                            // marked UTC.
                            string[] parts = words[0].Split('-');
                            int day = int.Parse(parts[0]);
                            int mon = int.Parse(parts[1]);
                            int year = int.Parse(parts[2]);
                            string[] t = words[1].Split(':');
                            int hour = int.Parse(t[0]);
                            int min = int.Parse(t[1]);
                            double ht = double.Parse(words[pos], CultureInfo.InvariantCulture);
                            var dt = new DateTime(year, mon, day, hour, min, 0, DateTimeKind.Utc);

                            tideRecords.Add(new TideRecord
                            {
                                DateTimeUtc = dt,
                                TideInMeters = ht
                            });
                        }
                    }
                    catch (Exception e)
                    {
                        //  for invalid data just move on
                        Trace.WriteLine($"failed to load Tordatra tide data record: {e.Message}");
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
