/*
 * Shows the archive's live state as a set of child text entries that a background loop refreshes
 * every two seconds. The constructor creates the entries and starts the loop. The archive service
 * is attached afterwards through WithArchiveDatabaseService. On each tick, UpdateData shows either
 * real values or "--" placeholders, depending on whether a recording service is present. OnCleanup
 * cancels the token, which ends the loop.
 */
using ElleVo.Common.Time;
using ElleVo.DataArchive.Interfaces;

namespace ElleVo.DataArchive.Models
{
    using System;
    using System.Threading;
    using System.Threading.Tasks;
    using BigTextView.Models;
    using Common.Extensions;
    using Common.Helpers;
    using DataArchive.DataAccess;

    internal class ArchiveDatabaseServiceTextItem : TextItem
    {
        private readonly CancellationTokenSource cancellationTokenSource;
        /// <summary>
        /// Handle to the refresh loop started in the constructor.
        /// </summary>
        private readonly Task periodicTask;
        /// <summary>
        /// Stays null until WithArchiveDatabaseService is called, and is read again on every tick,
        /// so a service set later is picked up by the next update.
        /// </summary>
        private IArchiveDatabaseService archiveDatabaseService;
        private static readonly Guid UniqueId = new Guid("5A4134E9-5F1E-48CC-A0DB-3F0D77494F5D");
        private readonly TextItem<string> databaseNameText;
        private readonly TextItem<string> databaseMaximumSizeText;
        private readonly TextItem<string> databaseSizeText;
        private readonly TextItem<string> availableDiskSpaceText;
        private readonly TextItem<string> sessionNameText;
        private readonly TextItem<bool> recordingActiveText;
        private readonly TextItem<string> lastWriteTimeText;

        public ArchiveDatabaseServiceTextItem()
            : base(new UniqueName(UniqueId, "Data Archive"))
        {
            this.databaseNameText = this.CreateAndAddChild<string>(o => o, "DatabaseName", "Database name");
            this.databaseMaximumSizeText = this.CreateAndAddChild<string>(o => o, "DatabaseMaximumSize", "Database maximum size");
            this.databaseSizeText = this.CreateAndAddChild<string>(o => o, "DatabaseSize", "Database size");
            this.availableDiskSpaceText = this.CreateAndAddChild<string>(o => o, "AvailableDiskSpace", "Available diskspace");
            this.sessionNameText = this.CreateAndAddChild<string>(o => o, "SessionName", "Session name");
            // This is the only non-string entry, so its formatter turns the flag into text with
            // ToString.
            this.recordingActiveText = this.CreateAndAddChild<bool>(o => o.ToString(), "RecordingActive", "Recording active");
            this.lastWriteTimeText = this.CreateAndAddChild<string>(o => o, "LastWriteTime", "Last write time");
            this.cancellationTokenSource = new CancellationTokenSource();
            // An async method runs synchronously up to its first await, so the first UpdateData
            // happens here, before any service is attached, and fills every entry with
            // placeholders.
            this.periodicTask = this.PeriodicAsync(TimeSpan.FromSeconds(2), this.cancellationTokenSource.Token);
        }

        /// <summary>
        /// Returns this so the call can be chained directly after construction.
        /// </summary>
        public ArchiveDatabaseServiceTextItem WithArchiveDatabaseService(IArchiveDatabaseService databaseService)
        {
            this.archiveDatabaseService = databaseService;
            return this;
        }

        private void UpdateData(TimeSpan systemTime)
        {
            try
            {
                // Live values appear only when DataArchiveService is the concrete
                // DataArchiveService; a null service or any other type falls through to the
                // placeholder branch.
                if (this.archiveDatabaseService?.DataArchiveService is DataArchiveService dataArchiveService)
                {
                    this.recordingActiveText.UpdateData(systemTime, true);
                    this.databaseMaximumSizeText.UpdateData(systemTime, $"{this.archiveDatabaseService.ArchiveConfig.MaxDatabaseSize} MB");
                    // The size is held in megabytes and is converted to bytes before being
                    // formatted as readable text.
                    this.databaseSizeText.UpdateData(systemTime, dataArchiveService.DatabaseSize.ConvertMegabytesToBytes().BytesToString());
                    this.availableDiskSpaceText.UpdateData(systemTime, dataArchiveService.AvailableDiskSpace.ConvertMegabytesToBytes().BytesToString());
                    // Without a current session, the database name, session name and last write
                    // time keep whatever they last showed.
                    if (dataArchiveService.CurrentSession is DataArchiveSession currentSession)
                    {
                        this.databaseNameText.UpdateData(systemTime, currentSession.DatabaseName);
                        this.sessionNameText.UpdateData(systemTime, currentSession.SessionName);
                        this.lastWriteTimeText.UpdateData(systemTime, currentSession.Session.UtcEndTime.ToDateTimeUserString());
                    }
                }
                else
                {
                    this.recordingActiveText.UpdateData(systemTime, false);
                    this.databaseMaximumSizeText.UpdateData(systemTime, "--");
                    this.databaseSizeText.UpdateData(systemTime, "--");
                    this.availableDiskSpaceText.UpdateData(systemTime, "--");
                    this.databaseNameText.UpdateData(systemTime, "--");
                    this.sessionNameText.UpdateData(systemTime, "--");
                    this.lastWriteTimeText.UpdateData(systemTime, "--");
                }
            }
            catch (Exception)
            {
            }
        }

        private async Task PeriodicAsync(TimeSpan interval, CancellationToken cancellationToken)
        {
            while (true)
            {
                try
                { 
                    this.UpdateData(TimeController.SystemNow);

                    // When the token is cancelled, the delay throws TaskCanceledException, which
                    // the handler below turns into leaving the loop.
                    await Task.Delay(interval, cancellationToken);

                }
                // The task has been canceled
                catch (TaskCanceledException)
                {
                    break;
                }
                // We don't need this text updated so stop.
                catch (Exception)
                {
                    break;
                }
            }
        }
        
        /// <inheritdoc />
        protected override void OnCleanup()
        {
            // Stops the two-second refresh loop before the base class cleans up its children.
            this.cancellationTokenSource?.Cancel();

            base.OnCleanup();
        }
    }
}
