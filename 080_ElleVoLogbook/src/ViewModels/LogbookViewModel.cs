/*
 * Shows an Excel workbook from a shared folder in a spreadsheet control docked at the bottom, and
 * keeps it in step with the file on disk. Loading reads the file with retries, hands the workbook
 * to the control on the UI thread and records a SHA-1 digest in loadedHash. Saving backs up the
 * old file, writes the workbook, then rehashes it. A FileSystemWatcher on the file's folder, and
 * each activation, call PromptReload, which compares the disk digest with loadedHash and then
 * reloads, asks or ignores according to Reload. NotifyChanges marks the workbook dirty and arms a
 * timer whose callback saves once edits pause.
 */
using Caliburn.Micro;
using ElleVo.Common;
using ElleVo.Common.Commands;
using ElleVo.Common.Extensions;
using ElleVo.Common.Helpers;
using ElleVo.Framework;
using ElleVo.Framework.Services;
using ElleVo.Logbook.Views;
using Infragistics.Controls.Grids;
using Infragistics.Documents.Excel;
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using System.Xml.Linq;
using MessageBox = ElleVo.Framework.MessageBox;
using MessageBoxButton = ElleVo.Framework.MessageBoxButton;
using MessageBoxImage = ElleVo.Framework.MessageBoxImage;
using MessageBoxResult = ElleVo.Framework.MessageBoxResult;

namespace ElleVo.Logbook.ViewModels
{
    internal class LogbookViewModel : Tool
    {
        private string defaultFilesDirectory = Path.Combine(Config.SharedSyncFolder, "Logbook");
        private string backupDirectory = Path.Combine(Config.SharedDataProjectFolder, "LogbookBackup");
        /// <summary>
        /// Watches the whole folder of FilePath; OnFileChanged narrows its events down to that one
        /// file.
        /// </summary>
        private FileSystemWatcher watcher;

        private string filePath;
        private bool autoSave;
        private ReloadMethod reload;
        private bool isReadOnly;

        private Timer autoSaveTimer;

        /// <summary>
        /// Set only when the attached view is a LogbookView; while it is null, every load returns
        /// early.
        /// </summary>
        private XamSpreadsheet xamSpreadsheet;
        /// <summary>
        /// SHA-1 of the bytes last loaded or saved; a null or empty value makes PromptReload load
        /// without asking.
        /// </summary>
        private string loadedHash;
        /// <summary>
        /// Set by NotifyChanges and cleared after a load or save; autosave writes only while it is
        /// true.
        /// </summary>
        private bool workbookdirty;
        private RelayCommand loadCommand;
        private RelayCommand saveCommand;
        private RelayCommand saveAsCommand;

        public LogbookViewModel()
        {
            DisplayName = "Logbook";

            Reload = ReloadMethod.Prompt;

            ReloadMethods = new BindableCollection<ReloadMethod>();
            ReloadMethods.Add(ReloadMethod.Prompt);
            ReloadMethods.Add(ReloadMethod.Auto);
            ReloadMethods.Add(ReloadMethod.Ignore);

            // CreateDirectory does nothing when the folder exists, so both paths are present
            // before the open dialog or a backup uses them.
            System.IO.Directory.CreateDirectory(backupDirectory);
            System.IO.Directory.CreateDirectory(defaultFilesDirectory);

            // filePath starts null, so this passes the equality check: SetupFileWatcher gets an
            // empty path and creates no watcher, and FileName becomes an empty string.
            FilePath = string.Empty;

            // Due time and period of -1 leave the timer stopped until NotifyChanges arms it; the
            // callback runs on a thread-pool thread.
            autoSaveTimer = new Timer(o =>
            {
                DoAutoSave();
            }, null, -1, -1);
        }

        protected override void OnActivate()
        {
            base.OnActivate();

            // xamSpreadsheet exists only after the view is attached, so later activations re-check
            // the file for outside edits while the first relies on OnViewAttached.
            if (xamSpreadsheet != null)
            {
                PromptReload();
            }
        }

