using System.Windows;
using System.Windows.Interop;

namespace ElleVo.Framework.Services
{
    /// <summary>
    /// Keeps a window's placement across runs: saved as xml in isolated storage under a key, and
    /// restored from there.
    /// </summary>
    public static class WindowPlacementExtensions
    {
        /// <summary>
        /// Saves the window's current placement under the key. Call it while the window still has
        /// its handle, e.g. from Closing.
        /// </summary>
        public static void SavePlacement(this Window window, string key)
        {
            var handle = new WindowInteropHelper(window).Handle;
            IsolatedStorage.SaveToIsolatedStorage(GetFileName(key), WindowPlacement.GetPlacement(handle));
        }

        /// <summary>
        /// Restores the placement saved under the key; with none saved the window keeps its own.
        /// Call it once the window has its handle and before it is shown (SourceInitialized).
        /// </summary>
        public static void RestorePlacement(this Window window, string key)
        {
            var handle = new WindowInteropHelper(window).Handle;
            WindowPlacement.SetPlacement(handle, IsolatedStorage.ReadFromIsolatedStorage(GetFileName(key)));
        }

        private static string GetFileName(string key)
        {
            return key + ".placement.xml";
        }
    }
}
