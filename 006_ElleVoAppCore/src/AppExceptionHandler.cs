/*
 * Routes unhandled exceptions from the UI dispatcher, the AppDomain and unobserved tasks into
 * ProcessError, which writes the message and stack trace of each exception and its whole inner
 * chain to Trace. The constructor hooks the dispatcher and task events at once but the AppDomain
 * events only when Startup is raised, so it must be constructed before the application starts.
 * Dispatcher and AppDomain errors are also shown through ErrorViewModel, and a configuration error
 * that carries a file name deletes that file and shuts the application down.
 */
using System;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Runtime.ExceptionServices;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using ElleVo.AppCore.Modules.Shell.ViewModels;

namespace ElleVo.AppCore
{
	public class AppExceptionHandler
	{
		private readonly Application app;

		public AppExceptionHandler(Application app)
		{
			this.app = app;
			app.Startup += OnAppStartup;
			app.DispatcherUnhandledException += OnDispatcherUnhandledException;
			TaskScheduler.UnobservedTaskException += OnUnobservedTaskException;
		}

		private void OnAppStartup(object sender, StartupEventArgs e)
		{
			// First-chance events fire for every thrown exception, including ones caught later, so
			// this handler sees configuration errors before any catch block runs.
			AppDomain.CurrentDomain.FirstChanceException += OnFirstChanceException;
			AppDomain.CurrentDomain.UnhandledException += OnUnhandledException;
		}

		private void OnFirstChanceException(object sender, FirstChanceExceptionEventArgs e)
		{
			if (e.Exception is ConfigurationErrorsException configurationException &&
				configurationException.Filename != null)
			{
				ProcessError(e.Exception);
				System.Diagnostics.Trace.WriteLine("Deleting Configuration file. Application restart is required.");
				File.Delete(configurationException.Filename);
				Application.Current.Shutdown();
			}
		}

		private void OnDispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
		{
			ProcessError(e.Exception);
			// Marking the exception handled keeps the application running after a UI-thread
			// failure.
			e.Handled = true;
			ErrorViewModel.CreateNew(e.Exception, StackTracePolicy.Always);
		}

		private void OnUnhandledException(object sender, UnhandledExceptionEventArgs e)
		{
			var exception = e.ExceptionObject as Exception;
			ProcessError(exception);
			ErrorViewModel.CreateNew(exception);

			if (e.IsTerminating)
			{
				MessageBox.Show("Goodbye world!");
			}
		}

		private void OnUnobservedTaskException(object sender, UnobservedTaskExceptionEventArgs e)
		{
			AggregateException exception = e.Exception.Flatten();
			ProcessError(exception);
			e.SetObserved();
		}

		private void ProcessError(Exception ex)
		{
			StringBuilder log = new StringBuilder("LOGGED: Exception: ");
			log.Append(ex.Message);
			log.Append(ex.StackTrace);
			log.AppendLine();
			while (ex.InnerException != null)
			{
				ex = ex.InnerException;
				log.Append("Inner Exception: ");
				log.Append(ex.Message);
				log.Append(ex.StackTrace);
				log.AppendLine();
			}

			System.Diagnostics.Trace.Write(log);
		}
	}
}