        protected override void OnDeactivate(bool close)
        {
            base.OnDeactivate(close);

            if (close)
            {
                if (watcher != null)
                {
                    watcher.Changed -= OnFileChanged;
                    watcher.Created -= OnFileChanged;
                    watcher.Renamed -= OnFileChanged;
                    watcher.Deleted -= OnFileChanged;
                    watcher.Dispose();
                }

                // The watcher and timer are released only when the tool closes, not on a plain
                // deactivation.
                autoSaveTimer.Dispose();
            }
        }

        private void SetupFileWatcher(string filePath)
        {
            // Detaches the previous watcher first so its events no longer reach this instance.
            if (watcher != null)
            {
                watcher.EnableRaisingEvents = false;
                watcher.Changed -= OnFileChanged;
                watcher.Created -= OnFileChanged;
                watcher.Renamed -= OnFileChanged;
                watcher.Deleted -= OnFileChanged;
            }

            // A watcher is created only for a file that already exists; for a new path, SaveAs
            // calls this again after writing.
            if (!string.IsNullOrEmpty(filePath) && File.Exists(filePath))
            {
                Trace.WriteLine("Setting up log file watcher in the following folder: " + Path.GetDirectoryName(filePath));

                watcher = new FileSystemWatcher
                {
                    Path = Path.GetDirectoryName(filePath),
                    NotifyFilter = NotifyFilters.FileName | NotifyFilters.LastAccess | NotifyFilters.LastWrite | NotifyFilters.Size,
                    Filter = "*.*"
                };

                watcher.EnableRaisingEvents = true;
                watcher.Changed += OnFileChanged;
                watcher.Created += OnFileChanged;
                watcher.Renamed += OnFileChanged;
                watcher.Deleted += OnFileChanged;
            }
        }

        public string FilePath
        {
            get { return filePath; }
            set
            {
                // Assigning the same path is skipped and the watcher is not rebuilt; SaveAs calls
                // SetupFileWatcher itself after writing.
                if (value == filePath)
                    return;

                filePath = value;

                SetupFileWatcher(value);

                NotifyOfPropertyChange(nameof(FilePath));
                NotifyOfPropertyChange(nameof(FileName));
            }
        }

        public string FileName
        {
            get
            {
                // Path.GetFileName can throw on a path with invalid characters, and the
                // placeholder is shown instead; a null FilePath yields null.
                try
                {
                    return Path.GetFileName(FilePath);
                }
                catch
                {
                    return "[Unknown File]";
                }
            }
        }

        public bool AutoSave
        {
            get { return autoSave; }
            set
            {
                if (value == autoSave)
                    return;

                autoSave = value;
                NotifyOfPropertyChange(nameof(AutoSave));
            }
        }

        public ReloadMethod Reload
        {
            get { return reload; }
            set
            {
                if (value == reload)
                    return;

                reload = value;
                NotifyOfPropertyChange(nameof(Reload));
            }
        }

        public bool IsReadOnly
        {
            get { return isReadOnly; }
            set
            {
                if (value == isReadOnly)
                    return;

                isReadOnly = value;
                NotifyOfPropertyChange(nameof(IsReadOnly));
            }
        }

        private void DoAutoSave()
        {
            // Stopping the timer first means one burst of NotifyChanges calls leads to at most one
            // save attempt.
            autoSaveTimer.Change(-1, -1);

            if (!AutoSave)
            {
                return;
            }

            if (IsReadOnly)
            {
                return;
            }

            if (!workbookdirty)
            {
                return;
            }

            try
            {
                // Autosave only overwrites an existing file, so Save normally takes its overwrite
                // branch instead of opening the SaveAs dialog from the timer thread.
                if (string.IsNullOrEmpty(FilePath))
                {
                    return;
                }

                if (!File.Exists(FilePath))
                {
                    return;
                }

                Trace.WriteLine("Logbook autosave: File is different");
                Save();
            }
            catch (Exception e)
            {
                // Exceptions are only traced, since this runs on the timer thread where nothing
                // else catches them.
                Trace.WriteLine("Error in logbook autosave: " + e.Message);
            }
        }

