// Stand-in for Microsoft.WindowsAPICodePack: the outcome of a common file dialog.
namespace Microsoft.WindowsAPICodePack.Dialogs
{
    /// <summary>How a common file dialog was closed.</summary>
    public enum CommonFileDialogResult
    {
        Ok = 1,
        Cancel = 2
    }
}
