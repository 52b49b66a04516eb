/*
 * Contract for a wizard page: the wizard window that holds it, a priority, a description, flags
 * for current page, validity, finish and next, and a Save step.
 */
using Caliburn.Micro;

namespace ElleVo.Framework
{
    /// <summary>
    /// A page of a <see cref="WizardWindow"/>.
    /// </summary>
    public interface IWizardScreen : IScreen
    {
        IWizardWindow WizardWindow { get; set; }

        int Priority { get; set; }

        string Description { get; set; }

        bool IsCurrentPage { get; set; }

        bool IsValid { get; }

        bool CanFinish { get; set; }

        bool CanGoToNextPage { get; set; }

        void Save();
    }
}
