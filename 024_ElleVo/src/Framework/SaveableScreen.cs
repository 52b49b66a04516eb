using ElleVo.Framework.ViewModels;

namespace ElleVo.Framework
{
  /// <summary>
  /// A Screen (tabbed document) that can be concurred by a SaveableScreenConductor.
  /// </summary>
  public abstract class SaveableScreen : PersistentScreen, ISaveable
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="SaveableScreen"/> class.
    /// </summary>
    /// <param name="buttons">The buttons.</param>
    protected SaveableScreen(DialogButtons buttons = DialogButtons.OKCancel)
    {
      // Goes through the setter so SetupButtons builds the buttons view model straight away.
      DialogButtons = buttons;
    }

    private DialogButtonsViewModel dialogButtonsViewModel;

    public DialogButtonsViewModel DialogButtonsViewModel 
    {
      get { return dialogButtonsViewModel; }
      private set 
      { 
        // Raises change notification only when a different view model is assigned, avoiding
        // needless rebinding.
        if ( dialogButtonsViewModel != value ) {
          dialogButtonsViewModel = value;
          NotifyOfPropertyChange(() => DialogButtonsViewModel);
        }
      }
    }

    protected override void SetupButtons() {
      // A new view model is created each time DialogButtons is set, so bindings must follow the
      // DialogButtonsViewModel property rather than hold an old instance.
      DialogButtonsViewModel = new DialogButtonsViewModel(dialogButtons, this); 
    }


  }
}
