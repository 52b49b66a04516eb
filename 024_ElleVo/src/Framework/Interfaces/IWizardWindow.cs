using System;
using System.Collections.Generic;
using Caliburn.Micro;

namespace ElleVo.Framework
{
    /// <summary>
    /// The window that steps through wizard pages.
    /// </summary>
    public interface IWizardWindow : IWindow
    {
        IObservableCollection<IWizardScreen> Pages { get; }

        IWizardScreen CurrentPage { get; }

        void AddPages(IEnumerable<IWizardScreen> items);

        void AddPages(params IWizardScreen[] items);

        void AddNextPage(IWizardScreen item);

        void RemovePages(IEnumerable<IWizardScreen> items);

        /// <summary>
        /// Re-evaluates the Back/Next/Finish buttons, e.g. after pages were added or removed.
        /// </summary>
        void InvalidateButtons();

        event EventHandler<IWizardScreen> LeavingPageForward;

        event EventHandler<IWizardScreen> LeavingPageBackward;

        event EventHandler<IWizardScreen> ArrivingAtPageForward;

        event EventHandler<IWizardScreen> ArrivingAtPageBackward;
    }
}
