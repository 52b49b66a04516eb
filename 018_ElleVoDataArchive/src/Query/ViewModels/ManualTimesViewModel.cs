/*
 * Lets the user build a list of UTC times for a ManualTimes model on a working copy. TimeStamps
 * starts as a copy of the model's list. Add, Remove, Clear and Import change only that copy,
 * SaveChanges writes it back, and RevertChanges reloads it. HasChanges compares the copy with the
 * model element by element, in order. Imported files go through ReadTimes, which keeps only the
 * lines whose first comma-separated field parses as a time.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using Caliburn.Micro;
using ElleVo.Common.Helpers;
using ElleVo.DataArchive.Query.Models;
using ElleVo.Framework;

namespace ElleVo.DataArchive.Query.ViewModels
{
    /// <summary>
    /// Edits the times at which a "manual times" query interpolates its rows: typed in one at a time
    /// or read from a text file with one time a line.
    /// </summary>
    internal class ManualTimesViewModel : SaveableScreen
    {
        private readonly ManualTimes model;
        /// <summary>
        /// New entries default to the UTC time at which the view model was created.
        /// </summary>
        private DateTime newTime = DateTime.UtcNow;
        private DateTime? selectedTimeStamp;

        public ManualTimesViewModel(ManualTimes manualTimes, DialogButtons buttons)
            : base(buttons)
        {
            DisplayName = "Manual Times";
            model = manualTimes;
            TimeStamps = new BindableCollection<DateTime>();
            // Fills the working copy from the model; this is the same step that later undoes
            // edits.
            RevertChanges();
        }

        public BindableCollection<DateTime> TimeStamps { get; }

        public DateTime? SelectedTimeStamp
        {
            get => selectedTimeStamp;
            set
            {
                selectedTimeStamp = value;
                NotifyOfPropertyChange(nameof(SelectedTimeStamp));
                NotifyOfPropertyChange(nameof(CanRemove));
            }
        }

        public DateTime NewTime
        {
            get => newTime;
            set
            {
                newTime = value;
                NotifyOfPropertyChange(nameof(NewTime));
            }
        }

        public void Add()
        {
            // Duplicates are accepted and the list is not sorted, so times keep the order in which
            // they were added.
            TimeStamps.Add(NewTime);
        }

        public bool CanRemove => SelectedTimeStamp.HasValue;

        public void Remove()
        {
            // Removes the first entry equal to the selected time, so when there are duplicates
            // only one of them goes. CanRemove requires a selection first.
            TimeStamps.Remove(SelectedTimeStamp.Value);
        }

        public void Clear()
        {
            TimeStamps.Clear();
        }

        public void Import()
        {
            var fileName = FileHelpers.GetOpenFileName("Text Files (*.txt;*.csv)|*.txt;*.csv|All Files (*.*)|*.*", "Import Times");
            if (!string.IsNullOrEmpty(fileName))
                TimeStamps.AddRange(ReadTimes(fileName));
        }

        /// <summary>The times of a file, one a line (the first field of a CSV line); lines that hold no time are skipped.</summary>
        public static DateTime[] ReadTimes(string fileName)
        {
            // Only the text before the first comma counts, trimmed. A header line such as
            // 'Time,Value' fails to parse and is dropped instead of stopping the import. Times
            // without an offset are taken as UTC, times with one are converted, and every result
            // is marked as UTC.
            return File.ReadAllLines(fileName)
                .Select(line => line.Split(',')[0].Trim())
                .Select(text => DateTime.TryParse(text, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal, out var time) ? (DateTime?)DateTime.SpecifyKind(time, DateTimeKind.Utc) : null)
                .Where(time => time.HasValue)
                .Select(time => time.Value)
                .ToArray();
        }

        public override bool HasChanges()
        {
            // A null model list counts as empty, so an empty, untouched copy reports no changes.
            // Order matters: the same times in another order count as a change.
            return !TimeStamps.SequenceEqual(model.TimeStamps ?? Enumerable.Empty<DateTime>());
        }

        public override void SaveChanges()
        {
            // A new list is stored, so later edits to the working copy reach the model only at the
            // next save.
            model.TimeStamps = TimeStamps.ToList();
        }

        public override void RevertChanges()
        {
            // The copy is cleared first, so a revert replaces the entries instead of appending to
            // them.
            TimeStamps.Clear();
            if (model.TimeStamps != null)
                TimeStamps.AddRange(model.TimeStamps);
        }
    }
}
