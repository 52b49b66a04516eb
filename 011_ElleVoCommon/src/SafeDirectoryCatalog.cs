/*
 * Composition catalog over the assemblies in a directory that keeps going when some fail to load.
 * Each matching file gets its own AssemblyCatalog, and failures are written to Trace and skipped.
 * Parts exposes the union of the catalogs that loaded and contain parts.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition.Hosting;
using System.ComponentModel.Composition.Primitives;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;

namespace ElleVo.Common
{
    public class SafeDirectoryCatalog : ComposablePartCatalog
    {
        readonly AggregateCatalog catalog;

        public SafeDirectoryCatalog(string directory, string searchPattern = null, SearchOption searchOption = SearchOption.TopDirectoryOnly)
        {
            // A null or empty pattern defaults to *.dll.
            if (string.IsNullOrEmpty(searchPattern))
            {
                searchPattern = "*.dll";
            }
            // Enumeration runs outside the try, so a missing or invalid directory throws from the
            // constructor.
            IEnumerable<string> files = Directory.EnumerateFiles(directory, searchPattern, searchOption);
            catalog = new AggregateCatalog();
            foreach (string file in files)
            {
                try
                {
                    AssemblyCatalog asmCat = new AssemblyCatalog(file);
                    // Enumerating Parts here surfaces type-load failures inside the try, and
                    // assemblies without parts are left out.
                    if (asmCat.Parts.ToList().Count > 0)
                    {
                        catalog.Catalogs.Add(asmCat);
                    }
                }
                catch (ReflectionTypeLoadException ex)
                {
                    // Logs the outer message first and then each loader exception's message, so
                    // every type that could not load shows up in the trace.
                    Trace.WriteLine(ex.Source);
                    Trace.WriteLine(ex.Message);
                    foreach (Exception innerEx in ex.LoaderExceptions)
                    {
                        Trace.WriteLine(innerEx.Message);
                    }
                }
                catch (Exception ex)
                {
                    Trace.WriteLine(ex.Source);
                    Trace.WriteLine(ex.Message);
                }
            }
        }

        public override IQueryable<ComposablePartDefinition> Parts
        {
            get { return catalog.Parts; }
        }
    }
}
