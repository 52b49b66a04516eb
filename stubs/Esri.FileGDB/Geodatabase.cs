// Stand-in for Esri.FileGDB: Geodatabase, an open file geodatabase. The native File Geodatabase API is not available here, so Open always fails.
using System;

namespace Esri.FileGDB
{
    public sealed class Geodatabase : IDisposable
    {
        internal const string NotAvailable =
            "Esri File Geodatabase support is not available in this build (the native File Geodatabase API is not installed).";

        private Geodatabase()
        {
        }

        /// <summary>
        /// Always throws NotSupportedException: there is no File Geodatabase engine here.
        /// </summary>
        public static Geodatabase Open(string path)
        {
            throw new NotSupportedException(NotAvailable + " Cannot open '" + path + "'.");
        }

        /// <summary>
        /// Paths of the child datasets of the given type ("Feature Class", "Feature Dataset", ...).
        /// </summary>
        public string[] GetChildDatasets(string parentPath, string datasetType)
        {
            throw new NotSupportedException(NotAvailable);
        }

        public Table OpenTable(string path)
        {
            throw new NotSupportedException(NotAvailable);
        }

        public void Dispose()
        {
        }
    }
}