        public BindableCollection<ReloadMethod> ReloadMethods { get; }

        private string GetBackupPath()
        {
            // Example: C:\Sync\Logbook\shift.xlsx becomes shift.bak inside backupDirectory; each
            // save overwrites that single backup.
            return Path.Combine(backupDirectory, Path.GetFileName(Path.ChangeExtension(FilePath, "bak")));
        }

        public void NotifyChanges()
        {
            //We need to Save the workbook after a predetermine time when the state has been changed,
            //otherwise the changes will be lost if the user quits without saving.
            workbookdirty = true;
            // Every call restarts the due time, so the save happens 15 s after the last change;
            // DoAutoSave stops the period again.
            autoSaveTimer.Change(TimeSpan.FromSeconds(15), TimeSpan.FromSeconds(15));
        }

        #region Workbook operations

        protected override void OnViewAttached(object view, object context)
        {
            base.OnViewAttached(view, context);
            // A view of any other type leaves xamSpreadsheet null.
            xamSpreadsheet = (view as LogbookView)?.XamSpreadsheet;

            // Loads a FilePath restored by LoadState now that the control exists; with no path the
            // control is left as it is.
            BuildWorkbook();
        }

        private void BuildWorkbook()
        {
            try
            {
                if (xamSpreadsheet == null)
                {
                    return;
                }

                if (string.IsNullOrEmpty(FilePath))
                {
                    return;
                }

                Load(FilePath);
            }
            catch (Exception e)
            {
                // Errors are only traced, so attaching the view does not fail when the file is
                // unreadable.
                Trace.WriteLine("Error in Building up workbook: " + e.Message);
            }
        }

        private void OnFileChanged(object sender, FileSystemEventArgs e)
        {
            // Compares full paths case-insensitively and drops events for other files in the
            // watched folder; the watcher raises these on a thread-pool thread.
            if (e.FullPath.ToLowerInvariant() == FilePath?.ToLowerInvariant())
            {
                Trace.WriteLine($"Logbook file watcher: {e.FullPath} {e.ChangeType}.");

                PromptReload();
            }
        }

