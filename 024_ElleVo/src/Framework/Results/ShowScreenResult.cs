using Caliburn.Micro;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;

namespace ElleVo.Framework.Results
{
    public partial class ShowScreenResult<TScreen> : OpenResultBase<TScreen>
        where TScreen : Caliburn.Micro.IScreen
    {
        private readonly object context;
        private readonly IDictionary<string, object> settings;

        [Import]
        public IWindowManager WindowManager { get; set; }

        /// <summary>
        /// Resolves lazily from the container. The instance constructor replaces it.
        /// </summary>
        readonly Func<TScreen> windowLocator = () => IoC.Get<TScreen>();

        /// <summary>
        /// Creates an instance of the <see cref="ShowScreenResult{TScreen}"/>.
        /// </summary>
        /// <param name="context">The view context.</param>
        /// <param name="settings">The optional window settings.</param>
        public ShowScreenResult(object context = null, IDictionary<string, object> settings = null)
        {
            this.context = context;
            this.settings = settings;
        }

        /// <summary>
        /// Creates an instance of the <see cref="ShowScreenResult{TScreen}"/>.
        /// </summary>
        /// <param name="window">The screen instance.</param>
        /// <param name="context">The view context.</param>
        /// <param name="settings">The optional window settings.</param>
        public ShowScreenResult(TScreen window, object context = null, IDictionary<string, object> settings = null)
            : this(context, settings)
        {
            // Chains to the other constructor first, so only the locator differs.
            windowLocator = () => window;
        }
    }
}
