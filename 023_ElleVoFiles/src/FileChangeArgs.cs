/*
 * Groups the files added, updated and removed in one change as read-only views; the lists are
 * stored by reference, not copied.
 */
using System.Collections.Generic;

namespace ElleVo.Files
{
    internal class FileChangeArgs
    {
        public FileChangeArgs(List<File> added, List<File> updated, List<File> removed)
        {
            Added = added;
            Updated = updated;
            Removed = removed;
        }

        public IReadOnlyList<File> Added { get; }
        public IReadOnlyList<File> Updated { get; }
        public IReadOnlyList<File> Removed { get; }
    }
}
