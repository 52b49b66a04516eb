using System.ComponentModel.Composition;
using System.Windows.Interop;
using ElleVo.Framework.ViewModels;
using Caliburn.Micro;

namespace ElleVo.Framework
{
  /// <summary>
  /// A screen that will displays a collection of screens and allows changes to
  /// be saved as a whole using the SaveableScreen as the menber screens.
  /// </summary>
  public abstract class SaveableScreenConductor : Conductor<SaveableScreen>.Collection.OneActive, ISaveable
  {
    /// <summary>
    /// Backing field; ShouldSaveOnConduct reads it directly.
    /// </summary>
    private DialogButtons dialogButtons; 

    /// <summary>
    /// Initializes a new instance of the <see cref="SaveableScreenConductor"/> class.
    /// </summary>
    /// <param name="buttons">OK and Cancel buttons</param>
    protected SaveableScreenConductor(DialogButtons buttons = DialogButtons.OKCancel)
    {
      // Uses the setter so DialogButtonsViewModel is never null after construction.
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
        // Gives the conductor itself to the view model so its buttons act on every page at once.
        DialogButtonsViewModel = new DialogButtonsViewModel( dialogButtons, this );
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
    /// Reverts to state stored in config scope.
    /// </summary>
    public abstract void RevertChanges();

    /// <summary>
    /// Rebuilt each time DialogButtons changes.
    /// </summary>
    private DialogButtonsViewModel dialogButtonsViewModel;
    /// <summary>
    /// My view model
    /// </summary>
    public DialogButtonsViewModel DialogButtonsViewModel 
    {
      get { return dialogButtonsViewModel; }
      private set 
      { 
        // New instances are never equal to the old one, so each assignment notifies bindings.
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
    public override void TryClose(bool? dialogResult = null) {
      // A dialog result is only forwarded when running inside a modal dispatcher loop.
      if ( ComponentDispatcher.IsThreadModal ) {
        base.TryClose(dialogResult);
      }
      else {
        base.TryClose(null);
      }
    }

    public bool SaveOnDeactivate { get; set; }

    /// <summary>
    /// Prompt rule: changes exist, and either SaveOnDeactivate or a close with Apply.
    /// </summary>
    private bool ShouldSaveOnConduct(bool close) {
      return HasChanges() && 
              (
                 (SaveOnDeactivate || (close && dialogButtons.HasFlag(DialogButtons.Apply)))
              );
    }

    /// <summary>
    /// Runs before base deactivation, which handles the conducted SaveableScreen items.
    /// </summary>
    protected override void OnDeactivate(bool close) {
      
      if ( ShouldSaveOnConduct(close) ) {

        if ( IsValid() ) 
        {
          if ( MessageBox.Show("There are unsaved changes. Would you like to save your changes?", "Warning", MessageBoxButton.YesNo, MessageBoxImage.Warning ) == MessageBoxResult.Yes ) {
            SaveChanges();
          } else {
            RevertChanges();
          }
        } 
        else {

          MessageBox.Show("The item is in an invalid state, changes will be discarded.", "Warning", MessageBoxButton.OK, MessageBoxImage.Warning);
          // Invalid edits are always reverted.
          RevertChanges();
        }
      }

      base.OnDeactivate(close);
    }
  }
}
