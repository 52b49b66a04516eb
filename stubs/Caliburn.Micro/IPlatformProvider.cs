// Stand-in for Caliburn.Micro 3.x: IPlatformProvider, the platform services that the platform-free types ask for.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Caliburn.Micro
{
    /// <summary>Interface for platform specific operations that need enlightenment.</summary>
    public interface IPlatformProvider
    {
        /// <summary>Indicates whether or not the framework is in design-time mode.</summary>
        bool InDesignMode { get; }

        /// <summary>Executes the action on the UI thread.</summary>
        void OnUIThread(Action action);

        /// <summary>Used to retrieve the root, non-framework-created view.</summary>
        object GetFirstNonGeneratedView(object view);

        /// <summary>Executes the handler the first time the view is loaded.</summary>
        void ExecuteOnFirstLoad(object view, Action<object> handler);

        /// <summary>Executes the handler the next time the view's LayoutUpdated event fires.</summary>
        void ExecuteOnLayoutUpdated(object view, Action<object> handler);

        /// <summary>Get the close action for the specified view model.</summary>
        Action GetViewCloseAction(object viewModel, ICollection<object> views, bool? dialogResult);
    }
}
