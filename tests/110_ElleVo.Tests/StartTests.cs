using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.ComponentModel.Composition.Primitives;
using System.ComponentModel.Composition.ReflectionModel;
using System.IO;
using System.Linq;
using System.Reflection;
using ElleVo.AppCore;
using ElleVo.AppCore.License;
using ElleVo.Common;
using ElleVo.Configuration.License;
using ElleVo.Framework;
using Xunit;

namespace NavView.Tests
{
    /// <summary>
    /// The program's start as far as it runs under Mono: the catalog that the bootstrapper builds from
    /// NavView's folder (this test's output folder, which receives every part's assembly through the
    /// reference to NavView), the order in which the shell takes the modules, and NavView's licence data.
    /// </summary>
    public class StartTests
    {
        private static readonly string ModuleContract = AttributedModelServices.GetContractName(typeof(IModule));

        // The program's folder; xunit shadow-copies each assembly alone, so Location would not do.
        private static readonly string ProgramFolder = Path.GetDirectoryName(new Uri(typeof(StartTests).Assembly.CodeBase).LocalPath);

        private static Assembly NavViewAssembly => Assembly.LoadFrom(Path.Combine(ProgramFolder, "NavView.exe"));

        /// <summary>
        /// The catalog AppBootstrapper.CreateCatalog builds (its own type cannot load under Mono: its base,
        /// BootstrapperBase, holds an Application). Under Mono every assembly whose types name
        /// PresentationCore/PresentationFramework is skipped; the parts whose assemblies load must still be
        /// listed with their ModuleMetadata level (levels as written in 015, 019 and 021).
        /// </summary>
        [Fact]
        public void ProgramFolderCatalogListsModulesWithTheirLevel()
        {
            var catalog = new AggregateCatalog(
                new SafeDirectoryCatalog(ProgramFolder, "*.dll"),
                new SafeDirectoryCatalog(ProgramFolder, "*.exe"),
                LoadableTypesCatalog());

            var modules = ModuleExports(catalog).GroupBy(e => e.Type.FullName).ToDictionary(g => g.Key, g => g.First().Export.Metadata);

            Assert.Equal(15, modules["ElleVo.Configuration.CurrentConfiguration"]["Level"]);
            Assert.Equal(150, modules["ElleVo.Documents.DocumentModule"]["Level"]);
            Assert.Equal(400, modules["ElleVo.DatabaseConnection.DatabaseConnectionModule"]["Level"]);
            Assert.Null(modules["ElleVo.DatabaseConnection.DatabaseConnectionModule"]["LicenseGroup"]);
        }

        /// <summary>
        /// NavView's own module reaches the catalog as an IModule with level 2000 (read from the part's
        /// export definition; NavView.exe as a whole cannot be catalogued under Mono).
        /// </summary>
        [Fact]
        public void NavViewModuleIsExportedWithLevel2000()
        {
            var moduleType = NavViewAssembly.GetType("ElleVo.NavView.Modules.Startup.Module", true);

            var export = Assert.Single(ModuleExports(new TypeCatalog(moduleType)));

            Assert.Equal(2000, export.Export.Metadata["Level"]);
        }

        /// <summary>
        /// The shell imports the modules into an OrderingCollection keyed by the metadata level; fed in
        /// any order, they come out by level, and no module is created to read it.
        /// </summary>
        [Fact]
        public void ShellTakesModulesInLevelOrder()
        {
            var catalog = new AggregateCatalog(
                LoadableTypesCatalog(),
                new TypeCatalog(NavViewAssembly.GetType("ElleVo.NavView.Modules.Startup.Module", true)));

            var modules = new OrderingCollection<IModule, IModuleMetaData>(lazyRule => lazyRule.Metadata.Level, false);
            foreach (var export in ModuleExports(catalog).OrderByDescending(e => e.Type.FullName))
            {
                modules.Add(new Lazy<IModule, IModuleMetaData>(
                    () => throw new InvalidOperationException("A module was created to read its metadata."),
                    AttributedModelServices.GetMetadataView<IModuleMetaData>(export.Export.Metadata)));
            }

            var levels = modules.Select(module => module.Metadata.Level).ToList();
            Assert.Equal(new[] { 15, 150, 400, 2000 }, levels.Where(level => new[] { 15, 150, 400, 2000 }.Contains(level)).Distinct());
            Assert.Equal(levels.OrderBy(level => level), levels);
            Assert.All(modules, module => Assert.False(module.IsValueCreated));
        }

