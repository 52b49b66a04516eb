using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Interop;
using Caliburn.Micro;
using ElleVo.Framework.Framework.ViewModels;

namespace ElleVo.Framework
{
    /// <summary>
    /// Represents a screen that can save changes
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public abstract class SaveableScreenConductorAsync<T> : Conductor<T>.Collection.OneActive, ISaveableAsync
        where T : Screen
    {
        private DialogButtons dialogButtons;
        private DialogButtonsAsyncExViewModel dialogButtonsViewModel;

        /// <summary>
        /// Initializes a new instance of <see cref="SaveableScreenConductorAsync{T}"/>
        /// </summary>
        /// <param name="buttons"></param>
        protected SaveableScreenConductorAsync(DialogButtons buttons = DialogButtons.OKCancel)
        {
            // Assigning through the property creates DialogButtonsViewModel during construction,
            // handing it this before derived constructors run.
            DialogButtons = buttons;
        }

        /// <summary>
        /// When overridden in a derived classes, returns true when there are changes to save.
        /// </summary>
        /// <returns></returns>
        public abstract bool HasChanges();

        /// <summary>
        /// When overriden in a derived class, saves the changes
        /// </summary>
        public abstract Task SaveChangesAsync();

        /// <summary>
        /// When overriden in a derived class, revert the changes
        /// </summary>
        public abstract void RevertChanges();

        /// <summary>
        /// Handles changing the dialog buttons
        /// </summary>
        public DialogButtons DialogButtons
        {
            get { return dialogButtons; }
            set
            {
                dialogButtons = value;
                // A new view model is built on every set, even with an unchanged value, so the
                // change notification always fires.
                DialogButtonsViewModel = new DialogButtonsAsyncExViewModel(dialogButtons, this);
            }
        }

        /// <summary>
        /// Gets the dialog buttons view model
        /// </summary>
        public DialogButtonsAsyncExViewModel DialogButtonsViewModel
        {
            get { return dialogButtonsViewModel; }
            private set
            {
                if (dialogButtonsViewModel != value)
                {
                    dialogButtonsViewModel = value;
                    NotifyOfPropertyChange(() => DialogButtonsViewModel);
                }
            }
        }

        /// <summary>
        /// Gets or sets if save on deativate.
        /// This is typically used when the screen application is storing settings that need to be updated.
        /// </summary>
        public bool SaveOnDeactivate { get; set; }

        /// <summary>
        /// When overriden in a derived class, returns true when the object is in a valid state to save.
        /// </summary>
        /// <returns></returns>
        public virtual bool IsValid()
        {
            return true;
        }

        /// <summary>
        /// Closes the screen, passing the dialog result only when the current thread is modal
        /// </summary>
        /// <param name="dialogResult"></param>
        public override void TryClose(bool? dialogResult = null)
        {
            // WPF accepts a dialog result only for windows shown modally, so outside a modal loop
            // the result is dropped and the window just closes.
            if (ComponentDispatcher.IsThreadModal)
                base.TryClose(dialogResult);
            else
            {
                base.TryClose(null);
            }
        }

        /// <summary>
        /// Handles the conduct for save on deactivate
        /// </summary>
        /// <returns></returns>
        private bool ShouldSaveOnConduct(bool close)
        {
            // Prompts only when there are changes and either SaveOnDeactivate is set or the
            // conductor is closing with an Apply button.
            return HasChanges() &&
                   (SaveOnDeactivate || 
                   (close && dialogButtons.HasFlag(DialogButtons.Apply)));
        }

        /// <summary>
        /// Handles deactivation
        /// </summary>
        /// <param name="close"></param>
        protected override void OnDeactivate(bool close)
        {
            // Save or revert completes before base.OnDeactivate, so the active child is
            // deactivated afterwards.
            if (ShouldSaveOnConduct(close))
            {
                if (IsValid())
                {
                    // No handler surrounds the save here. A failed SaveChangesAsync propagates out
                    // of OnDeactivate, and base.OnDeactivate is then skipped.
                    if (MessageBox.Show("There are unsaved changes. Would you like to save your changes?",
                        "Warning", MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.Yes)
                        AsyncSaveableScreen.WaitWithMessagePump(SaveChangesAsync());
                    else
                        RevertChanges();
                }
                else
                {
                    // An invalid state offers no save, and changes are always reverted.
                    MessageBox.Show("The item is in an invalid state, changes will be discarded.", "Warning",
                        MessageBoxButton.OK, MessageBoxImage.Warning);
                    RevertChanges();
                }
            }

            base.OnDeactivate(close);
        }
    }
}
