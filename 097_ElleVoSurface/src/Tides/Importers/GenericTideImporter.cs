/*
 * Imports tides from a file whose column layout the user describes in a dialog. The settings from
 * TideImportViewModel drive ImportHelpers.Import, which yields each line as a list of typed field
 * definitions. TideRecordFromLine then turns each line into a TideRecord or rejects it.
 * LoadTidesAsync and LoadTides differ only in threading, and both return an empty list when the
 * dialog is cancelled.
 */
using ElleVo.Common;
using ElleVo.Common.Units;
using ElleVo.Framework;
using ElleVo.NavViewCore.Tides;
using ElleVo.Surface.Tides.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;

namespace ElleVo.Surface.Tides.Importers
{
    /// <summary>
    /// Generic importer
    /// </summary>
    public class GenericTideImporter : ITideImporter
    {
        public const string DisplayName = "Generic";
        public async Task<IList<TideRecord>> LoadTidesAsync(string filename)
        {
            List<TideRecord> records = new List<TideRecord>();

            var viewModel = new TideImportViewModel();

            // GetValueOrDefault treats a null dialog result like a cancel, which leaves records
            // empty; the dictionary asks for the window to size itself to its content.
            if (DialogHelper.ShowDialog(viewModel, null, 
                                        new Dictionary<string, object>() 
                                            { { "SizeToContent", SizeToContent.WidthAndHeight } }  ).GetValueOrDefault())
            {
                var importResult = await ImportHelpers.Import(filename, viewModel.Settings, false);
                // A null or empty import result also leaves the list empty, and RecordsFromLines
                // is not called.
                if (importResult != null && importResult.Any())
                {
                    records = await RecordsFromLines(importResult);
                }
            }
            return records;
        }

        /// <summary>
        /// Synchronous form of LoadTidesAsync: the same settings dialog, then the same line
        /// conversion; an empty list when the dialog is cancelled or the import finds no lines.
        /// </summary>
        public IList<TideRecord> LoadTides(string filename)
        {
            var viewModel = new TideImportViewModel();

            if (!DialogHelper.ShowDialog(viewModel, null,
                                         new Dictionary<string, object>()
                                             { { "SizeToContent", SizeToContent.WidthAndHeight } }).GetValueOrDefault())
            {
                return new List<TideRecord>();
            }

            // The import runs on a worker thread, so waiting for it here cannot block its
            // continuations on this thread.
            var importResult = Task.Run(() => ImportHelpers.Import(filename, viewModel.Settings, false)).GetAwaiter().GetResult();
            if (importResult == null)
            {
                return new List<TideRecord>();
            }

            // Lines rejected by TideRecordFromLine come back as null and are filtered out, so this
            // keeps the same records as RecordsFromLines, but on the calling thread.
            return importResult.Select(TideRecordFromLine).Where(r => r != null).ToList();
        }

        /// <summary>
        /// Converts every imported line on a thread-pool thread and keeps, in file order, only the
        /// lines that produced a record; the list is filled only inside the awaited task, so it is
        /// complete before it is returned.
        /// </summary>
        public static async Task<List<TideRecord>> RecordsFromLines(List<List<FieldDefinition>> fileResult)
        {
            List<TideRecord> result = new List<TideRecord>();
            await Task.Run(() =>
            {
                foreach (List<FieldDefinition> line in fileResult)
                {
                    var tideRecord = TideRecordFromLine(line);
                    if (tideRecord != null)
                    {
                        result.Add(tideRecord);
                    }
                }
            });
            return result;
        }

        /// <summary>
        /// Builds a record only from a line with a valid Tide field of type
        /// StringField&lt;Length&gt; whose value is not invalid; any other line gives null. A
        /// DateTime field, when present, sets the timestamp by itself; otherwise Date and Time
        /// fields are combined.
        /// </summary>
        private static TideRecord TideRecordFromLine(List<FieldDefinition> line)
        {
            FieldDefinition tideFieldDefinition = line.FirstOrDefault(s => s.FieldType == FieldType.Tide);
            if (tideFieldDefinition != null)
            {
                var tidelengthStringField = tideFieldDefinition.Field as StringField<Length>;
                if (tidelengthStringField != null)
                {
                    if (!tidelengthStringField.IsValid)
                        return null;
                    TideRecord result = new TideRecord();
                    result.Tide = tidelengthStringField.Value;
                    if (result.Tide.IsInvalid)
                        return null;
                    FieldDefinition dateTimeField = line.FirstOrDefault(s => s.FieldType == FieldType.DateTime);
                    if (dateTimeField != null)
                    {
                        // If the DateTime field holds some other field type, DateTimeUtc keeps its
                        // default value.
                        var dateTimeStringField = dateTimeField.Field as StringField<DateTime>;
                        if (dateTimeStringField != null)
                        {
                            if (!dateTimeStringField.IsValid)
                                return null;
                            result.DateTimeUtc = dateTimeStringField.Value;
                        }
                    }
                    else
                    {
                        // Without a Date field the day is today, and without a Time field the time
                        // stays at midnight, so a line whose only Time is 14:30 becomes today at
                        // 14:30.
                        DateTime date = DateTime.Today;
                        FieldDefinition dateFieldDefinition = line.FirstOrDefault(s => s.FieldType == FieldType.Date);
                        FieldDefinition timeFieldDefinition = line.FirstOrDefault(s => s.FieldType == FieldType.Time);
                        var dateStringField = dateFieldDefinition?.Field as StringField<DateTime>;
                        if (dateStringField != null)
                        {
                            if (!dateStringField.IsValid)
                                return null;
                            date = dateStringField.Value;
                        }
                        var timeStringField = timeFieldDefinition?.Field as StringField<DateTime>;
                        if (timeStringField != null)
                        {
                            if (!timeStringField.IsValid)
                                return null;
                            var time = timeStringField.Value;
                            // Only hour, minute, second and Kind come from the time field; its own
                            // date part is dropped.
                            date = new DateTime(date.Year, date.Month, date.Day, time.Hour, time.Minute, time.Second, time.Kind);
                        }
                        result.DateTimeUtc = date;
                    }
                    return result;
                }
            }
            return null;
        }
    }
}
