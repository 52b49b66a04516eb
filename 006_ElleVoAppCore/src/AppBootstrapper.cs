using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.ComponentModel.Composition.Primitives;
using System.ComponentModel.Composition.ReflectionModel;
using System.Linq;
using System.Reflection;
using System.Windows;
using Caliburn.Micro;
using ElleVo.Common;
using ElleVo.Framework.Services;

namespace ElleVo.AppCore
{
    /// <summary>
    /// The program's start: composes every part found in the program's folder with MEF, lets
    /// Caliburn.Micro's IoC resolve from that container and shows the main window, which conducts
    /// the exported shell. The shell imports the modules and runs their start-up in ModuleMetadata
    /// order.
    /// </summary>
    public class AppBootstrapper : BootstrapperBase
    {
        private readonly ComposablePartCatalog catalog;
        private CompositionContainer container;

        public AppBootstrapper()
        {
            catalog = CreateCatalog(AppDomain.CurrentDomain.BaseDirectory);
            Initialize();
        }

        /// <summary>
        /// The parts of every assembly in the folder; an assembly that fails to load is skipped.
        /// </summary>
        public static ComposablePartCatalog CreateCatalog(string directory)
        {
            return new AggregateCatalog(
                new SafeDirectoryCatalog(directory, "*.dll"),
                new SafeDirectoryCatalog(directory, "*.exe"));
        }

        protected override IEnumerable<Assembly> SelectAssemblies()
        {
            return catalog.Parts
                .Select(part => ReflectionModelServices.GetPartType(part).Value.Assembly)
                .Distinct();
        }

        protected override void Configure()
        {
            container = new CompositionContainer(catalog);

            var batch = new CompositionBatch();
            batch.AddExportedValue<IWindowManager>(new AppWindowManager());
            batch.AddExportedValue<IEventAggregator>(new EventAggregator());
            batch.AddExportedValue(container);
            // The calculation and device factories import a logger factory to log through.
            batch.AddExportedValue<Microsoft.Extensions.Logging.ILoggerFactory>(new Microsoft.Extensions.Logging.LoggerFactory());
            container.Compose(batch);
        }

        protected override object GetInstance(Type service, string key)
        {
            string contract = string.IsNullOrEmpty(key) ? AttributedModelServices.GetContractName(service) : key;
            var exports = container.GetExportedValues<object>(contract).ToList();
            if (exports.Count > 0)
            {
                return exports[0];
            }

            throw new InvalidOperationException($"Could not locate any instances of contract {contract}.");
        }

        protected override IEnumerable<object> GetAllInstances(Type service)
        {
            return container.GetExportedValues<object>(AttributedModelServices.GetContractName(service));
        }

        protected override void BuildUp(object instance)
        {
            container.SatisfyImportsOnce(instance);
        }

        protected override void OnStartup(object sender, StartupEventArgs e)
        {
            DisplayRootViewFor<IMainWindow>();
        }

        protected override void OnExit(object sender, EventArgs e)
        {
            container?.Dispose();
            base.OnExit(sender, e);
        }
    }
}
