// Stand-in for SQL Server Compact 4.0's EF6 provider manifest, handing the work to SQLite: System.Data.SQLite.EF6's manifest with SQL CE's ntext added.
using System.Data.Entity.Core.Common;
using System.Data.Entity.Core.Metadata.Edm;
using System.Data.SQLite.EF6;
using System.Xml;
using System.Xml.Linq;

namespace System.Data.Entity.SqlServerCompact
{
    /// <summary>
    /// The store types of SQLite's manifest, and ntext (SQL CE's unbounded Unicode text, which the EPSG store model
    /// uses and SQLite's manifest lacks); everything else is answered by SQLite's manifest.
    /// </summary>
    internal sealed class SqlCeProviderManifest : DbXmlEnabledProviderManifest
    {
        private readonly DbProviderManifest sqlite;

        public SqlCeProviderManifest(DbProviderManifest sqlite) : base(ManifestWithNtext()) => this.sqlite = sqlite;

        private static XmlReader ManifestWithNtext()
        {
            XDocument manifest;
            using (var stream = typeof(SQLiteProviderFactory).Assembly.GetManifestResourceStream("System.Data.SQLite.SQLiteProviderServices.ProviderManifest.xml"))
                manifest = XDocument.Load(stream);
            var ns = manifest.Root.Name.Namespace;
            manifest.Root.Element(ns + "Types").Add(new XElement(ns + "Type",
                new XAttribute("Name", "ntext"), new XAttribute("PrimitiveTypeKind", "String"),
                new XElement(ns + "FacetDescriptions",
                    new XElement(ns + "MaxLength", new XAttribute("DefaultValue", "1073741823"), new XAttribute("Constant", "true")),
                    new XElement(ns + "Unicode", new XAttribute("DefaultValue", "true"), new XAttribute("Constant", "true")),
                    new XElement(ns + "FixedLength", new XAttribute("DefaultValue", "false"), new XAttribute("Constant", "true")))));
            return manifest.CreateReader();
        }

        public override TypeUsage GetEdmType(TypeUsage storeType) => storeType.EdmType.Name == "ntext"
            ? TypeUsage.CreateStringTypeUsage(PrimitiveType.GetEdmPrimitiveType(PrimitiveTypeKind.String), true, false)
            : sqlite.GetEdmType(storeType);

        public override TypeUsage GetStoreType(TypeUsage edmType) => sqlite.GetStoreType(edmType);

        protected override XmlReader GetDbInformation(string informationType) => sqlite.GetInformation(informationType);
    }
}
