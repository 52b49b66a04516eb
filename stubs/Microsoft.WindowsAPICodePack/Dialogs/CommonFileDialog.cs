// Stand-in for Microsoft.WindowsAPICodePack: the common base of the open and save dialogs, handing on to the .NET Framework dialogs.
using System.Collections.ObjectModel;
using Microsoft.WindowsAPICodePack.Shell;

namespace Microsoft.WindowsAPICodePack.Dialogs
{
    /// <summary>
    /// Holds the options that the callers set and shows a .NET Framework file dialog
    /// (Microsoft.Win32.OpenFileDialog / SaveFileDialog, or System.Windows.Forms.FolderBrowserDialog)
    /// owned by the application's active window.
    /// </summary>
    public abstract class CommonFileDialog
    {
        protected CommonFileDialog()
        {
            Filters = new Collection<CommonFileDialogFilter>();
            EnsureValidNames = true;
            EnsurePathExists = true;
            ShowPlacesList = true;
            AddToMostRecentlyUsedList = true;
        }

        public string Title { get; set; }

        /// <summary>The folder shown first; wins over <see cref="DefaultDirectory"/>.</summary>
        public string InitialDirectory { get; set; }

        /// <summary>The folder shown when no <see cref="InitialDirectory"/> is given.</summary>
        public string DefaultDirectory { get; set; }

        public bool AddToMostRecentlyUsedList { get; set; }

        public bool EnsureFileExists { get; set; }

        public bool EnsurePathExists { get; set; }

        public bool EnsureReadOnly { get; set; }

        public bool EnsureValidNames { get; set; }

        /// <summary>The .NET Framework dialogs always show the places list; kept for the callers.</summary>
        public bool ShowPlacesList { get; set; }

        public Collection<CommonFileDialogFilter> Filters { get; }

        /// <summary>The chosen file or folder; empty until the dialog is closed with OK.</summary>
        public string FileName { get; protected set; } = string.Empty;

        public CommonFileDialogResult ShowDialog()
        {
            string fileName;
            var accepted = Show(DialogOwner.Find(), out fileName);
            if (accepted)
                FileName = fileName ?? string.Empty;

            return accepted ? CommonFileDialogResult.Ok : CommonFileDialogResult.Cancel;
        }

        /// <summary>The folder to start in: InitialDirectory, else DefaultDirectory, else none.</summary>
        protected string StartDirectory =>
            !string.IsNullOrEmpty(InitialDirectory) ? InitialDirectory : DefaultDirectory ?? string.Empty;

        protected string FilterString => CommonFileDialogFilter.ToFilterString(Filters);

        protected abstract bool Show(System.Windows.Window owner, out string fileName);
    }
}
