/*
 * Reads and writes whole text files in the current user's isolated storage for this assembly,
 * treating failures as non-fatal.
 */
using System.IO;
using System.IO.IsolatedStorage;

namespace ElleVo.Framework.Services
{
    public static class IsolatedStorage
    {
        public static void SaveToIsolatedStorage(string filename, string content)
        {
            try
            {
                // FileMode.Create replaces any existing file of that name; any exception while
                // saving is swallowed.
                var fileStorage = System.IO.IsolatedStorage.IsolatedStorageFile.GetUserStoreForAssembly();
                using (var stream = new IsolatedStorageFileStream(filename, FileMode.Create, fileStorage))
                {
                    using (var writer = new StreamWriter(stream))
                    {
                        writer.Write(content);
                    }
                }
            }
            catch { }
        }

        public static string ReadFromIsolatedStorage(string filename)
        {
            // Getting the store happens before the try, so a failure there still throws.
            var fileStorage = System.IO.IsolatedStorage.IsolatedStorageFile.GetUserStoreForAssembly();
            try
            {
                // A missing file, or an exception while reading, falls through to an empty string.
                // An empty file gives the same result.
                if (fileStorage.FileExists(filename))
                    using (var stream = new IsolatedStorageFileStream(filename, FileMode.Open, fileStorage))
                    {
                        using (var reader = new StreamReader(stream))
                        {
                            return reader.ReadToEnd();
                        }
                    }
            }
            catch { }
            return string.Empty;
        }
    }
}
