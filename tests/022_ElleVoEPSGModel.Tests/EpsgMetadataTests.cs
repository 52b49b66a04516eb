/*
 * Loads the EPSG model's conceptual, store and mapping metadata from the embedded resources of the
 * model assembly. It checks that metadata against the epsg_ entity classes and against the
 * context's DbSet properties. The static constructor hooks DbConfiguration.Loaded to add a
 * resolver that answers only for the SQL Server Compact invariant name. That resolver hands EF a
 * provider with SQL Server's manifest, so the store model loads without the Compact provider being
 * installed. A second test checks that naming a resource that is not embedded fails.
 */
using System;
using System.Data.Common;
using System.Data.Entity;
using System.Data.Entity.Core.Common;
using System.Data.Entity.Core.Common.CommandTrees;
using System.Data.Entity.Core.Mapping;
using System.Data.Entity.Core.Metadata.Edm;
using System.Data.Entity.SqlServer;
using System.Linq;
using System.Reflection;
using Xunit;

namespace ElleVo.EPSGModel.Tests
{
    /// <summary>
    /// The database-first model that 025's EPSGContextFactory names as
    /// res://*/EPSGModel.csdl|res://*/EPSGModel.ssdl|res://*/EPSGModel.msl.
    /// </summary>
    public class EpsgMetadataTests
    {
        private static readonly string[] Paths =
            { "res://*/EPSGModel.csdl", "res://*/EPSGModel.ssdl", "res://*/EPSGModel.msl" };

        /// <summary>
        /// The handler only takes effect if it is attached before EF loads its configuration in
        /// this process.
        /// </summary>
        static EpsgMetadataTests()
        {
            // SQL Server Compact's EF provider is not on this machine; loading the store model only needs a
            // provider manifest with its store types (int, nvarchar, ntext, float, datetime, bit, smallint),
            // which SQL Server's manifest shares, and some provider factory.
            DbConfiguration.Loaded += (s, e) =>
                e.AddDependencyResolver(new SingletonResolver(new CompactManifestOnly()), true);
        }

        [Fact]
        public void ConceptualModelHoldsEveryEntityWithItsKeyAndEveryDbSet()
        {
            var assembly = typeof(EPSGEntities).Assembly;
            var workspace = new MetadataWorkspace(Paths, new[] { assembly });
            var container = workspace.GetEntityContainer("EPSGEntities", DataSpace.CSpace);

            // Entity classes are found by their epsg_ prefix, and 21 are expected, the same count
            // as the set mappings checked below.
            var entityClasses = assembly.GetTypes().Where(t => t.Name.StartsWith("epsg_")).ToList();
            Assert.Equal(21, entityClasses.Count);
            foreach (var type in entityClasses)
            {
                var entity = workspace.GetItem<EntityType>("EPSGModel." + type.Name, DataSpace.CSpace);
                Assert.NotEmpty(entity.KeyMembers);
                // Every key and navigation member of the conceptual type must exist as a CLR
                // property with the same name.
                Assert.All(entity.KeyMembers, k => Assert.NotNull(type.GetProperty(k.Name)));
                Assert.All(entity.NavigationProperties, n => Assert.NotNull(type.GetProperty(n.Name)));
            }

            // For each DbSet<T> on the context, the entity set with the property's name must hold
            // T's type name.
            foreach (var set in typeof(EPSGEntities).GetProperties()
                         .Where(p => p.PropertyType.IsGenericType && p.PropertyType.GetGenericTypeDefinition() == typeof(DbSet<>)))
            {
                // false makes the name match case-sensitive; a set that is not in the container
                // makes this call throw.
                var entitySet = container.GetEntitySetByName(set.Name, false);
                Assert.Equal(set.PropertyType.GetGenericArguments()[0].Name, entitySet.ElementType.Name);
            }

            // The mapping joins every conceptual set to its store table.
            var mapping = (StorageMappingItemCollection)workspace.GetItemCollection(DataSpace.CSSpace);
            // There must be one container mapping, holding one set mapping per entity class.
            Assert.Equal(21, mapping.GetItems<EntityContainerMapping>().Single().EntitySetMappings.Count());
            var crs = workspace.GetItem<EntityType>("EPSGModel.Store.epsg_coordinatereferencesystem", DataSpace.SSpace);
            // nvarchar is one of the store types the manifest must know; here it is resolved for a
            // column of the store model.
            Assert.Equal("nvarchar", crs.Properties["coord_ref_sys_name"].TypeUsage.EdmType.Name);

            // The entity classes match the conceptual types, as the context needs when it opens.
            workspace.LoadFromAssembly(assembly);
            // OSpace holds the CLR types loaded just above; all four of the datum class's
            // navigation properties must map to them.
            var clrDatum = workspace.GetItem<EntityType>("ElleVo.EPSGModel.epsg_datum", DataSpace.OSpace);
            Assert.Equal(4, clrDatum.NavigationProperties.Count);
        }

        [Fact]
        public void ANameThatIsNotEmbeddedIsRefused()
        {
            // Any exception type is accepted; the failure surfaces when the store item collection
            // is first requested.
            Assert.ThrowsAny<Exception>(() =>
                new MetadataWorkspace(new[] { "res://*/EPSGModel.csdl", "res://*/NoSuchModel.ssdl", "res://*/EPSGModel.msl" },
                    new[] { typeof(EPSGEntities).Assembly }).GetItemCollection(DataSpace.SSpace));
        }

        /// <summary>
        /// Gives EF just enough of a provider for loading metadata: a fixed token, SQL Server's
        /// manifest, and no command building.
        /// </summary>
        private class CompactManifestOnly : DbProviderServices
        {
            protected override DbCommandDefinition CreateDbCommandDefinition(DbProviderManifest providerManifest, DbCommandTree commandTree)
                => throw new NotSupportedException();

            protected override string GetDbProviderManifestToken(DbConnection connection) => "4.0";

            /// <summary>
            /// Ignores the token and always returns SQL Server's 2008 manifest, whose store types
            /// include those listed in the static constructor.
            /// </summary>
            protected override DbProviderManifest GetDbProviderManifest(string manifestToken)
                => SqlProviderServices.Instance.GetProviderManifest("2008");
        }

        /// <summary>
        /// Answers EF's service lookups for one invariant name only and returns null for every
        /// other key, so all other providers resolve as usual.
        /// </summary>
        private class SingletonResolver : System.Data.Entity.Infrastructure.DependencyResolution.IDbDependencyResolver
        {
            private readonly DbProviderServices services;

            public SingletonResolver(DbProviderServices services) => this.services = services;

            public object GetService(Type type, object key)
            {
                if (!"System.Data.SqlServerCe.4.0".Equals(key))
                    return null;
                if (type == typeof(DbProviderServices))
                    return services;
                // The provider factory is SqlClient's; none of these tests opens a connection with
                // it.
                return type == typeof(DbProviderFactory) ? System.Data.SqlClient.SqlClientFactory.Instance : null;
            }

            /// <summary>
            /// Wraps GetService, so lookups for many services get the same single answer, or an
            /// empty sequence.
            /// </summary>
            public System.Collections.Generic.IEnumerable<object> GetServices(Type type, object key)
            {
                var service = GetService(type, key);
                return service == null ? Enumerable.Empty<object>() : new[] { service };
            }
        }
    }
}
