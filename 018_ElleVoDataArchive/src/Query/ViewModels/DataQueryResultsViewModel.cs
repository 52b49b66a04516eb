/*
 * Shows the rows of a finished data query in a grid and lets the user export them to a delimited
 * text file or pass the query's positions to a registered position receiver. The constructor
 * builds one text column per header from the result's formatters. PopulateRows then fills the row
 * collection and builds a DataTable whose columns follow those headers. Exporting joins the
 * headers and rows with the chosen separator and writes them through the results object. Copying
 * positions takes the valid observations of the selected position formatter, pairs each with the
 * elevation and first-column text of the same row, and hands them to the handler one at a time
 * while a cancellable progress dialog is shown.
 */
using Caliburn.Micro;
using ElleVo.Common;
using ElleVo.Common.Commands;
using ElleVo.Common.Interfaces;
using ElleVo.Common.Units;
using ElleVo.Common.ViewModel;
using ElleVo.Framework;
using ElleVo.Framework.ViewModels;
using ElleVo.DataArchive.DataModels;
using ElleVo.DataArchive.Query.Models;
using ElleVo.NavViewCore.Observations;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using MessageBox = ElleVo.Framework.MessageBox;
using MessageBoxButton = ElleVo.Framework.MessageBoxButton;
using MessageBoxImage = ElleVo.Framework.MessageBoxImage;
using MessageBoxResult = ElleVo.Framework.MessageBoxResult;

namespace ElleVo.DataArchive.Query.ViewModels
{
    /// <summary>
    /// The view model for one query result; rows appear only after PopulateRows is called.
    /// </summary>
    internal class DataQueryResultsViewModel : Screen
    {
        /// <summary>
        /// Passed on to HeaderBuilder, which decides how it affects the headers.
        /// </summary>
        private readonly bool sessionName;
        private readonly IDataQueryResults results;

        public DataQueryResultsViewModel(IDataQueryResults result, bool sessionName = false)
        {
            this.results = result;
            this.sessionName = sessionName;
            ColumnCollection = new ObservableCollection<DataGridColumn>();

            var formatters = result.Formatters;
            Rows = new AddRangeObservableCollection<List<string>>();
            // With no formatters no columns are created, so ToTable later builds a table with no
            // columns.
            if (formatters.Any())
                AddHeaders();

            // Defaults to the first available formatter, or null when there is none, which keeps
            // position copying disabled.
            SelectedPositionFormatter = PositionFormatters.FirstOrDefault();
            SelectedElevationFormatter = ElevationFormatters.FirstOrDefault();
        }

        public ObservableCollection<DataGridColumn> ColumnCollection { get; }
        public AddRangeObservableCollection<List<string>> Rows { get; }

        /// <summary>
        /// Geographic formatters come first, then event formatters, so the default selection
        /// prefers a geographic source when both exist.
        /// </summary>
        public IEnumerable<IFormatter> PositionFormatters
        {
            get
            {
                var temp = new List<IFormatter>();
                temp.AddRange(Geographic2DFormatters);
                temp.AddRange(EventFormatters);
                return temp;
            }
        }
        public IEnumerable<Geographic2DFormatter> Geographic2DFormatters => results.Formatters.OfType<Geographic2DFormatter>();
        public IEnumerable<EventObservationFormatter> EventFormatters => results.Formatters.OfType<EventObservationFormatter>();

        private IFormatter selectedPositionFormatter;
        public IFormatter SelectedPositionFormatter
        {
            get => selectedPositionFormatter;
            set 
            { 
                selectedPositionFormatter = value; 
                NotifyOfPropertyChange(nameof(SelectedPositionFormatter));
            }
        }

        public IEnumerable<ElevationFormatter> ElevationFormatters => results.Formatters.OfType<ElevationFormatter>();
        private ElevationFormatter selectedElevationFormatter;
        public ElevationFormatter SelectedElevationFormatter
        {
            get => selectedElevationFormatter;
            set 
            { 
                selectedElevationFormatter = value; 
                NotifyOfPropertyChange(nameof(SelectedElevationFormatter));
            }
        }

