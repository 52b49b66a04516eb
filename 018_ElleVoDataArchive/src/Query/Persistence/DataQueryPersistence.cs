/*
 * Saves and loads DataQuery settings as XML with a "QuerySettings" root element, either at a path
 * the caller gives or at one of three fixed file names in Config.LocalConfigProjectFolder. Each
 * fixed name has a path builder, an exporter that hands that path to Export, and an importer that
 * calls Import only when the file exists and otherwise returns a new default DataQuery. Import
 * builds the query from the loaded element and runs ValidateDataSources before returning it.
 */
using System.IO;

using ElleVo.Common;
using ElleVo.Common.Helpers;
using ElleVo.DataArchive.Query.Models;

namespace ElleVo.DataArchive.Query.Persistence
{
    public class DataQueryPersistence
    {
        /// <summary>
        /// These names are public mutable static fields, so reassigning one changes where both the
        /// export and the import for that query kind point, for the whole process.
        /// </summary>
        public static string PositionFixDataQueryFileName = "PositionFixQuery.4dq";
        public static string ArchiveQueryFileName = "ArchiveQuery.4dq";
        public static string QuickFixQueryFileName = "QuickFixQuery.4dq";

        public static string PositionFixDataQueryFilePath()
        {
            return Path.Combine(Config.LocalConfigProjectFolder, PositionFixDataQueryFileName);
        }

        public static void ExportAsLatestPositionFixQuery(DataQuery query)
        {
            DataQueryPersistence.Export(query, PositionFixDataQueryFilePath());
        }

        public static DataQuery ImportLatestPositionFixQuery()
        {
            // A missing file is not treated as an error: the caller gets a fresh default query, so
            // loading works before anything has been exported.
            if (File.Exists(PositionFixDataQueryFilePath()))
            {
                return Import(PositionFixDataQueryFilePath());
            }

            return new DataQuery();
        }

        public static string ArchiveQueryFilePath()
        {
            return Path.Combine(Config.LocalConfigProjectFolder, ArchiveQueryFileName);
        }

        public static void ExportAsLatestArchiveQuery(DataQuery query)
        {
            DataQueryPersistence.Export(query, ArchiveQueryFilePath());
        }

        public static DataQuery ImportLatestArchiveQuery()
        {
            if (File.Exists(ArchiveQueryFilePath()))
            {
                return Import(ArchiveQueryFilePath());
            }

            return new DataQuery();
        }

        public static string QuickFixQueryFilePath()
        {
            return Path.Combine(Config.LocalConfigProjectFolder, QuickFixQueryFileName);
        }

        public static void ExportAsLatestQuickFixQuery(DataQuery query)
        {
            DataQueryPersistence.Export(query, QuickFixQueryFilePath());
        }

        public static DataQuery ImportLatestQuickFixQuery()
        {
            if (File.Exists(QuickFixQueryFilePath()))
            {
                return Import(QuickFixQueryFilePath());
            }

            return new DataQuery();
        }

        public static void Export(DataQuery query, string filePath)
        {
            // The "QuerySettings" element name must match the root name Import asks LoadDocument
            // for; changing one without the other breaks reading back saved files.
            XDocumentHelper.SaveDocument(filePath, null, query.ToXElement("QuerySettings"));
        }

        public static DataQuery Import(string filePath)
        {
            var query = new DataQuery(XDocumentHelper.LoadDocument(filePath, "QuerySettings"));
            // Every imported query goes through this check, whether it was loaded by the
            // fixed-name loaders or by a file chosen in a dialog; exceptions from loading or
            // validating reach the caller.
            query.ValidateDataSources();
            return query;
        }
    }
}
