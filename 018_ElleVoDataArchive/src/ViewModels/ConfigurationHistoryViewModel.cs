/*
 * Lets the user switch configuration-change logging to file or database, query logged changes
 * within a time range, and export the results. Initialize sets the default range to span every
 * configuration file stored in the project database when database logging is on. RunQuery loads
 * matching files, their change-log entries and station names into QueryResults, then shows the
 * results panel. Export writes one delimited line per result on a background task. Times are held
 * in UTC, and the display properties convert to and from the display kind.
 */
namespace ElleVo.DataArchive.ViewModels
{
    using ElleVo.Common;
    using ElleVo.Common.Commands;
    using ElleVo.Common.Time;
    using ElleVo.Common.ViewModel;
    using ElleVo.DatabaseConnection.Models;
    using ElleVo.DataArchive.DataAccess;
    using ElleVo.DataArchive.DataModels;
    using ElleVo.DataArchive.Models;
    using ElleVo.Framework;
    using Microsoft.Win32;
    using System;
    using System.Collections.Generic;
    using System.Data.Entity;
    using System.IO;
    using System.Linq;
    using System.Text;
    using System.Threading.Tasks;
    using System.Windows.Input;

    internal class ConfigurationHistoryViewModel : ViewModelBase
    {
        private readonly IConnectionProvider connectionProvider;
        /// <summary>
        /// LogToFile and LogToDb read from and write straight into this settings object passed to
        /// the constructor.
        /// </summary>
        private readonly ConfigurationChangeLogSettings logSettings;
        private DateTime queryStartUtc;
        private DateTime queryEndUtc;
        private bool showQueryResults;
        private RelayCommand exportDataCommand;

        public ConfigurationHistoryViewModel(IConnectionProvider connectionProvider, ConfigurationChangeLogSettings logSettings)
        {
            this.connectionProvider = connectionProvider;
            this.logSettings = logSettings;
            this.QueryResults = new AddRangeObservableCollection<ConfigurationChangeQueryResult>();
            this.Initialize();
        }

        public bool LogToFile
        {
            get
            {
                return this.logSettings.LogToFile;
            }

            set
            {
                if (value == this.logSettings.LogToFile)
                {
                    return;
                }

                this.logSettings.LogToFile = value;
                this.RaisePropertyChanged();
            }
        }

        public bool LogToDb
        {
            get
            {
                return this.logSettings.LogToDb;
            }

            set
            {
                if (value == this.logSettings.LogToDb)
                {
                    return;
                }

                this.logSettings.LogToDb = value;
                this.RaisePropertyChanged();
            }
        }