        public IEnumerable<HeadingFormatter> HeadingFormatters => results.Formatters.OfType<HeadingFormatter>();
        public IEnumerable<PitchRollFormatter> PitchRollFormatters => results.Formatters.OfType<PitchRollFormatter>();
        public IEnumerable<UsblFormatter> UsblFormatters => results.Formatters.OfType<UsblFormatter>();

        /// <summary>
        /// Each header becomes a text column bound by indexer path to its key, so the key has to be
        /// the index of that value in a row's string list.
        /// </summary>
        private void AddHeaders()
        {
            var builder = new HeaderBuilder(results, sessionName);
            foreach( var header in builder.Headers )
            {
                ColumnCollection.Add(
                new DataGridTextColumn()
                {
                    Header = header.Value,
                    Binding = new System.Windows.Data.Binding($"[{header.Key}]")
                }); ;
            }
        }

        /// <summary>
        /// Returns at once on an empty result, leaving Rows, DataTable and DataView as they were.
        /// </summary>
        public void PopulateRows()
        {
            if (!results.QueryResult.Any())
                return;

            Rows.AddRange(results.QueryResult);
            DataTable = ToTable(results.QueryResult);
            NotifyOfPropertyChange(nameof(DataTable));
            NotifyOfPropertyChange(nameof(DataView));
        }

        public DataTable DataTable { get; private set; }
        public DataView DataView => DataTable?.DefaultView;

        /// <summary>
        /// Column names must be unique in a DataTable, so repeated headers get a count suffix:
        /// headers Time, Depth, Time, Time become Time, Depth, Time (1), Time (2).
        /// </summary>
        public DataTable ToTable(List<List<string>> data)
        {
            var table = new DataTable();

            var names = new Dictionary<string, int>();
            int index = 0;

            foreach (var col in ColumnCollection)
            {
                string name = col.Header.ToString();
                var uname = name;
                if (names.ContainsKey(name))
                {
                    names[name]++;
                    uname = $"{name} ({names[name]})";
                }
                else
                {
                    names.Add(name, 0);
                }

                table.Columns.Add(uname);
                index++;
            }

            foreach (var rowlist in data)
            {
                var tablerow = table.NewRow();
                // Values are placed by position, so the i-th string of a row goes into the i-th
                // column in ColumnCollection order.
                for (int i = 0; i < rowlist.Count; i++)
                    tablerow[i] = rowlist[i];
                table.Rows.Add(tablerow);
            }
            return table;
        }

        #region EXPORT
        private AsyncDelegateCommand exportDataCommand;
        public ICommand ExportDataCommand =>
            exportDataCommand ?? (exportDataCommand = new AsyncDelegateCommand(
                 ExportDataAsync,
                 CanExportData));

        /// <summary>
        /// Writes the header line followed by one line per row, using the separator that matches
        /// the file type the user picked.
        /// </summary>
        private async Task ExportDataAsync()
        {
            var sfd = new Microsoft.Win32.SaveFileDialog();
            sfd.Filter = "Comma Separated Values (*.csv)|*.csv" +
                    "|Tab Separated Values (*.tsv)|*.tsv" +
                    "|Semicolon Separated (*.txt)|*.txt";
            sfd.AddExtension = true;
            if (sfd.ShowDialog().GetValueOrDefault())
            {
                var filenName = sfd.FileName;
                if (filenName != null)
                {
                    var separator = ",";
                    // SaveFileDialog numbers its filters from 1 in the order of the Filter string;
                    // any other index falls through to the comma case.
                    switch (sfd.FilterIndex)
                    {
                        default:
                        case 1:
                            separator = ",";
                            break;
                        case 2:
                            separator = "\t";
                            break;
                        case 3:
                            separator = ";";
                            break;
                    }

                    var lines = new List<string>();

                    //first line is the column headers
                    var headers = new StringBuilder();
                    // The separator goes before every header except the first, giving for example
                    // "Time,Depth,Easting".
                    foreach (var item in ColumnCollection)
                    {
                        headers.Append(headers.Length == 0
                            ? item.Header
                            : $"{separator}{item.Header}");
                    }
                    lines.Add(headers.ToString());

                    // Rows are written in their current order, each value joined with the same
                    // separator as the headers.
                    foreach (var line in Rows)
                    {
                        var values = new StringBuilder();
                        foreach (var s in line)
                        {
                            values.Append(values.Length == 0
                                ? s
                                : $"{separator}{s}");
                        }
                        lines.Add(values.ToString());
                    }
                    await results.ExportCsvAsync(lines, filenName);

                    // The count shown is the number of data rows and does not include the header
                    // line.
                    if (MessageBox.Show($"{Rows.Count} lines exported to {filenName}. Do you wish to open the file?", "Export Complete",
                            MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxButton.Yes) == MessageBoxResult.Yes)
                    {
                        // Only the file name is passed, so the exported file is started through
                        // the process start information.
                        var p = new Process
                        {
                            StartInfo = new System.Diagnostics.ProcessStartInfo
                            {
                                FileName = filenName
                            }
                        };
                        p.Start();
                    }
                }
            }
        }

