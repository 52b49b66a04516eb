using System;
using System.Windows.Input;
using System.Collections.Generic;
using System.Linq;

using Caliburn.Micro;

using ElleVo.Framework.Services;
using ElleVo.Common.Commands;

namespace ElleVo.Framework
{
  /// <summary>
  /// Base tool class for all tool windows.  Derives from LayoutItemBase
  /// making it dockable.
  /// </summary>
  public abstract class Tool :
      LayoutItemBase,
      ITool,
      ILayoutItem
  {
    /// <summary>
    /// Created on first access and cached so bindings keep the same instance.
    /// </summary>
    private ICommand closeCommand;

    #region Constructors
    /// <summary>
    /// Parameterless constructor for Caliburn.Micro framework
    /// </summary>
    protected Tool()
    {
      // Tools start shown; the field default of false is replaced here.
      IsVisible = true;
    }

    /// <summary>
    /// To instantiate the dockable you must supply a unique view guid, if not
    /// supplied the tool will assign a random one to itself.
    /// </summary>
    /// <param name="id">Tools unique identifier</param>
    /// <param name="contentId">The user defined identifier</param>
    protected Tool(Guid id, string contentId = null)
        : base(id, contentId)
    {
      IsVisible = true;
    }
    #endregion
    #region Abstract Properties
    /// <summary>
    /// The preferred location for the ILayoutItem containing this document in the GUI,
    /// valid locations are Top, Left, Right, Bottom, and Floating.
    /// </summary>
    public abstract ElleVo.Framework.Services.PaneLocation PreferredLocation { get;}
    #endregion
    #region ILayoutItem
    /// <summary>
    /// Close command to close the tool.  Inherited from ILayoutItem
    /// </summary>
    public override ICommand CloseCommand
    {
      get
      {
        return closeCommand
                ?? (closeCommand =
                  new RelayCommand(
                    p =>
                    {
                      // Goes through the CanClose guard before the tool closes.
                      TryClose();
                    },
                    p =>
                    {
                      return true;
                    }));
      }
    }
    #endregion
    #region Virtual Width / Height
    /// <summary>
    /// The preferred width for the ILayoutItem based on anchorable location if it
    /// is different then the default, for Left and Right anchorables.
    /// </summary>
    public virtual double PreferredWidth
    {
      // Default pixel width for left and right panes; override to change it.
      get { return 200; }
    }

    /// <summary>
    /// The preferred height for the ILayoutItem based on anchorable location if it
    /// is different then the default, for Top and Bottom anchorables.
    /// </summary>
    public virtual double PreferredHeight
    {
      get { return 200; }
    }
    #endregion

    #region IsVisible
    private bool isVisible = false;
    /// <summary>
    /// True if the tool window is shown
    /// </summary>
    public bool IsVisible
    {
      get { return isVisible; }
      set 
      { 
        // Notifies on every assignment, even when the value is unchanged.
        isVisible = value; 
        NotifyOfPropertyChange(()=>IsVisible);
      }
    }
    #endregion

    #region Close logic
    /// <summary>
    /// Runs the close confirmation and reports whether the tool may close
    /// </summary>
    /// <param name="callback">The callback</param>
    public override void CanClose(Action<bool> callback)
    {
      // Close confirmation runs as a Caliburn coroutine, so a result that waits for user input can
      // be added without changing callers.
      var routine = CanClose();
      // The callback gets true unless the coroutine was cancelled.
      Coroutine.BeginExecute(routine.GetEnumerator(), null, (sender, e) => callback(!e.WasCancelled));
    }

    /// <summary>
    /// Coroutine for the close confirmation logic
    /// </summary>
    /// <returns>Yields the confirmation result</returns>
    private IEnumerable<IResult> CanClose()
    {
      yield return new ConfirmResult();
    } 
    #endregion

    /// <summary>
    /// Result for the close logic
    /// </summary>
    private class ConfirmResult : IResult
    {
      /// <summary>
      /// Gets fired once the ResultModel has completed
      /// </summary>
      public event EventHandler<ResultCompletionEventArgs> Completed;

      /// <summary>
      /// Executes the model
      /// </summary>
      /// <param name="context">The context</param>
      public void Execute(CoroutineExecutionContext context)
      {
        // Fixed at Yes, so closing is currently always allowed.
        var dialogResult = MessageBoxResult.Yes;
        if (Completed != null)
        {
          // Raised synchronously within Execute, so the coroutine finishes before BeginExecute
          // returns.
          Completed(this, new ResultCompletionEventArgs() { WasCancelled = !(dialogResult == MessageBoxResult.Yes) });
        }
      }
    }
  }
}
