using System.Windows.Input;
using Caliburn.Micro;
using ElleVo.Common.Commands;

namespace ElleVo.Framework.ViewModels
{
    /// <summary>
    /// Drives OK, Cancel and Apply for a dialog, using the DialogButtons flags together with the
    /// saveable's change and validity state. The synchronous form of DialogButtonsAsyncViewModel.
    /// </summary>
    public class DialogButtonsViewModel : PropertyChangedBase
    {
        private readonly DialogButtons buttons;
        private readonly ISaveable saveable;
        private bool? dialogResult;
        private RelayCommand okCommand;
        private RelayCommand cancelCommand;
        private RelayCommand applyCommand;

        public DialogButtonsViewModel(DialogButtons buttons, ISaveable saveable)
        {
            this.buttons = buttons;
            this.saveable = saveable;
        }

        /// <summary>
        /// Without the OK flag, the OK button is labelled Apply.
        /// </summary>
        public string OKContent => buttons.HasFlag(DialogButtons.OK) ? LocalizedResources.Strings.OK : LocalizedResources.Strings.Apply;

        public string CancelContent => LocalizedResources.Strings.Cancel;

        public string ApplyContent => LocalizedResources.Strings.Apply;

        private bool IsVisible(DialogButtons option)
        {
            return (buttons & option) == option;
        }

        public bool OKVisible => IsVisible(DialogButtons.OK);

        public bool CancelVisible => IsVisible(DialogButtons.Cancel);

        public bool ApplyVisible => IsVisible(DialogButtons.Apply);

        public bool? DialogResult => dialogResult;

        /// <summary>
        /// The Can* properties are computed and raise no notifications of their own. Call this
        /// after the saveable's state changes so the command states refresh.
        /// </summary>
        public void InvalidateButtons()
        {
            NotifyOfPropertyChange(() => CanOK);
            NotifyOfPropertyChange(() => CanCancel);
            NotifyOfPropertyChange(() => CanApply);
        }

        // OK Button

        public ICommand OKCommand => okCommand ??= new RelayCommand(_ => OK(), _ => CanOK);

        /// <summary>
        /// Saves pending changes and closes the dialog with true.
        /// </summary>
        public void OK()
        {
            dialogResult = true;

            if (saveable.HasChanges())
                saveable.SaveChanges();

            saveable.TryClose(true);
        }

        /// <summary>
        /// With the OK flag set, OK is always enabled. Without it, OK needs unsaved, valid changes.
        /// </summary>
        public bool CanOK => buttons.HasFlag(DialogButtons.OK) || saveable.HasChanges() && saveable.IsValid();

        // Cancel Button

        public ICommand CancelCommand => cancelCommand ??= new RelayCommand(_ => Cancel(), _ => CanCancel);

        /// <summary>
        /// In Apply mode, Cancel discards edits and leaves the dialog open. Otherwise it closes the
        /// dialog with false.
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
        /// In Apply mode, Cancel is enabled only while there is something to revert.
        /// </summary>
        public bool CanCancel => !buttons.HasFlag(DialogButtons.Apply) || saveable.HasChanges();

        // Apply Button

        public ICommand ApplyCommand => applyCommand ??= new RelayCommand(_ => Apply(), _ => CanApply);

        /// <summary>
        /// Saves pending changes and keeps the dialog open.
        /// </summary>
        public void Apply()
        {
            if (saveable.HasChanges())
                saveable.SaveChanges();
        }

        public bool CanApply => saveable.HasChanges() && saveable.IsValid();
    }
}
