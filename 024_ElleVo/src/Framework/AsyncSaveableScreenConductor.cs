using System.ComponentModel.Composition;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Interop;
using ElleVo.Framework;
using ElleVo.Framework.Framework.ViewModels;
using Caliburn.Micro;

namespace ElleVo.Framework
{
  /// <summary>
  /// A screen conductor that supports async saves to prevent UI lockups.
  /// </summary>
  public abstract class AsyncSaveableScreenConductor : Conductor<Screen>.Collection.OneActive, IAsyncSaveable
  {
    /// <summary>
    /// Backing field for the button set; read directly by ShouldSaveOnConduct.
    /// </summary>
    private DialogButtons dialogButtons;

    /// <summary>
    /// Initializes a new instance of the <see cref="AsyncSaveableScreenConductor"/> class.
    /// </summary>
    /// <param name="buttons">OK and Cancel buttons</param>
    protected AsyncSaveableScreenConductor(DialogButtons buttons = DialogButtons.OKCancel)
    {
      // Goes through the setter so the async buttons view model is built during construction.
      DialogButtons = buttons;
    }

    /// <summary>
    /// Gets or sets the dialog buttons.
    /// </summary>
    public DialogButtons DialogButtons
    {
      get { return dialogButtons; }
      set 
      { 
        dialogButtons = value;
        // Passes the conductor itself as the saveable target, so its buttons save the whole set of
        // pages.
        DialogButtonsViewModel = new DialogButtonsAsyncViewModel( dialogButtons, this );
      }
    }

    /// <summary>
    /// Gets whether the object has changes to save
    /// </summary>
    /// <returns>True or False dependign upon object state.</returns>
    public abstract bool HasChanges();
    
    /// <summary>
    /// Saves the the changes.
    /// </summary>
    public abstract void SaveChanges();

    /// <summary>
    /// Async save to prevent UI from freezing during controller operations
    /// </summary>
    public abstract Task SaveChangesAsync();

    /// <summary>
    /// Reverts to state stored in config scope.
    /// </summary>
    public abstract void RevertChanges();

    /// <summary>
    /// Replaced on every DialogButtons assignment; bind to the property, not to a stored instance.
    /// </summary>
    private DialogButtonsAsyncViewModel dialogButtonsViewModel;
    /// <summary>
    /// Async version of dialog buttons view model.
    /// </summary>
    public DialogButtonsAsyncViewModel DialogButtonsViewModel 
    {
      get { return dialogButtonsViewModel; }
      private set 
      { 
        // Reference comparison; a fresh view model always differs, so each setter call notifies.
        if ( dialogButtonsViewModel != value ) {
          dialogButtonsViewModel = value;
          NotifyOfPropertyChange( () => DialogButtonsViewModel );
        }
      }
    }

    /// <summary>
    /// Whether object is valid or should be saved
    /// </summary>
    /// <returns>True or False the object is in a valid state</returns>
    public virtual bool IsValid() { return true;}

    /// <summary>
    /// Override the close dialog
    /// </summary>
    /// <param name="dialogResult"></param>
    public override void TryClose(bool? dialogResult = null)
    {
      // Outside a modal loop a dialog result cannot be set, so the parameterless overload is used
      // instead.
      if (ComponentDispatcher.IsThreadModal)
      {
        base.TryClose(dialogResult);
      }
      else
      {
        base.TryClose();
      }
    }

    /// <summary>
    /// When true, a save is offered on any deactivation and not only on close.
    /// </summary>
    public bool SaveOnDeactivate { get; set; }

    /// <summary>
    /// Same rule as PersistentScreen: there must be changes, and then SaveOnDeactivate, or a close
    /// with Apply among the buttons.
    /// </summary>
    private bool ShouldSaveOnConduct(bool close) {
      return HasChanges() &&
              (
                 (SaveOnDeactivate || (close && dialogButtons.HasFlag(DialogButtons.Apply)))
              );
    }

    /// <summary>
    /// Prompts before the base call, which is where the conductor deactivates or closes its child
    /// screens.
    /// </summary>
    protected override void OnDeactivate(bool close) {
      
      if ( ShouldSaveOnConduct(close) ) {

        if ( IsValid() ) 
        {
          if ( MessageBox.Show("There are unsaved changes. Would you like to save your changes?", "Warning", MessageBoxButton.YesNo, MessageBoxImage.Warning ) == MessageBoxResult.Yes ) {
            // The synchronous SaveChanges is used here, not SaveChangesAsync, so this prompt
            // blocks until the save finishes.
            SaveChanges();
          } else {
            RevertChanges();
          }
        } 
        else {
          MessageBox.Show("The item is in an invalid state, changes will be discarded.", "Warning", MessageBoxButton.OK, MessageBoxImage.Warning);
          // Invalid state always leads to revert; the user can only acknowledge it.
          RevertChanges();
        }
      }

      base.OnDeactivate(close);
    }
  }
}
