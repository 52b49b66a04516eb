// Stand-in for Microsoft.WindowsAPICodePack: the open file / folder picker dialog.
using Microsoft.WindowsAPICodePack.Shell;

namespace Microsoft.WindowsAPICodePack.Dialogs
{
    /// <summary>
    /// Picks a file with Microsoft.Win32.OpenFileDialog, or a folder with
    /// System.Windows.Forms.FolderBrowserDialog when <see cref="IsFolderPicker"/> is set.
    /// </summary>
    public class CommonOpenFileDialog : CommonFileDialog
    {
        public bool IsFolderPicker { get; set; }

        public bool Multiselect { get; set; }

        /// <summary>The .NET Framework dialogs only offer file system items; kept for the callers.</summary>
        public bool AllowNonFileSystemItems { get; set; }

        protected override bool Show(System.Windows.Window owner, out string fileName)
        {
            return IsFolderPicker ? ShowFolderPicker(owner, out fileName) : ShowFilePicker(owner, out fileName);
        }

        private bool ShowFolderPicker(System.Windows.Window owner, out string fileName)
        {
            fileName = null;
            // Folders come from the WinForms folder browser, which takes no Filters and none of
            // the Ensure options.
            using (var dialog = new System.Windows.Forms.FolderBrowserDialog())
            {
                dialog.Description = Title ?? string.Empty;
                dialog.ShowNewFolderButton = true;
                if (!string.IsNullOrEmpty(StartDirectory))
                    dialog.SelectedPath = StartDirectory;

                var result = owner != null
                    ? dialog.ShowDialog(new DialogOwner(owner))
                    : dialog.ShowDialog();

                if (result != System.Windows.Forms.DialogResult.OK)
                    return false;

                fileName = dialog.SelectedPath;
                return true;
            }
        }

        private bool ShowFilePicker(System.Windows.Window owner, out string fileName)
        {
            fileName = null;
            var dialog = new Microsoft.Win32.OpenFileDialog
            {
                Title = Title ?? string.Empty,
                Multiselect = Multiselect,
                CheckFileExists = EnsureFileExists,
                CheckPathExists = EnsurePathExists,
                ValidateNames = EnsureValidNames,
                ReadOnlyChecked = EnsureReadOnly,
                InitialDirectory = StartDirectory,
                Filter = FilterString
            };

            var result = owner != null ? dialog.ShowDialog(owner) : dialog.ShowDialog();
            if (result != true)
                return false;

            fileName = dialog.FileName;
            return true;
        }
    }
}
