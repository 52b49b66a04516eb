/*
 * Holds display data for one archive database. Its identity (database handle, connection string,
 * name and description) is fixed in the constructor. Four text values (size, data start time, data
 * end time and state) can be replaced later and raise change notifications so bound views refresh.
 * All values are strings, so formatting is left to whoever creates the object.
 */
namespace ElleVo.DataArchive.ViewModels
{
    using ElleVo.Common.ViewModel;
    using ElleVo.DataArchive.DataModels;

    internal class ArchiveDatabaseViewModel : ViewModelBase
    {
        private string databaseSizeMb;
        private string utcDataStartTime;
        private string utcDataEndTime;
        private string state;

        /// <summary>
        /// Mutable values are written to their backing fields directly, so construction raises no
        /// PropertyChanged events.
        /// </summary>
        public ArchiveDatabaseViewModel(IDatabase archiveDatabase,
            string connectionString, 
            string databaseName, 
            string description, 
            string databaseSizeMb,
            string utcDataStartTime,
            string utcDataEndTime,
            string state)
        {
            this.Database = archiveDatabase;
            this.ConnectionString = connectionString;
            this.DatabaseName = databaseName;
            this.Description = description;
            this.databaseSizeMb = databaseSizeMb;
            this.utcDataStartTime = utcDataStartTime;
            this.utcDataEndTime = utcDataEndTime;
            this.state = state;
        }

        public IDatabase Database { get; }

        public string ConnectionString { get; }

        public string DatabaseName { get; }

        public string Description { get; }

        public string DatabaseSizeMB
        {
            get => this.databaseSizeMb;

            set
            {
                // String equality guard: assigning the same text raises no notification.
                if (value == this.databaseSizeMb)
                {
                    return;
                }

                this.databaseSizeMb = value;
                this.RaisePropertyChanged();
            }
        }

        public string UtcDataStartTime
        {
            get => this.utcDataStartTime;

            set
            {
                // Same guard pattern as DatabaseSizeMB; the value is text, so no time parsing or
                // validation happens here.
                if (value == this.utcDataStartTime)
                {
                    return;
                }

                this.utcDataStartTime = value;
                this.RaisePropertyChanged();
            }
        }

        public string UtcDataEndTime
        {
            get => this.utcDataEndTime;

            set
            {
                if (value == this.utcDataEndTime)
                {
                    return;
                }

                this.utcDataEndTime = value;
                this.RaisePropertyChanged();
            }
        }

        public string State
        {
            get => this.state;

            set
            {
                // Same guard: assigning the same state text raises no notification.
                if (value == this.state)
                {
                    return;
                }

                this.state = value;
                this.RaisePropertyChanged();
            }
        }
    }
}
