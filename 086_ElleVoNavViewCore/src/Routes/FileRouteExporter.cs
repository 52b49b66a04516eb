using System;
using System.Collections.Generic;
using System.IO;

namespace ElleVo.NavViewCore.Routes
{
    /// <summary>
    /// File Route Exporter
    /// </summary>
    public class FileRouteExporter : IRouteExporter, IDisposable
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="targetFileName">File to export into</param>
        public FileRouteExporter(string targetFileName)
        {
            // The file is opened, and created or overwritten, when the exporter is constructed, so
            // it exists even if Export is never called.
            sw = new StreamWriter(targetFileName);
        }

        private StreamWriter sw { get; set; }

        /// <summary>
        /// Exports a Route to a file
        /// </summary>
        /// <param name="route">Route Interface</param>
        /// <param name="nodes">Nodes to export</param>
        /// <param name="routeFormatter">Export Formatter</param>
        public void Export(IRoute route, IList<ExportNode> nodes, IRouteFormatter routeFormatter)
        {
            //header
            string header = routeFormatter.FormatHeader(route, nodes);
            // A formatter may return an empty header or footer, and then no blank line is written
            // for it.
            if (!string.IsNullOrEmpty(header))
            {
                sw.WriteLine(header);
            }

            // Waypoint ids start at one and follow list order, matching the NoOfWp count in the
            // header.
            int index = 1;
            //nodes
            foreach (var node in nodes)
            {
                //node
                sw.WriteLine(routeFormatter.FormatNode(node, index));
                index++;
            }

            //footer
            string footer = routeFormatter.FormatFooter(route);
            if (!string.IsNullOrEmpty(footer))
            {
                sw.WriteLine(footer);
            }
        }

        /// <summary>
        /// Dispose - closes the StreamWriter
        /// </summary>
        public void Dispose()
        {
            // Closing flushes buffered lines to disk; without Dispose the end of the file may be
            // lost.
            if (sw != null)
            {
                sw.Close();
                sw.Dispose();
            }
        }
    }
}
