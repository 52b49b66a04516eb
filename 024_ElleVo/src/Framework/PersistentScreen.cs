/*
 * Base screen that decides what to do with pending changes when it is deactivated: it asks whether
 * to save or revert, or warns and reverts if the item is invalid. Assigning DialogButtons stores
 * the set and then calls the subclass's SetupButtons, so the button view model follows the current
 * set.
 */
using System.Windows.Interop;

using Caliburn.Micro;

namespace ElleVo.Framework
{
  public abstract class PersistentScreen: Screen
  {
    protected DialogButtons dialogButtons;

    public abstract bool HasChanges();  
    public abstract void SaveChanges();
    public abstract void RevertChanges();

    protected abstract void SetupButtons();

    public virtual bool IsValid()
    {
      return true;
    }

    /// <summary>
    /// A dialog result is only passed on while the thread is modal; otherwise TryClose gets null,
    /// so no result is reported for a non-modal window.
    /// </summary>
    public override void TryClose(bool? dialogResult = null)
    {
      if (ComponentDispatcher.IsThreadModal)
      {
        base.TryClose(dialogResult);
      }
      else
      {
        base.TryClose(null);
      }
    }

    public DialogButtons DialogButtons
    {
      get
      {
        return dialogButtons;
      }
      set
      {
        dialogButtons = value;
        SetupButtons();
      }
    }

    public bool SaveOnDeactivate { get; set; }

    /// <summary>
    /// The user is prompted only when there are changes and either SaveOnDeactivate is set or the
    /// screen is closing with the Apply flag in its buttons. With SaveOnDeactivate false and no
    /// Apply flag, closing leaves the changes neither saved nor reverted.
    /// </summary>
    protected bool ShouldSaveOnConduct(bool close)
    {
      return HasChanges() &&
              (
                 (SaveOnDeactivate || (close && DialogButtons.HasFlag(DialogButtons.Apply)))
              );
    }

    protected override void OnDeactivate(bool close)
    {
      if (ShouldSaveOnConduct(close))
      {
        if (IsValid())
        {
          if (MessageBox.Show("There are unsaved changes. Would you like to save your changes?", "Warning", MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.Yes) {
            SaveChanges();
          }
          else {
            RevertChanges();
          }
        }
        else {

          MessageBox.Show("The item is in an invalid state, changes will be discarded.", "Warning", MessageBoxButton.OK, MessageBoxImage.Warning);
          RevertChanges();
        }
      }

      // Runs only after the save or revert decision, so the base deactivation sees the settled
      // state.
      base.OnDeactivate(close);
    }
  }
}