        public bool ShowQueryResults
        {
            get
            {
                return this.showQueryResults;
            }

            private set
            {
                if (value == this.showQueryResults)
                {
                    return;
                }

                this.showQueryResults = value;
                this.RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Raises the change for QueryStartDisplayTime because the UTC value itself is private and
        /// only the display form is bound.
        /// </summary>
        private DateTime QueryStartUtc
        {
            get => this.queryStartUtc;

            set
            {
                if (value != this.queryStartUtc)
                {
                    this.queryStartUtc = value;
                    this.RaisePropertyChanged("QueryStartDisplayTime");
                }
            }
        }

        /// <summary>
        /// The getter converts UTC to the display kind. The setter treats the incoming value as
        /// that kind and converts it to UTC, writing the field directly, so it raises no
        /// notification itself.
        /// </summary>
        public DateTime QueryStartDisplayTime
        {
            get => DateTimePreferences.ToDisplayKind(this.queryStartUtc);

            set => this.queryStartUtc = DateTime.SpecifyKind(value, DateTimePreferences.DateTimeKindDisplay).ToUniversalTime();
        }

        private DateTime QueryEndUtc
        {
            get => this.queryEndUtc;

            set
            {
                if (value != this.queryEndUtc)
                {
                    this.queryEndUtc = value;
                    this.RaisePropertyChanged("QueryEndDisplayTime");
                }
            }
        }

        public DateTime QueryEndDisplayTime
        {
            get => DateTimePreferences.ToDisplayKind(this.queryEndUtc);

            set => this.queryEndUtc = DateTime.SpecifyKind(value, DateTimePreferences.DateTimeKindDisplay).ToUniversalTime();
        }

        /// <summary>
        /// A new command object is created on every read of this property.
        /// </summary>
        public ICommand RunQueryCommand => new AsyncDelegateCommand(this.RunQuery);

        public AddRangeObservableCollection<ConfigurationChangeQueryResult> QueryResults { get; private set; }

        public ICommand CloseQueryResultsCommand => new DelegateCommand(this.CloseQueryResults);

        /// <summary>
        /// MaxValue and MinValue are sentinels so the first file's time replaces both; files at
        /// 10:00 and 12:00 give a 10:00 to 12:00 range. With no files, or LogToDb off, the range
        /// stays start-after-end and a query matches nothing.
        /// </summary>
        private void Initialize()
        {
            this.QueryStartUtc = DateTime.MaxValue;
            this.QueryEndUtc = DateTime.MinValue;

            if (this.logSettings.LogToDb)
            {
                using (var projectContext = ProjectContext.Create(this.connectionProvider, Config.ProjectName))
                {
                    foreach (var f in projectContext.ConfigurationFiles)
                    {
                        // Marking the value as UTC matters for the later display-kind conversion;
                        // the comparisons below ignore Kind.
                        var time = DateTime.SpecifyKind(f.UtcTime, DateTimeKind.Utc);
                        if (time < this.QueryStartUtc)
                        {
                            this.QueryStartUtc = time;
                        }

                        if (time > this.QueryEndUtc)
                        {
                            this.QueryEndUtc = time;
                        }
                    }
                }
            }
        }

        private void CloseQueryResults()
        {
            this.ShowQueryResults = false;
        }

        private async Task RunQuery()
        {
            // Cleared first so a rerun replaces the previous results rather than appending to
            // them.
            this.QueryResults.Clear();
            using (var projectContext = ProjectContext.Create(this.connectionProvider, Config.ProjectName))
            {
                // The range is inclusive at both ends.
                var matchingFiles = await projectContext.ConfigurationFiles.Where(c => c.UtcTime >= this.QueryStartUtc && c.UtcTime <= this.QueryEndUtc).ToListAsync();
                foreach (var configurationFile in matchingFiles)
                {
                    // One change-log query runs per matching configuration file.
                    var changeLogItems = await projectContext.ConfigurationChangeLog.Where(l =>
                        l.ConfigurationFileId == configurationFile.Id).ToListAsync();

                    // A missing station gives an empty station name rather than failing.
                    var station = projectContext.Stations.FirstOrDefault(s => s.Id == configurationFile.StationId);
                    var stationName = station == null ? string.Empty : station.Name;

                    var list = new List<ConfigurationChangeQueryResult>();
                    foreach (var c in changeLogItems)
                    {
	                    // Each change becomes one row stamped with its file's user and time.
	                    list.Add(new ConfigurationChangeQueryResult(configurationFile.UserId, stationName, c.Change, configurationFile.UtcTime.ToDateTimeFromDbValue()));
                    }

                    // Rows are added one file at a time, so the collection grows in batches.
                    this.QueryResults.AddRange(list);
                }
            }

            // Reached only if every query succeeded; an exception leaves the panel hidden.
            this.ShowQueryResults = true;
        }

        /// <summary>
        /// Built once on first read and cached; it can execute only when there are results.
        /// </summary>
        public ICommand ExportDataCommand
        {
            get
            {
                if (this.exportDataCommand == null)
                {
                    this.exportDataCommand = new RelayCommand((param) =>
                    {
                        this.ExportData();
                    }, (param) =>
                    {
                        return this.CanExportData();
                    });
                }

                return this.exportDataCommand;
            }
        }

        private void ExportData()
        {
            var dlg = new SaveFileDialog();
            dlg.Filter = "Comma Separated Values (*.csv)|*.csv|Tab Separated Values (*.tsv)|*.tsv";
            dlg.AddExtension = true;
            if (dlg.ShowDialog().GetValueOrDefault())
            {
                if (dlg.FileName != null)
                {
                    // FilterIndex is 1-based: 1 (csv) selects a comma, and any other index selects
                    // a tab.
                    var separator = dlg.FilterIndex == 1 ? "," : "\t";

                    var data = new List<string>();
                    foreach (var queryResult in this.QueryResults)
                    {
                        var result = new StringBuilder();
                        // Column order is station, user, UTC time, display time, change.
                        result.Append(queryResult.Station + separator);
                        result.Append(queryResult.UserId + separator);
                        result.Append(queryResult.UtcTime.ToString() + separator);
                        result.Append(queryResult.DisplayTime + separator);
                        result.Append(queryResult.Change);
                        data.Add(result.ToString());
                    }

                    this.ExportCsv(data, dlg.FileName);
                }
            }
        }

        public bool CanExportData()
        {
            return this.QueryResults.Any();
        }

        /// <summary>
        /// Returns before the write finishes. WriteAllLines replaces any existing file, and errors
        /// are shown through MessageBox.Show instead of being thrown to the caller.
        /// </summary>
        public void ExportCsv(List<string> data, string fileName)
        {
            Task.Run(() =>
            {
                try
                {
                    File.WriteAllLines(fileName, data);
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message);
                }
            });
        }
    }

    /// <summary>
    /// Immutable result row; DisplayTime is recomputed from UtcTime on each read.
    /// </summary>
    public class ConfigurationChangeQueryResult
    {
        public ConfigurationChangeQueryResult(string userId, string station, string change, DateTime utcTime)
        {
            this.UserId = userId;
            this.Station = station;
            this.Change = change;
            this.UtcTime = utcTime;
        }

        public string UserId { get; private set; }

        public string Station { get; private set; }

        public DateTime UtcTime { get; private set; }

        public string DisplayTime => UtcTime.ToUserString();

        public string Change { get; private set; }
    }
}
