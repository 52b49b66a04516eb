// Stand-in for HelixToolkit.Wpf: picks the model exporter for a file name by its extension.
using System;
using System.IO;

namespace HelixToolkit.Wpf
{
    public static class Exporters
    {
        /// <summary>An exporter for the file name's extension (.obj); other extensions are not supported.</summary>
        public static IExporter Create(string path)
        {
            if (path == null)
            {
                return null;
            }

            switch (Path.GetExtension(path).ToLowerInvariant())
            {
                case ".obj":
                    return new ObjExporter();
                default:
                    throw new InvalidOperationException("File format not supported.");
            }
        }
    }
}
