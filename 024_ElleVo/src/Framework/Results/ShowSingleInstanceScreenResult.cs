using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;

namespace ElleVo.Framework.Results
{
	public partial class ShowSingleInstanceScreenResult<TScreen> : OpenResultBase<TScreen>
		where TScreen : Caliburn.Micro.IScreen, Caliburn.Micro.IViewAware
	{
        private readonly object context;
        private readonly IDictionary<string, object> settings;

		[Import]
		public Caliburn.Micro.IWindowManager WindowManager { get; set; }

		/// <summary>
		/// Resolves from the container only when the locator is invoked. The second constructor
		/// replaces it with a fixed instance.
		/// </summary>
		readonly Func<TScreen> screenLocator = () => Caliburn.Micro.IoC.Get<TScreen>();

		/// <summary>
		/// Creates an instance of the <see cref="ShowSingleInstanceScreenResult{TScreen}"/>.
		/// </summary>
		/// <param name="context">The view context.</param>
		/// <param name="settings">The optional popup settings.</param>
		public ShowSingleInstanceScreenResult(object context = null, IDictionary<string, object> settings = null)
		{
			this.context = context;
			this.settings = settings;
		}

		/// <summary>
		/// Creates an instance of the <see cref="ShowSingleInstanceScreenResult{TScreen}"/>.
		/// </summary>
		/// <param name="screen">The screen instance.</param>
		/// <param name="context">The view context.</param>
		/// <param name="settings">The optional popup settings.</param>
		public ShowSingleInstanceScreenResult(TScreen screen, object context = null, IDictionary<string, object> settings = null)
		{
			// Runs after the field initializer, so the given screen always wins over container
			// lookup.
			screenLocator = () => screen;
			this.context = context;
			this.settings = settings;
		}
    }
}
