// Stand-in for Caliburn.Micro 3.x: BootstrapperBase, starts the framework in a WPF application and hands the container to IoC.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows;
using System.Windows.Threading;

namespace Caliburn.Micro
{
    /// <summary>
    /// Inherit from this class in order to customize the configuration of the framework: override
    /// <see cref="GetInstance"/>, <see cref="GetAllInstances"/> and <see cref="BuildUp"/> to hand
    /// the container to <see cref="IoC"/>, and <see cref="OnStartup"/> to show the shell.
    /// </summary>
    public abstract class BootstrapperBase
    {
        private readonly bool useApplication;
        private bool isInitialized;

        /// <summary>Creates an instance of the bootstrapper.</summary>
        /// <param name="useApplication">Set this to false when hosting Caliburn.Micro within a non-WPF application.</param>
        protected BootstrapperBase(bool useApplication = true)
        {
            this.useApplication = useApplication;
        }

        /// <summary>The application.</summary>
        protected Application Application { get; set; }

        /// <summary>Initialize the framework.</summary>
        public void Initialize()
        {
            if (isInitialized)
            {
                return;
            }

            isInitialized = true;

            PlatformProvider.Current = new XamlPlatformProvider();

            if (Execute.InDesignMode)
            {
                return;
            }

            StartRuntime();
        }

        /// <summary>Called by the bootstrapper's constructor at runtime to start the framework.</summary>
        protected virtual void StartRuntime()
        {
            AssemblySource.Instance.AddRange(SelectAssemblies());

            if (useApplication)
            {
                Application = Application.Current;
                PrepareApplication();
            }

            Configure();

            IoC.GetInstance = GetInstance;
            IoC.GetAllInstances = GetAllInstances;
            IoC.BuildUp = BuildUp;
        }

        /// <summary>Provides an opportunity to hook into the application object.</summary>
        protected virtual void PrepareApplication()
        {
            Application.Startup += OnStartup;
            Application.DispatcherUnhandledException += OnUnhandledException;
            Application.Exit += OnExit;
        }

        /// <summary>Override to configure the framework and setup your IoC container.</summary>
        protected virtual void Configure()
        {
        }

        /// <summary>Override to tell the framework where to find assemblies to inspect for views, etc.</summary>
        protected virtual IEnumerable<Assembly> SelectAssemblies()
        {
            return new[] { GetType().Assembly };
        }

        /// <summary>Override this to provide an IoC specific implementation.</summary>
        protected virtual object GetInstance(Type service, string key)
        {
            if (service == typeof(IWindowManager))
            {
                service = typeof(WindowManager);
            }

            return Activator.CreateInstance(service);
        }

        /// <summary>Override this to provide an IoC specific implementation.</summary>
        protected virtual IEnumerable<object> GetAllInstances(Type service)
        {
            return new[] { Activator.CreateInstance(service) };
        }

        /// <summary>Override this to provide an IoC specific implementation.</summary>
        protected virtual void BuildUp(object instance)
        {
        }

        /// <summary>Override this to add custom behavior to execute after the application starts.</summary>
        protected virtual void OnStartup(object sender, StartupEventArgs e)
        {
        }

        /// <summary>Override this to add custom behavior on exit.</summary>
        protected virtual void OnExit(object sender, EventArgs e)
        {
        }

        /// <summary>Override this to add custom behavior for unhandled exceptions.</summary>
        protected virtual void OnUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
        }

        /// <summary>Locates the view model, locates the associate view, binds them and shows it as the root view.</summary>
        protected void DisplayRootViewFor(Type viewModelType, IDictionary<string, object> settings = null)
        {
            var windowManager = IoC.Get<IWindowManager>();
            windowManager.ShowWindow(IoC.GetInstance(viewModelType, null), null, settings);
        }

        /// <summary>Locates the view model, locates the associate view, binds them and shows it as the root view.</summary>
        protected void DisplayRootViewFor<TViewModel>(IDictionary<string, object> settings = null)
        {
            DisplayRootViewFor(typeof(TViewModel), settings);
        }
    }
}
