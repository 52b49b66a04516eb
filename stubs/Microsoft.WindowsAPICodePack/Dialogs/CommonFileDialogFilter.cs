// Stand-in for Microsoft.WindowsAPICodePack: one file type filter of a common file dialog.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.WindowsAPICodePack.Dialogs
{
    /// <summary>
    /// A display name and a list of extensions ("*.4di", "4di", "*.a;*.b" or "a,b"), turned into
    /// one "Name (*.a;*.b)|*.a;*.b" entry of a .NET file dialog filter.
    /// </summary>
    public class CommonFileDialogFilter
    {
        private readonly List<string> extensions = new List<string>();

        public CommonFileDialogFilter(string displayName, string extensionList)
        {
            DisplayName = displayName ?? string.Empty;

            if (!string.IsNullOrWhiteSpace(extensionList))
            {
                foreach (var part in extensionList.Split(new[] { ',', ';' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    var extension = part.Trim();
                    if (extension.Length == 0)
                        continue;

                    if (!extension.StartsWith("*", StringComparison.Ordinal))
                        extension = extension.StartsWith(".", StringComparison.Ordinal) ? "*" + extension : "*." + extension;

                    extensions.Add(extension);
                }
            }
        }

        public string DisplayName { get; }

        /// <summary>The filter entry in the form Microsoft.Win32.FileDialog.Filter expects.</summary>
        internal string ToFilterString()
        {
            var pattern = extensions.Count > 0 ? string.Join(";", extensions) : "*.*";
            var label = DisplayName.Length > 0 ? DisplayName : pattern;
            return $"{label} ({pattern})|{pattern}";
        }

        internal static string ToFilterString(IEnumerable<CommonFileDialogFilter> filters)
        {
            return string.Join("|", filters.Where(f => f != null).Select(f => f.ToFilterString()));
        }
    }
}
