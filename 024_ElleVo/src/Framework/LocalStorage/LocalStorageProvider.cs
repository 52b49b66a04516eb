using System;
using System.ComponentModel.Composition;
using System.IO;

namespace ElleVo.Framework.LocalStorage
{
    /// <summary>
    /// Exported through MEF; the application store is the file LocalStorage.json in the user's
    /// local application data folder for NavView.
    /// </summary>
    [Export(typeof(ILocalStorageProvider))]
    public class LocalStorageProvider : ILocalStorageProvider
    {
        public LocalStorageProvider()
        {
            var folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "NavView");
            ApplicationLocalStorage = new LocalStorage(Path.Combine(folder, "LocalStorage.json"));
        }

        public LocalStorage ApplicationLocalStorage { get; }
    }
}
