// Stand-in for Microsoft.WindowsAPICodePack: the save file dialog.
namespace Microsoft.WindowsAPICodePack.Dialogs
{
    /// <summary>Picks a file name to save to with Microsoft.Win32.SaveFileDialog.</summary>
    public class CommonSaveFileDialog : CommonFileDialog
    {
        protected override bool Show(System.Windows.Window owner, out string fileName)
        {
            fileName = null;
            // EnsureFileExists is not handed on: a save dialog names the file that is about to be
            // written, which need not exist yet.
            var dialog = new Microsoft.Win32.SaveFileDialog
            {
                Title = Title ?? string.Empty,
                CheckPathExists = EnsurePathExists,
                ValidateNames = EnsureValidNames,
                InitialDirectory = StartDirectory,
                Filter = FilterString,
                AddExtension = true,
                OverwritePrompt = true
            };

            var result = owner != null ? dialog.ShowDialog(owner) : dialog.ShowDialog();
            if (result != true)
                return false;

            fileName = dialog.FileName;
            return true;
        }
    }
}
