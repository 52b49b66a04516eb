/*
 * Writes one text line per waypoint, using the caller's formatter, and returns how many lines were
 * written.
 */
using ElleVo.Common.Extensions;
using ElleVo.Common.Units;
using ElleVo.Geodetics;
using ElleVo.Geodetics.Extensions;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

namespace ElleVo.Waypoints
{
    internal static class Exporter
    {
        public static async Task<int> ExportAsync(string fileName, Func<Waypoint, string> toString, IEnumerable<Waypoint> itemsToExport)
        {
            // The using declaration disposes the writer when the method ends, after the last line;
            // an existing file is overwritten.
            using var sw = new StreamWriter(fileName);
            var count = 0;
            foreach(var item in itemsToExport)
            {
                await sw.WriteLineAsync(toString(item));
                count++;
            }

            return count;
        }
    }
}