        /// <summary>
        /// Export is available only after PopulateRows has added at least one row.
        /// </summary>
        public bool CanExportData()
        {
            return Rows.Any();
        }
        #endregion

        private AsyncDelegateCommand<IAcceptPosition> copyPositionToCommand;
        public ICommand CopyPositionToCommand => copyPositionToCommand ??
            (copyPositionToCommand = new AsyncDelegateCommand<IAcceptPosition>((param) => CopyPositionTo(param), (param) => CanCopyPosition(param)));

        /// <summary>
        /// Disabled without a handler, without a selected position formatter or with no rows, and
        /// also when there is exactly one row and the handler needs more than one point.
        /// </summary>
        private bool CanCopyPosition(IAcceptPosition handler)
        {
            if (handler == null)
                return false;
            if (selectedPositionFormatter == null)
                return false;
            if (!Rows.Any())
                return false;
            if (Rows.Count == 1 && handler.RequireMultiplePoints)
                return false;
            return true;
        }

        /// <summary>
        /// Keeps only valid observations but remembers each one's original index, so elevation and
        /// description still come from the row it belongs to.
        /// </summary>
        private async Task CopyPositionTo(IAcceptPosition handler)
        {
            if (handler != null && selectedPositionFormatter != null && Rows.Any())
            {
                try
                {
                    var pos = new List<Geographic2DObservation>();
                    var rowIndices = new List<int>();
                    // For observations [valid, invalid, valid], pos gets the two valid ones and
                    // rowIndices becomes [0, 2].
                    if (selectedPositionFormatter is Geographic2DFormatter g)
                    {
                        var valid = g.InterpolatedObsevations.Select((s, i) => new { s, i }).Where(x => x.s.IsObsValid()).ToList();
                        pos.AddRange(valid.Select(x => x.s));
                        rowIndices.AddRange(valid.Select(x => x.i));
                    }
                    if (selectedPositionFormatter is EventObservationFormatter e)
                    {
                        var valid = e.InterpolatedObsevations.Select((s, i) => new { s, i }).Where(x => x.s.IsObsValid()).ToList();
                        // Event observations are turned into plain geographic observations from
                        // their system time and position, so the loop below handles both formatter
                        // types the same way.
                        pos.AddRange(valid.Select(x => new Geographic2DObservation(x.s.SystemTime, x.s.Position)));
                        rowIndices.AddRange(valid.Select(x => x.i));
                    }

                    // Elevations are matched to positions by row index, not by time; a position
                    // without a valid elevation in its row gets Length.Empty.
                    var elevations = selectedElevationFormatter?.InterpolatedObsevations.ToList();

                    // Nothing is sent unless the user confirms; the count shown is the number of
                    // valid positions.
                    if (MessageBox.Show($"{handler.Name} from {pos.Count} points. Do you wish to proceed?", "Confirm", MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                    {
                        // The progress dialog's cancel command shares this token source, and the
                        // loop checks the token before each point.
                        using (var source = new CancellationTokenSource())
                        {
                            var progressCT = source.Token;
                            var cancel = new CancelCommand(source);
                            var progressVM = new ProgressDialogViewModel(progressCT, cancel) { DisplayName = "Copy Results" };

                            //Show progress dialog
                            IoC.Get<IWindowManager>().ShowWindow(progressVM, null, new System.Collections.Generic.Dictionary<string, object>
                            {
                                { "ShowInTaskbar", false },
                                { "ResizeMode", ResizeMode.NoResize }
                            });

                            try
                            {
                                bool done = false;
                                // When no observation is valid, pos is empty, Last throws, and the
                                // catch below shows its message.
                                var last = pos.Last();

                                var index = 0;
                                foreach (var p in pos)
                                {
                                    if (progressCT.IsCancellationRequested)
                                        break;

                                    progressVM.Progress.Report("Adding point " + index);

                                    var rowIndex = rowIndices[index];
                                    var el = Length.Empty;
                                    if (elevations != null && elevations.Count > rowIndex && elevations[rowIndex].IsObsValid())
                                        el = elevations[rowIndex].Elevation;

                                    // The description is taken from the first column of the row
                                    // matching the observation's original index; positions with
                                    // no matching row get an empty description.
                                    var desc = rowIndex < Rows.Count ? Rows[rowIndex][0] : string.Empty;
                                    // The dialog is closed and done is set before the last call,
                                    // so only the final AcceptPosition receives true; if
                                    // cancellation stops the loop early, no call receives true.
                                    if (p == last)
                                    {
                                        done = true;
                                        progressVM.TryClose();
                                    }

                                    // Calls are awaited one after another, so the handler gets the
                                    // points in observation order.
                                    await handler.AcceptPosition(desc, string.Empty, string.Empty, p.Geographic2D, el, done);

                                    index++;
                                }
                            }
                            catch (Exception copyError)
                            {
                                MessageBox.Show(copyError.Message, "Error");
                            }
                            finally
                            {
                                // Closes the dialog on every path, including cancellation and
                                // errors.
                                progressVM.TryClose();
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Errors raised before the progress dialog opens, such as by a formatter's
                    // observations, are shown here.
                    MessageBox.Show(ex.Message, "Error");
                }
            }
        }

        /// <summary>
        /// Builds one menu item per registered IAcceptPosition, each using the shared copy command
        /// with its handler as the parameter; the list is empty when none are registered.
        /// </summary>
        public IEnumerable<WPFMenuItem> MenuOptions
        {
            get
            {
                var list = new List<WPFMenuItem>();

                var handlers = IoC.GetAll<IAcceptPosition>();
                if (handlers.Any())
                {
                    foreach (var handler in handlers)
                        list.Add(new WPFMenuItem(handler.Name) { ToolTip = handler.Description, Command = CopyPositionToCommand, CommandParameter = handler });
                }

                return list;
            }
        }

        private RelayCommand exportUsblCommand;
        public ICommand ExportUsblCommand
        {
            get
            {
                return exportUsblCommand ?? (exportUsblCommand = new RelayCommand(
                    new Action<object>((object param) => { ExportUsbl(); }),
                    new Predicate<object>((object param) => { return CanExportUsbl(); })));
            }
        }

        /// <summary>
        /// Hands every formatter group except the event formatters to the USBL export dialog.
        /// </summary>
        private void ExportUsbl()
        {
            var vm = new UsblExportViewModel(Geographic2DFormatters, ElevationFormatters, HeadingFormatters, PitchRollFormatters, UsblFormatters);
            DialogHelper.ShowDialog(vm, null, null);
        }

        public bool CanExportUsbl()
        {
            return true;
        }

        /// <summary>
        /// True only when position, elevation, pitch/roll, heading and USBL formatters are all
        /// present; event formatters count toward the position group.
        /// </summary>
        public bool HasUsblSet => 
            PositionFormatters.Any() &&
            ElevationFormatters.Any() &&
            PitchRollFormatters.Any() &&
            HeadingFormatters.Any() &&
            UsblFormatters.Any();

    }
}
