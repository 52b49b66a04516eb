/*
 * Builds one DbSelection for each database the query can use, ticked when the query already
 * selects it, and lets the user tick all, none or single ones. Ok and Cancel close the dialog with
 * true or false. Nothing here applies the ticks to the query; they stay in DbSelections for
 * whoever opened the dialog.
 */
using System.Linq;
using Caliburn.Micro;
using ElleVo.DataArchive.DataModels;
using ElleVo.Framework;

namespace ElleVo.DataArchive.Query.ViewModels
{
    /// <summary>
    /// Picks the archive databases that a query reads: one check box for each available database,
    /// ticked for those selected now.
    /// </summary>
    internal class SelectDbsViewModel : Screen
    {
        public SelectDbsViewModel(DataQueryViewModel dataQuery)
        {
            DisplayName = "Select Databases";
            // A database starts ticked only when Contains finds it in SelectedDatabases, that is,
            // when that collection holds an equal object.
            DbSelections = new BindableCollection<DbSelection>(
                dataQuery.AvailableDatabases.Select(db => new DbSelection(db, dataQuery.SelectedDatabases.Contains(db))));
        }

        public BindableCollection<DbSelection> DbSelections { get; }

        public void SelectAll()
        {
            // Each setter raises its own change notice, so every check box updates.
            foreach (var item in DbSelections)
                item.IsUsed = true;
        }

        public void SelectNone()
        {
            foreach (var item in DbSelections)
                item.IsUsed = false;
        }

        public void Ok()
        {
            TryClose(true);
        }

        public void Cancel()
        {
            TryClose(false);
        }
    }

    /// <summary>A database and whether the query uses it.</summary>
    internal class DbSelection : PropertyChangedBase
    {
        /// <summary>
        /// Set directly in the constructor, so no change notice is raised for the starting value.
        /// </summary>
        private bool isUsed;

        public DbSelection(ArchiveDatabase archiveDb, bool isUsed)
        {
            ArchiveDb = archiveDb;
            this.isUsed = isUsed;
        }

        public ArchiveDatabase ArchiveDb { get; }

        public string Name => ArchiveDb.Name;

        public string DatabaseName => ArchiveDb.DatabaseName;

        public bool IsUsed
        {
            get => isUsed;
            set
            {
                isUsed = value;
                NotifyOfPropertyChange(nameof(IsUsed));
            }
        }
    }
}
