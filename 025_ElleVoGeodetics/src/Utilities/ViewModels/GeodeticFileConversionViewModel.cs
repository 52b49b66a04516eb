/*
 * Converts the coordinates in a text input file into one or more output files, each described by
 * its own target view model. The file layout comes from a schema provider: the default is a JSON
 * file in the local config project folder, replaced by a path saved in application local storage
 * if one exists. Setting InputPath parses the file, filling Headers, HeaderRowIndices and a
 * ten-row preview in DataToShow. UpdateDataHeaders then builds the grid columns and pushes the
 * column names to the source and every target. DoConversion shows a progress window and runs the
 * synchronous conversion on a worker task, which reports progress back through the UI dispatcher.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Threading;
using Caliburn.Micro;
using ElleVo.Common;
using ElleVo.Common.Extensions;
using ElleVo.Common.TextFile;
using ElleVo.Framework.LocalStorage;
using ElleVo.Framework.Results;
using ElleVo.Framework.TextFileParser.ViewModels;
using ElleVo.Framework.ViewModels;
using ElleVo.Geodetics.Models;
using Microsoft.Win32;
using MessageBox = ElleVo.Framework.MessageBox;

namespace ElleVo.Geodetics.Utilities.ViewModels
{
    // ReSharper disable once ClassNeverInstantiated.Global
    internal sealed class GeodeticFileConversionViewModel : Screen
    {
        /// <summary>
        /// This file name is combined with Config.LocalConfigProjectFolder to give the default
        /// schema location.
        /// </summary>
        private const string DefaultSchemaFileName = "GeoCalcInputFileFormat.json";
        /// <summary>
        /// This is the local-storage key under which the chosen schema file path is kept; its value
        /// is simply its own name.
        /// </summary>
        private const string GeodeticFileConversionInputSchema = nameof(GeodeticFileConversionInputSchema);

        private readonly IGeodesy geodesy;
        private readonly ILocalStorageProvider localStorageProvider;
        private readonly ITextFileSchemaProvider inputFileSchemaProvider;

        private string inputPath;
        private int headerRowIndex;
        private FileConversionTargetViewModel activeConversionTarget;

        public GeodeticFileConversionViewModel(IGeodesy geodesy, ILocalStorageProvider localStorageProvider)
        {
            DisplayName = "Geodetic File Conversion Utility";

            this.geodesy = geodesy;
            this.localStorageProvider = localStorageProvider;

            // The default provider is created first and is replaced below only when local storage
            // already holds a stored schema path.
            inputFileSchemaProvider = TextFileSchemaFromFileProvider.Default(Path.Combine(Config.LocalConfigProjectFolder, DefaultSchemaFileName));

            // Load file format schemas
            if (localStorageProvider.ApplicationLocalStorage.Exists(GeodeticFileConversionInputSchema))
                inputFileSchemaProvider = new TextFileSchemaFromFileProvider(localStorageProvider.ApplicationLocalStorage.Get<string>(GeodeticFileConversionInputSchema));

            // These collections are created once and never replaced, so the view's bindings stay
            // attached while their contents are cleared and refilled.
            Headers = new BindableCollection<string>();
            HeaderRowIndices = new BindableCollection<int>();
            ColumnCollection = new BindableCollection<DataGridColumn>();
            DataToShow = new BindableCollection<IList<string>>();

            ConversionSource = new FileConversionSourceViewModel();
            // The list starts with one target, so a conversion has an output without the user
            // adding one.
            ConversionTargets = new BindableCollection<FileConversionTargetViewModel>
            {
                new FileConversionTargetViewModel()
            };
        }

        #region Input File Data

        public string InputPath
        {
            get => inputPath;
            set
            {
                // Assigning the same path again does nothing, so a file changed on disk is not
                // re-read here; ConfigureInputFileSchema calls TryParseInput directly.
                if (inputPath == value) return;

                inputPath = value;
                NotifyOfPropertyChange(nameof(InputPath));
                TryParseInput();
            }
        }

        public BindableCollection<string> Headers { get; }
        public BindableCollection<int> HeaderRowIndices { get; }

        /// <summary>
        /// The value is one-based, and UpdateDataHeaders subtracts one. For example, choosing 2
        /// uses Headers[1], while -1 or the default 0 give a negative index, so no header line is
        /// used.
        /// </summary>
        public int HeaderRowIndex
        {
            get => headerRowIndex;
            set
            {
                if (headerRowIndex == value) return;

                headerRowIndex = value;
                NotifyOfPropertyChange(nameof(HeaderRowIndex));

                UpdateDataHeaders();
            }
        }

        public BindableCollection<DataGridColumn> ColumnCollection { get; }
        public BindableCollection<IList<string>> DataToShow { get; }

        #endregion

        #region Conversion Data

        public FileConversionSourceViewModel ConversionSource { get; }
        public BindableCollection<FileConversionTargetViewModel> ConversionTargets { get; }

        public FileConversionTargetViewModel ActiveConversionTarget
        {
            get => activeConversionTarget;
            set
            {
                activeConversionTarget = value;
                NotifyOfPropertyChange(nameof(ActiveConversionTarget));
                // CanRemoveConversionTarget depends on this value, so its change is raised as
                // well.
                NotifyOfPropertyChange(nameof(CanRemoveConversionTarget));
            }
        }

        public void AddConversionTarget()
        {
            var target = new FileConversionTargetViewModel();
            // A new target is given the current input path and column names, so it matches the
            // targets that already exist.
            target.UpdateInputPath(InputPath);
            target.UpdateAvailableColumns(ColumnHeaders);
            ConversionTargets.Add(target);
            NotifyOfPropertyChange(nameof(CanAddConversionTarget));
        }

        /// <summary>
        /// Caliburn guard for AddConversionTarget, which allows at most 20 targets; it is re-raised
        /// after each add and remove.
        /// </summary>
        public bool CanAddConversionTarget => ConversionTargets.Count < 20;

        public void RemoveConversionTarget()
        {
            // If ActiveConversionTarget is null or not in the list, nothing is removed.
            ConversionTargets.Remove(ActiveConversionTarget);
            NotifyOfPropertyChange(nameof(CanAddConversionTarget));
        }

        public bool CanRemoveConversionTarget => ActiveConversionTarget != null;

        #endregion

        private HeaderProvider HeaderProvider { get; set; }

        /// <summary>
        /// The columns are rebuilt from the first preview row: its cell count sets the number of
        /// columns, and HeaderProvider names each one from the selected header line, or from an
        /// empty line when none is selected. With no preview rows the grid is left with no columns
        /// and the source and targets are not updated.
        /// </summary>
        private void UpdateDataHeaders()
        {
            ColumnCollection.Clear();

            var dataRow = DataToShow.FirstOrDefault();
            if (dataRow == null || dataRow.Count == 0)
                return;

            var index = HeaderRowIndex - 1;

            var headerLine = string.Empty;
            if (Headers != null && index >= 0 && Headers.Count > index)
                headerLine = Headers[index];

            // The provider is kept in a property so that it matches the columns just built.
            HeaderProvider = new HeaderProvider(headerLine, inputFileSchemaProvider.Schema, dataRow.Count);

            for (var i = 0; i < dataRow.Count; i++)
            {
                var columnHeader = HeaderProvider.GetColumnHeader(i);
                // The indexer path "[i]" binds each column to element i of the row's
                // IList<string>. For example, column 2 binds "[2]".
                var bindingPath = $"[{i}]";

                ColumnCollection.Add(new DataGridTextColumn
                {
                    Header = columnHeader,
                    Binding = new Binding(bindingPath)
                });
            }

            // The source and every target receive the same names shown in the grid, so their
            // column choices line up with the preview.
            ConversionSource.UpdateAvailableColumns(ColumnHeaders);
            ConversionTargets.ForEach(i => i.UpdateAvailableColumns(ColumnHeaders));
        }

        /// <summary>
        /// Headers that are not strings come through as null.
        /// </summary>
        private IEnumerable<string> ColumnHeaders => ColumnCollection.Select(i => i.Header as string);

        /// <summary>
        /// Shows up a file picker screen to select the source file.
        /// </summary>
        public IEnumerable<IResult> SelectInputFile()
        {
            var dlg = new OpenFileDialog { CheckPathExists = true };

            yield return Show.CommonDialog(dlg);

            // The InputPath setter parses the chosen file; the loop then passes the new path to
            // every existing target.
            InputPath = dlg.FileName;
            foreach (var target in ConversionTargets)
                target.UpdateInputPath(InputPath);
        }

        public IEnumerable<IResult> ConfigureInputFileSchema()
        {
            // The provider's configuration results are passed through as coroutine steps.
            // Afterwards its path is stored and persisted, so the next instance loads the same
            // schema.
            foreach (var result in inputFileSchemaProvider.Configure())
                yield return result;

            localStorageProvider.ApplicationLocalStorage.Store(GeodeticFileConversionInputSchema, inputFileSchemaProvider.Path);
            localStorageProvider.ApplicationLocalStorage.Persist();

            TryParseInput();
        }

        /// <summary>
        /// The method returns silently if the file does not exist. Any exception is swallowed,
        /// which can leave the collections cleared or only partly refilled.
        /// </summary>
        private void TryParseInput()
        {
            try
            {
                if (!File.Exists(InputPath)) return;

                using (var tf = new TextFileParser(inputFileSchemaProvider.Schema, InputPath))
                {
                    HeaderRowIndices.Clear();
                    // The entry -1 offers a "no header row" choice ahead of the one-based indices
                    // 1..N.
                    HeaderRowIndices.Add(-1);

                    Headers.Clear();
                    Headers.AddRange(tf.ReadHeaders());

                    if (Headers.Count > 0)
                        HeaderRowIndices.AddRange(Enumerable.Range(1, Headers.Count));

                    DataToShow.Clear();
                    // Only the first 10 data rows are loaded; they serve as the preview and as the
                    // source of the column count.
                    DataToShow.AddRange(tf.ReadDataRows().Take(10));

                    UpdateDataHeaders();
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Performs the file conversion action
        /// </summary>
        public IEnumerable<IResult> DoConversion()
        {
            // The dispatcher is captured before Task.Run, so the callbacks invoked from the worker
            // can post their updates to this thread.
            var dispatcher = Dispatcher.CurrentDispatcher;
            using var cts = new CancellationTokenSource();
            // The cancel button signals cts; the worker checks the token after writing each data
            // row.
            using var progressVm = new ProgressViewModel
            {
                DisplayName = "Processing file",
                CancelCommand = new CancelCommand(cts)
            };

            IoC.Get<IWindowManager>().ShowWindow(progressVm, null,
                new Dictionary<string, object>
                {
                    { "ShowInTaskbar", false },
                    { "ResizeMode", ResizeMode.NoResize }
                });
            // This stopwatch times the whole run for the status text; each file also has its own
            // stopwatch that throttles how often progress is reported.
            var sw = Stopwatch.StartNew();
            void FileNameCb(string file) => dispatcher.InvokeWithoutBlocking(() =>
            {
                progressVm.Title = "Writing to " + file;
            });

            void PercentCb(double p) => dispatcher.InvokeWithoutBlocking(() =>
            {
                progressVm.Value = p;
                progressVm.StatusText = string.Format("{0:P1} complete. Elapsed time: {1:F1} s", p, sw.Elapsed.TotalSeconds);
            });
            // The conversion runs on the thread pool while the coroutine waits on the task. When
            // the enumerator finishes, the using declarations dispose the progress view model and
            // the token source.
            yield return Task.Run(() => DoConversion(FileNameCb, PercentCb, cts)).AsResult();
        }

        private static string FormatModifiedHeader(int sourceCrsId, int targetCrsId)
        {
            // Format the app name and version
            var appName = Assembly.GetEntryAssembly()?.GetName().Name ?? Assembly.GetExecutingAssembly().GetName().Name;
            var version = Assembly.GetEntryAssembly()?.GetName().Version.ToString() ?? Assembly.GetExecutingAssembly().GetName().Version.ToString();
            // Construct the formatted string to be added
            return $"##This file has been modified by {appName} version {version} to convert from CRS {sourceCrsId} to CRS {targetCrsId}.";
        }


        private async Task DoConversionAsync(Action<string> fileNameProgress, Action<double> percentProgress, CancellationTokenSource cts)
        {
            IFileConversionSource source = ConversionSource.CreateFileConversionSource();
            var numberFiles = ConversionTargets.Count;

            var fileIdx = 0;
            foreach (var conversionTarget in ConversionTargets)
            {
                try
                {
                    IFileConversionTarget target = conversionTarget.CreateFileConversionTarget();

                    IFileConversion conversion = FileConversionFactory.Create(source, target, geodesy);

                    using (var textFileWriter = new TextFileWriter(inputFileSchemaProvider.Schema, conversionTarget.OutputPath))
                    {
                        fileNameProgress(conversionTarget.OutputPath);

                        using (var textReader = new TextFileParser(inputFileSchemaProvider.Schema, InputPath))
                        {
                            var sw = Stopwatch.StartNew();
                            var elapsedSeconds = 0;

                            var headerRows = textReader.ReadHeaders().ToList();

                            if (target.UpdateHeader)
                            {
                                await textFileWriter.WriteHeaderAsync(new[] { FormatModifiedHeader(source.CrsId, target.CrsId) });
                                var updatedHeaderRows = conversion.ApplyHeaderConversion(headerRows, HeaderRowIndex - 1, inputFileSchemaProvider.Schema);
                                await textFileWriter.WriteHeaderAsync(updatedHeaderRows);
                            }
                            else
                            {
                                await textFileWriter.WriteHeaderAsync(new[] { FormatModifiedHeader(source.CrsId, target.CrsId) });
                                await textFileWriter.WriteHeaderAsync(headerRows);
                            }

                            foreach (var dataRow in textReader.ReadDataRows())
                            {
                                IList<string> convertedDataRow = conversion.ApplyDataRowConversion(dataRow);
                                await textFileWriter.WriteDataRowAsync(convertedDataRow);

                                if (cts.IsCancellationRequested)
                                    break;

                                var elapsed = (int)sw.Elapsed.TotalSeconds;
                                if (elapsed != elapsedSeconds)
                                {
                                    elapsedSeconds = elapsed;
                                    percentProgress((double)(textReader.StreamPosition + fileIdx * textReader.StreamLength) / (textReader.StreamLength * numberFiles));
                                }
                            }
                        }

                        Process.Start("explorer.exe", $"/select,\"{conversionTarget.OutputPath}\"");
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message, "Error");
                }

                fileIdx++;
            }
        }

        /// <summary>
        /// The source is created once and shared by every target, and each target is converted
        /// inside its own try. An exception shows a message box and the loop moves on to the next
        /// target; fileIdx counts failed targets too, so the progress fractions stay aligned.
        /// </summary>
        private void DoConversion(Action<string> fileNameProgress, Action<double> percentProgress, CancellationTokenSource cts)
        {
            IFileConversionSource source = ConversionSource.CreateFileConversionSource();
            var numberFiles = ConversionTargets.Count;

            var fileIdx = 0;
            foreach (var conversionTarget in ConversionTargets)
            {
                try
                {
                    IFileConversionTarget target = conversionTarget.CreateFileConversionTarget();

                    IFileConversion conversion = FileConversionFactory.Create(source, target, geodesy);

                    using (var textFileWriter = new TextFileWriter(inputFileSchemaProvider.Schema, conversionTarget.OutputPath))
                    {
                        fileNameProgress(conversionTarget.OutputPath);

                        // The input file is opened again for each target, so every output is
                        // converted from the start of the input.
                        using (var textReader = new TextFileParser(inputFileSchemaProvider.Schema, InputPath))
                        {
                            var sw = Stopwatch.StartNew();
                            var elapsedSeconds = 0;

                            var headerRows = textReader.ReadHeaders().ToList();

                            // Both branches first write the marker line. When UpdateHeader is set,
                            // the conversion rewrites the header rows using the zero-based header
                            // index, which is -2 when "-1" is selected and -1 at the default 0.
                            if (target.UpdateHeader)
                            {
                                textFileWriter.WriteHeader(new[] { FormatModifiedHeader(source.CrsId, target.CrsId) });
                                var updatedHeaderRows = conversion.ApplyHeaderConversion(headerRows, HeaderRowIndex - 1, inputFileSchemaProvider.Schema);
                                textFileWriter.WriteHeader(updatedHeaderRows);
                            }
                            else
                            {
                                textFileWriter.WriteHeader(new[] { FormatModifiedHeader(source.CrsId, target.CrsId) });
                                textFileWriter.WriteHeader(headerRows);
                            }


                            foreach (var dataRow in textReader.ReadDataRows())
                            {
                                // For rows that has only one column, treat it as a text and don't attempt to convert
                                var convertedDataRow = dataRow.Count <= 1 ? dataRow : conversion.ApplyDataRowConversion(dataRow);
                                textFileWriter.WriteDataRow(convertedDataRow);

                                // The check runs after the write, so the current row always
                                // reaches the file. The break ends only this file's row loop; the
                                // outer loop still continues with the next target.
                                if (cts.IsCancellationRequested)
                                    break;

                                // Progress is reported only when the whole-second count changes.
                                // Each file counts as one equal share of the total. Example: with
                                // 2 targets, fileIdx 1 and position 500 in a 1000-byte input, (500
                                // + 1000) / (1000 × 2) = 0.75.
                                var elapsed = (int)sw.Elapsed.TotalSeconds;
                                if (elapsed != elapsedSeconds)
                                {
                                    elapsedSeconds = elapsed;
                                    percentProgress((double)(textReader.StreamPosition + fileIdx * textReader.StreamLength) / (textReader.StreamLength * numberFiles));
                                }
                            }
                        }

                        // Explorer is opened with the output selected while the writer is still
                        // open, because this call sits inside its using block.
                        Process.Start("explorer.exe", $"/select,\"{conversionTarget.OutputPath}\"");
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message, "Error");
                }

                fileIdx++;
            }
        }

        public void Close()
        {
            TryClose(null);
        }
    }
}