        private void PromptReload()
        {
            try
            {
                //Check if anyone has modified it.
                var fileBytes = GetIdleFile(FilePath);

                // Null means the file could not be opened for about a second, for example while
                // another process writes it or after it was deleted; the next event or activation
                // tries again.
                if (fileBytes == null)
                {
                    return;
                }

                // The file is read before this check, so the retry delay applies even when reloads
                // are off.
                if (Reload == ReloadMethod.Ignore)
                {
                    return;
                }

                //Reload is required or Prompt or Auto
                if (GetDigest(fileBytes) != loadedHash)
                {
                    // Prompt mode example: the file is edited elsewhere and the digests differ, so
                    // the box appears; answering No keeps the old loadedHash, so the next event
                    // asks again. An empty loadedHash means no load or save has set one yet, so
                    // the file loads without asking.
                    if (Reload == ReloadMethod.Auto || string.IsNullOrEmpty(loadedHash))
                    {
                        Load(FilePath);
                    }
                    else
                    {
                        var output = MessageBox.Show("File " + FilePath + " has been changed outside this application. Do you wish to reload?", "Reload", MessageBoxButton.YesNo);

                        if (output == MessageBoxResult.Yes)
                        {
                            Load(FilePath);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure, including a rethrown Load error, switches Reload to Ignore, which
                // stops later automatic reloads until the user picks another method.
                Trace.WriteLine("Error auto-loading logbook file - setting to ignore reloads." + ex.Message);
                Reload = ReloadMethod.Ignore;
            }
        }

        /// <summary>
        /// Opening for reading while sharing only reads fails while another process is writing. It tries up to
        /// maxAttempts + 1 times, 100 ms apart (about 1 s for the default 10), and returns null if
        /// every try fails.
        /// </summary>
        private static byte[] GetIdleFile(string path, int maxAttempts = 10)
        {
            int attempt = 0;
            while (attempt <= maxAttempts)
            {
                try
                {
                    using (var s = File.Open(path, FileMode.Open, FileAccess.Read, FileShare.Read))
                    {
                        using (MemoryStream ms = new MemoryStream())
                        {
                            s.CopyTo(ms);
                            ms.Seek(0, SeekOrigin.Begin);
                            return ms.ToArray();
                        }
                    }
                }
                catch
                {
                    // Every exception counts as a busy file, so a missing path also waits through
                    // all retries.
                    attempt++;
                    System.Threading.Thread.Sleep(100);
                }
            }

            return null;
        }

        public byte[] GetData(string path)
        {
            // Unlike GetIdleFile, this opens the file once with no retry and lets IO exceptions
            // reach the caller.
            using (var s = File.OpenRead(path))
            {
                using (MemoryStream ms = new MemoryStream())
                {
                    s.CopyTo(ms);
                    ms.Seek(0, SeekOrigin.Begin);

                    return ms.ToArray();
                }
            }
        }

        public string GetDigest(byte[] bytes)
        {
            // Digests are compared as strings against loadedHash, so both sides come from
            // FileHelpers.GetSha1Hash.
            return FileHelpers.GetSha1Hash(bytes);
        }

        public string GetDigest(string path)
        {
            var bytes = GetData(path);

            return FileHelpers.GetSha1Hash(bytes);
        }

        /// <summary>
        /// Rehashes the file as written; Save and SaveAs store this so the watcher event caused by
        /// their own write finds equal digests and neither prompts nor reloads.
        /// </summary>
        public string GetDigest()
        {
            return GetDigest(FilePath);
        }

        private void Load(string filePath)
        {
            // When GetIdleFile gives up it returns null, and unless xamSpreadsheet is null the
            // MemoryStream constructor then throws ArgumentNullException, which Load(byte[])
            // traces and rethrows.
            var bytes = GetIdleFile(filePath);
            Load(bytes);
        }

        private void Load(byte[] bytes)
        {
            try
            {
                if (xamSpreadsheet == null)
                {
                    return;
                }

                using (MemoryStream ms = new MemoryStream(bytes))
                {
                    // Parsing runs on the calling thread, which may be the watcher's thread; only
                    // the assignment below is marshalled.
                    Workbook loadedWorkbook = Workbook.Load(ms);
                    //In order for the UI to update within xamSpreadsheet, the reassignment of the workbook has to be done on the main UI thread
                    Application.Current.Dispatcher.Invoke(() => xamSpreadsheet.Workbook = loadedWorkbook); //Assigning done here
                    // The hash comes from the exact bytes parsed and is stored only after the
                    // assignment succeeded.
                    loadedHash = GetDigest(bytes);
                }
            }
            catch (System.Exception)
            {
                Trace.WriteLine("Unable to load file");
                // Rethrows so each caller decides: BuildWorkbook traces, PromptReload turns
                // reloads off and the Load command shows a message box.
                throw;
            }
        }

        #endregion

        #region Properties implementation of ITool
        public override PaneLocation PreferredLocation => PaneLocation.Bottom;
        #endregion

        #region File operations

        public ICommand LoadCommand
        {
            get
            {
                // Each command is built on first access and reused afterwards.
                if (loadCommand == null)
                    loadCommand = new RelayCommand(param => Load(), param => CanLoad());

                return loadCommand;
            }
        }

        /// <summary>
        /// Sets FilePath after loading so the watcher points at the chosen file only once it has loaded.
        /// </summary>
        private void Load()
        {
            try
            {
                string filename = FileHelpers.GetOpenFileName("Excel Spreadsheet Files (*.xls, *.xlsx)|*.xls;*.xlsx", "Open File", defaultFilesDirectory);

                if (!string.IsNullOrEmpty(filename))
                {
                    // If this throws, FilePath and workbookdirty keep their old values and the
                    // error is shown below.
                    Load(filename);

                    FilePath = filename;
                    // Clears pending autosave work; an armed timer still fires, but DoAutoSave
                    // returns while the workbook is clean.
                    workbookdirty = false;
                }
            }
            catch (System.Exception ex)
            {
                MessageBox.Show("Error loading file: " + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        public bool CanLoad()
        {
            return true;
        }

        public ICommand SaveCommand
        {
            get
            {
                if (saveCommand == null)
                    saveCommand = new RelayCommand(param => Save(), param => CanSave());

                return saveCommand;
            }
        }

        private void Save()
        {
            try
            {
                // A missing path, folder or file turns Save into SaveAs. Save can run on the
                // autosave timer thread, which is why the workbook write below goes through the UI
                // dispatcher.
                if (string.IsNullOrEmpty(FilePath) || !System.IO.Directory.Exists(Path.GetDirectoryName(FilePath)) || !System.IO.File.Exists(FilePath))
                {
                    SaveAs();
                    return;
                }

                //Backup file
                File.Copy(FilePath, GetBackupPath(), true);

                //Save and Overwrite the path
                Application.Current.Dispatcher.Invoke(() => xamSpreadsheet.Workbook.Save(FilePath));

                //Workbook is not dirty
                workbookdirty = false;
                loadedHash = GetDigest();
            }
            catch (Exception e)
            {
                Trace.WriteLine("Error saving logbook file" + e.Message);
                MessageBox.Show("Error saving excel file: " + e.Message);
            }
        }

        public bool CanSave()
        {
            // Both saving commands require Security.IsUser and a writable state, while autosave
            // checks only IsReadOnly.
            return Security.IsUser && !IsReadOnly;
        }

        public ICommand SaveAsCommand
        {
            get
            {
                if (saveAsCommand == null)
                    saveAsCommand = new RelayCommand(param => SaveAs(), param => CanSaveAs());

                return saveAsCommand;
            }
        }

        private void SaveAs()
        {
            try
            {
                // An empty result leaves the path, watcher and workbook unchanged.
                string filename = FileHelpers.GetSaveFileName("Excel Spreadsheet Files (*.xls, *.xlsx)|*.xls;*.xlsx", null, "Save File");

                if (!string.IsNullOrEmpty(filename))
                {
                    // FilePath is set before the file exists, so its setter creates no watcher;
                    // the explicit call after writing sets it up, and also rebuilds it when the
                    // same path was chosen again.
                    FilePath = filename;
                    xamSpreadsheet.Workbook.Save(filename);
                    SetupFileWatcher(filename);
                    workbookdirty = false;
                    loadedHash = GetDigest();
                }
            }
            catch (Exception e)
            {
                Trace.WriteLine("Error saving logbook file" + e.Message);
                MessageBox.Show("Error saving excel file: " + e.Message, "Error", MessageBoxButton.OK);
            }
        }

        public bool CanSaveAs()
        {
            return Security.IsUser && !IsReadOnly;
        }

        #endregion

        #region Save and Load State

        public override XElement SaveState(XName name)
        {
            // RelativePath stores FilePath exactly as set, whether absolute or not.
            XElement xel = new XElement(name, new XElement("Id", Id));
            xel.Add(new XElement("RelativePath", FilePath));
            xel.Add(new XElement("ReloadMethod", Reload));
            xel.Add(new XElement("IsReadOnly", IsReadOnly));
            return xel;
        }

        public override void LoadState(XElement element)
        {
            if (element == null)
            {
                return;
            }

            // A missing Id element keeps the current id.
            id = (Guid?)element.Element("Id") ?? id;

            Reload = element.GetElementValue<ReloadMethod>("ReloadMethod");
            // Setting FilePath here sets up the watcher if the file exists; the workbook itself
            // loads once the view is attached.
            FilePath = (string)element.Element("RelativePath") ?? string.Empty;
            // A missing IsReadOnly element restores the tool read-only, although a new instance
            // starts writable.
            IsReadOnly = (bool?)element.Element("IsReadOnly") ?? true;
        }

        #endregion Save and Load State
    }
}
