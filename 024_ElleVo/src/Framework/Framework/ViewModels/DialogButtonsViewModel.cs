/*
 * Drives a dialog's OK, Cancel and Apply buttons for an object that can report changes and
 * validity, save asynchronously, revert and close. The two classes share the same logic and differ
 * only in the saveable interface they take. Visibility comes from the DialogButtons flags alone,
 * while enablement combines those flags with the saveable's current state. Because of that,
 * InvalidateButtons should be called whenever that state changes, so bindings re-read CanOK,
 * CanCancel and CanApply.
 */
using System.Threading.Tasks;
using System.Windows.Input;
using Caliburn.Micro;
using ElleVo.Common.Commands;

namespace ElleVo.Framework.Framework.ViewModels
{
    public class DialogButtonsAsyncViewModel : PropertyChangedBase
    {
        private readonly DialogButtons buttons;
        private readonly IAsyncSaveable saveable;
        private bool? dialogResult;
        private AsyncDelegateCommand? okCommand;
        private RelayCommand? cancelCommand;
        private AsyncDelegateCommand? applyCommand;

        public DialogButtonsAsyncViewModel(DialogButtons buttons, IAsyncSaveable saveable)
        {
            this.buttons = buttons;
            this.saveable = saveable;
        }

        /// <summary>
        /// When the OK flag is absent, the OK button is labelled as Apply.
        /// </summary>
        public string OKContent => buttons.HasFlag(DialogButtons.OK) ? LocalizedResources.Strings.OK : LocalizedResources.Strings.Apply;

        public string CancelContent => LocalizedResources.Strings.Cancel;

        public string ApplyContent => LocalizedResources.Strings.Apply;

        private bool IsVisible(DialogButtons option)
        {
            // All bits of option must be set, so a combined option such as OK with Cancel is
            // visible only if both flags are present.
            return (buttons & option) == option;
        }
        public bool OKVisible => IsVisible(DialogButtons.OK);

        public bool CancelVisible => IsVisible(DialogButtons.Cancel);

        public bool ApplyVisible => IsVisible(DialogButtons.Apply);

        public bool? DialogResult => dialogResult;

        public void InvalidateButtons()
        {
            NotifyOfPropertyChange(() => CanOK);
            NotifyOfPropertyChange(() => CanCancel);
            NotifyOfPropertyChange(() => CanApply);
        }

        // OK Button

        public ICommand OKCommand => okCommand ??= new AsyncDelegateCommand(() => OKAsync(), () => CanOK);

        /// <summary>
        /// Sets the result first, saves only when there are changes, then asks the saveable to
        /// close with true.
        /// </summary>
        private async Task OKAsync()
        {
            dialogResult = true;

            if (saveable.HasChanges())
                await saveable.SaveChangesAsync();

            saveable.TryClose(true);
        }

        /// <summary>
        /// &amp;&amp; binds tighter than ||: with the OK flag it is always enabled, otherwise only
        /// when there are valid changes.
        /// </summary>
        public bool CanOK => buttons.HasFlag(DialogButtons.OK) || saveable.HasChanges() && saveable.IsValid();

        // Cancel Button

        public ICommand CancelCommand => cancelCommand ??= new RelayCommand(_ => Cancel(), _ => CanCancel);

        /// <summary>
        /// With an Apply button the dialog stays open and changes are reverted; without one it
        /// closes with false.
        /// </summary>
        public void Cancel()
        { 
            dialogResult = false;

            if (buttons.HasFlag(DialogButtons.Apply))
                saveable.RevertChanges();
            else
                saveable.TryClose(false);
        }

        /// <summary>
        /// With an Apply button, Cancel means revert, so it is enabled only when there are changes
        /// to revert.
        /// </summary>
        public bool CanCancel => !buttons.HasFlag(DialogButtons.Apply) || saveable.HasChanges();

        // Apply Button

        public ICommand ApplyCommand => applyCommand ??= new AsyncDelegateCommand(ApplyAsync, () => CanApply);

        /// <summary>
        /// Saves without closing and without touching DialogResult.
        /// </summary>
        public async Task ApplyAsync()
        {
            if (saveable.HasChanges())
                await saveable.SaveChangesAsync();
        }

        /// <summary>
        /// Requires both pending changes and valid data.
        /// </summary>
        public bool CanApply => saveable.HasChanges() && saveable.IsValid();
    }

    /// <summary>
    /// Same button rules as DialogButtonsAsyncViewModel, with ISaveableAsync as the saveable.
    /// </summary>
    public class DialogButtonsAsyncExViewModel : PropertyChangedBase
    {
        private readonly DialogButtons buttons;
        private readonly ISaveableAsync saveable;
        private bool? dialogResult;
        private AsyncDelegateCommand? okCommand;
        private RelayCommand? cancelCommand;
        private AsyncDelegateCommand? applyCommand;

        public DialogButtonsAsyncExViewModel(DialogButtons buttons, ISaveableAsync saveable)
        {
            this.buttons = buttons;
            this.saveable = saveable;
        }

        public string OKContent => buttons.HasFlag(DialogButtons.OK) ? LocalizedResources.Strings.OK : LocalizedResources.Strings.Apply;

        public string CancelContent => LocalizedResources.Strings.Cancel;

        public string ApplyContent => LocalizedResources.Strings.Apply;

        public bool OKVisible => IsVisible(DialogButtons.OK);

        public bool CancelVisible => IsVisible(DialogButtons.Cancel);

        public bool ApplyVisible => IsVisible(DialogButtons.Apply);

        public bool? DialogResult => dialogResult;

        public void InvalidateButtons()
        {
            NotifyOfPropertyChange(() => CanOK);
            NotifyOfPropertyChange(() => CanCancel);
            NotifyOfPropertyChange(() => CanApply);
        }

        // OK Button

        public ICommand OKCommand => okCommand ??= new AsyncDelegateCommand(() => OKAsync(), () => CanOK);

        private async Task OKAsync()
        {
            dialogResult = true;

            if (saveable.HasChanges())
                await saveable.SaveChangesAsync();

            saveable.TryClose(true);
        }

        public bool CanOK => buttons.HasFlag(DialogButtons.OK) || saveable.HasChanges() && saveable.IsValid();

        // Cancel Button

        public ICommand CancelCommand => cancelCommand ??= new RelayCommand(_ => Cancel(), _ => CanCancel);

        /// <summary>
        /// As above, an Apply flag turns Cancel into a revert that keeps the dialog open.
        /// </summary>
        public void Cancel()
        { 
            dialogResult = false;

            if (buttons.HasFlag(DialogButtons.Apply))
                saveable.RevertChanges();
            else
                saveable.TryClose(false);
        }

        public bool CanCancel => !buttons.HasFlag(DialogButtons.Apply) || saveable.HasChanges();

        // Apply Button

        public ICommand ApplyCommand => applyCommand ??= new AsyncDelegateCommand(ApplyAsync, () => CanApply);

        private bool IsVisible(DialogButtons option)
        {
            return (buttons & option) == option;
        }

        /// <summary>
        /// Saves only when changes exist; the dialog stays open.
        /// </summary>
        public async Task ApplyAsync()
        {
            if (saveable.HasChanges())
                await saveable.SaveChangesAsync();
        }

        public bool CanApply => saveable.HasChanges() && saveable.IsValid();

    }
}