        /// <summary>
        /// NavViewApplication is composed as MEF composes it (private constructor, exported through
        /// AppConfiguration's InheritedExport as IAppConfiguration and AppConfiguration) and starts without
        /// a licence: nothing here grants one.
        /// </summary>
        [Fact]
        public void NavViewApplicationStartsUnlicensed()
        {
            var applicationType = NavViewAssembly.GetType("ElleVo.NavView.Modules.Startup.NavViewApplication", true);
            using (var container = new CompositionContainer(new TypeCatalog(applicationType)))
            {
                var application = container.GetExportedValue<IAppConfiguration>();

                Assert.Same(application, container.GetExportedValue<AppConfiguration>());
                Assert.Equal(ProductType.Client, application.ProductType);
                Assert.Equal("NavView", application.LicenseInfo.ProductData.ProductName);
                Assert.Same(AuthorData.AuthorData4MelbeVel, application.LicenseInfo.AuthorData);

                Assert.False(application.LicenseInfo.IsLicensed);
                Assert.Equal(LicenseType.Demo, application.LicenseInfo.LicenseType);
                Assert.Equal("Unlicensed", application.LicenseInfo.LicenseStatus);
                Assert.False(application.AppFeatures.HasRealTimeIO);
                Assert.False(application.AppFeatures.HasNetworkServices);
            }
        }

        /// <summary>
        /// Under Mono an assembly that holds views (UserControls) can't list all its types, so
        /// SafeDirectoryCatalog skips it whole; the module types of the part's assemblies in the program
        /// folder that do load are catalogued one by one.
        /// </summary>
        private static ComposablePartCatalog LoadableTypesCatalog()
        {
            var types = new List<Type>();
            foreach (var file in Directory.EnumerateFiles(ProgramFolder, "ElleVo.*.dll"))
            {
                try
                {
                    types.AddRange(Assembly.LoadFrom(file).GetTypes());
                }
                catch (ReflectionTypeLoadException ex)
                {
                    types.AddRange(ex.Types.Where(type => type != null));
                }
            }

            return new TypeCatalog(types.Where(IsModuleType));
        }

        private static bool IsModuleType(Type type)
        {
            try
            {
                // By name: the program folder's copy of ElleVo.Framework is not the test's own.
                return !type.IsAbstract && type.GetInterfaces().Any(i => i.FullName == typeof(IModule).FullName);
            }
            catch (TypeLoadException)
            {
                return false;
            }
        }

        private static IEnumerable<(Type Type, ExportDefinition Export)> ModuleExports(ComposablePartCatalog catalog)
        {
            foreach (var part in catalog.Parts.ToList())
            {
                List<ExportDefinition> exports;
                try
                {
                    exports = part.ExportDefinitions.ToList();
                }
                catch (Exception ex) when ((ex is FileNotFoundException fnf && fnf.FileName != null && fnf.FileName.StartsWith("Presentation"))
                                           || (ex is TypeLoadException && ex.Message.Contains("Presentation")))
                {
                    // Under Mono: a part whose members name WPF types (Infragistics.Reports.Excel's
                    // ExcelChartRenderer) cannot list its exports.
                    continue;
                }

                foreach (var export in exports.Where(export => export.ContractName == ModuleContract))
                {
                    yield return (ReflectionModelServices.GetPartType(part).Value, export);
                }
            }
        }
    }
}
