using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using ElleVo.Framework.Framework.ViewModels;

namespace ElleVo.Framework
{
  /// <summary>
  /// A Screen (tabbed document) that can be concurred by a SaveableScreenConductor
  /// that supports async saves to prevent UI lockups during controller operations.
  /// </summary>
  public abstract class AsyncSaveableScreen : PersistentScreen, IAsyncSaveable
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="AsyncSaveableScreen"/> class.
    /// </summary>
    /// <param name="buttons">The buttons.</param>
    protected AsyncSaveableScreen(DialogButtons buttons = DialogButtons.OKCancel)
    {
      // The setter calls the async SetupButtons override, so the async buttons view model exists
      // as soon as construction ends.
      DialogButtons = buttons;
    }

    /// <summary>
    /// Asynchronously saves changes. Implement this to perform non-blocking saves
    /// that won't freeze the UI thread.
    /// </summary>
    /// <returns>A task representing the async save operation.</returns>
    public abstract Task SaveChangesAsync();

    /// <summary>
    /// Same role as in SaveableScreen, but the async view model type is used.
    /// </summary>
    private DialogButtonsAsyncViewModel dialogButtonsViewModel;

    /// <summary>
    /// Dialog buttons view model (async version).
    /// </summary>
    public DialogButtonsAsyncViewModel DialogButtonsViewModel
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

    protected override void SetupButtons()
    {
      // Passes this screen so the async view model can invoke SaveChangesAsync.
      DialogButtonsViewModel = new DialogButtonsAsyncViewModel(dialogButtons, this);
    }

    /// <summary>
    /// Replaces the base prompt rather than extending it, so base.OnDeactivate of PersistentScreen
    /// is not called here.
    /// </summary>
    protected override void OnDeactivate(bool close)
    {
      if (ShouldSaveOnConduct(close))
      {
        if (IsValid())
        {
          // The questions and branches match PersistentScreen except that Yes starts the async
          // save.
          if (MessageBox.Show("There are unsaved changes. Would you like to save your changes?", "Warning",
                MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.Yes)
          {
            // Keep the dispatcher pumping until the save completes, then surface its result
            WaitWithMessagePump(SaveChangesAsync());
          }
          else
          {
            // Revert stays synchronous in both the No and the invalid branch.
            RevertChanges();
          }
        }
        else
        {
          MessageBox.Show("The item is in an invalid state, changes will be discarded.", "Warning",
                     MessageBoxButton.OK, MessageBoxImage.Warning);
          RevertChanges();
        }
      }
    }

    /// <summary>
    /// Keeps the dispatcher pumping until the task ends, then rethrows its error, so a save that
    /// resumes on the UI thread can finish while the caller waits for it.
    /// </summary>
    internal static void WaitWithMessagePump(Task task)
    {
      if (!task.IsCompleted)
      {
        var frame = new DispatcherFrame();
        task.ContinueWith(t => frame.Continue = false, TaskScheduler.Default);
        Dispatcher.PushFrame(frame);
      }
      task.GetAwaiter().GetResult();
    }
  }
}
