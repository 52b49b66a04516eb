/*
 * Holds an ordered list of wizard pages and moves between them. The current page is kept in a
 * field, and its position is found by searching the list. Pages added through AddPages or
 * AddNextPage get this window as owner and a handler that re-raises the navigation flags whenever
 * the page changes a property. Each move raises leaving and arriving events. Finish closes the
 * window with true and Cancel with false.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows.Input;

using Caliburn.Micro;

using ElleVo.Common.Commands;

namespace ElleVo.Framework
{
  /// <summary>
  /// A wizard window (Compare with PropertyTools.Wpf WizardWindow)
  /// </summary>
  public class WizardWindow : WindowBase, IWizardWindow
  {
    #region Fields

    private IWizardScreen currentScreen;
    private RelayCommand cancelCommand;
    private RelayCommand moveNextCommand;
    private RelayCommand movePreviousCommand;

    private readonly BindableCollection<IWizardScreen> pages = new BindableCollection<IWizardScreen>();

    #endregion

    public WizardWindow()
    {
    }

    /// <summary>
    /// Each added page gets this window as owner, and any property change on it refreshes the Next,
    /// Previous and Finish flags.
    /// </summary>
    public void AddPages(IEnumerable<IWizardScreen> items) {
      pages.AddRange(items);

      items.Apply(i=> { 
        i.WizardWindow = this;
        i.PropertyChanged += (o, e) => InvalidateButtons();
      });
    }

    public void AddPages(params IWizardScreen[] items) {
      pages.AddRange(items);

      items.Apply(i => { 
        i.WizardWindow = this; 
        i.PropertyChanged += (o,e)=>InvalidateButtons();
      });
    }

    public void AddNextPage(IWizardScreen item)
    {
      // Inserts the page right after the current one. With pages [A,B,C] and B current (index 1),
      // the new page goes to index 2. With an empty list the index is -1, so it goes to index 0.
      pages.Insert(CurrentPageIndex + 1, item);
      item.WizardWindow = this;
      item.PropertyChanged += (o, e) => InvalidateButtons();
    }

    /// <summary>
    /// The current page field is left as it is. If the current page is removed, IndexOf gives -1
    /// and CanMoveToPreviousPage becomes false.
    /// </summary>
    public void RemovePages(IEnumerable<IWizardScreen> items)
    {
      foreach (var item in items)
      {
        pages.Remove(item);
      }
    }

    /// <summary>
    /// Calls Save on every page in list order, whether or not it was visited or is valid.
    /// </summary>
    public void Save()
    {
      foreach (var item in this.pages) {
        item.Save();
      }
    }

    #region Commands

    public ICommand CancelCommand
    {
      get
      {
        if (cancelCommand == null) {
          cancelCommand = new RelayCommand(param => Cancel());
        }

        return cancelCommand;
      }
    }

    /// <summary>
    /// OnCancel runs before TryClose(false), so overrides still see the window open.
    /// </summary>
    public void Cancel()
    {
      OnCancel();
      TryClose(false);
    }

    protected virtual void OnCancel()
    {
    }

    public ICommand MovePreviousCommand
    {
      get
      {
        if (movePreviousCommand == null)
        {
          movePreviousCommand = new RelayCommand(
            param => MoveToPreviousPage(),
            param => CanMoveToPreviousPage);
        }

        return movePreviousCommand;
      }
    }

    public bool CanMoveToPreviousPage
    {
      get
      {
        return 0 < CurrentPageIndex;
      }
    }

    /// <summary>
    /// Unlike a forward move, no page is deactivated or activated here; only CurrentPage and the
    /// backward events change.
    /// </summary>
    public void MoveToPreviousPage()
    {
      if (CanMoveToPreviousPage)
      {
        NotifyLeavingPageBackward(CurrentPage);
        CurrentPage = Pages[CurrentPageIndex - 1];
        NotifyArrivingAtPageBackward(CurrentPage);
      }
    }

    public ICommand MoveNextCommand
    {
      get
      {
        if (moveNextCommand == null)
        {
          moveNextCommand = new RelayCommand(
            param => MoveToNextPage(),
            param => CanMoveToNextPage);
        }

        return moveNextCommand;
      }
    }

    public bool CanMoveToNextPage
    {
      get
      {
        // On 3 pages with index 2 current, 2 < 2 is false, so the last page cannot move forward.
        return this.CurrentPage != null && this.CurrentPage.IsValid && this.CurrentPage.CanGoToNextPage
                && CurrentPageIndex < this.Pages.Count - 1;
      }
    }

    public void MoveToNextPage()
    {
      if (CanMoveToNextPage)
      {
        // The arriving event fires before CurrentPage is set, so its handlers still see the old
        // page as current.
        NotifyLeavingPageForward(CurrentPage);
        CurrentPage.TryDeactivate(false);
        var newScreen = Pages[CurrentPageIndex + 1];
        newScreen.TryActivate();
        NotifyArrivingAtPageForward(newScreen);
        CurrentPage = newScreen;
      }
    }

    public bool CanFinish
    {
      get
      {
        // On 3 pages, index 1 with CanFinish false gives false, and index 2 gives true because it
        // is the last page.
        return this.CurrentPage != null && this.CurrentPage.IsValid 
          && (this.CurrentPage.CanFinish || this.CurrentPageIndex == this.Pages.Count - 1);
      }
    }

    public void Finish()
    {
      if (CanFinish)
      {
        OnFinish();
        // When finishing early, the leaving event names the last page in the list, not the current
        // one.
        NotifyLeavingPageForward(this.Pages.Last());
        TryClose(true);
      }
    }

    protected virtual void OnFinish()
    {
    }

    #endregion Commands

    public IWizardScreen CurrentPage
    {
      get
      {
        // Reading CurrentPage selects the first page when none is set, so this getter (and
        // CurrentPageIndex) can change state and raise notifications.
        if (currentScreen == null && this.Pages.Count() > 0) {
          CurrentPage = Pages[0];
        }

        return currentScreen;
      }
      private set
      {
        if (value == this.currentScreen)
          return;

        if (currentScreen != null) {
          currentScreen.IsCurrentPage = false;
        }

        currentScreen = value;

        if (currentScreen != null) {
          currentScreen.IsCurrentPage = true;
        }

        // The navigation flags all depend on the current page, so each is re-raised with it.
        NotifyOfPropertyChange(()=>CurrentPage);
        NotifyOfPropertyChange(() => IsOnLastPage);
        NotifyOfPropertyChange(() => CanMoveToNextPage);
        NotifyOfPropertyChange(() => CanMoveToPreviousPage);
        NotifyOfPropertyChange(() => CanFinish);
      }
    }

    public bool IsOnLastPage
    {
      get
      {
        // With no pages, -1 == -1, so this reports true.
        return CurrentPageIndex == this.Pages.Count - 1;
      }
    }

    public IObservableCollection<IWizardScreen> Pages
    {
      get
      {
        return pages;
      }
    }

    protected virtual void OnPagesCollectionChanged(object sender, NotifyCollectionChangedEventArgs e) {
      // Caliburn's Refresh re-raises change notification for every property.
      Refresh();
    }

    public event EventHandler<IWizardScreen> LeavingPageForward;
    public void NotifyLeavingPageForward(IWizardScreen movingFrom)
    {
      if (LeavingPageForward != null)
      {
        LeavingPageForward(this, movingFrom);
      }
    }

    public event EventHandler<IWizardScreen> LeavingPageBackward;
    public void NotifyLeavingPageBackward(IWizardScreen movingFrom)
    {
      if (LeavingPageBackward != null)
      {
        LeavingPageBackward(this, movingFrom);
      }
    }

    public event EventHandler<IWizardScreen> ArrivingAtPageForward;
    /// <summary>
    /// Despite the parameter name, callers pass the page being arrived at.
    /// </summary>
    public void NotifyArrivingAtPageForward(IWizardScreen movingFrom)
    {
      if (ArrivingAtPageForward != null)
      {
        ArrivingAtPageForward(this, movingFrom);
      }
    }

    public event EventHandler<IWizardScreen> ArrivingAtPageBackward;
    public void NotifyArrivingAtPageBackward(IWizardScreen movingFrom)
    {
      if (ArrivingAtPageBackward != null)
      {
        ArrivingAtPageBackward(this, movingFrom);
      }
    }

    private int CurrentPageIndex
    {
      get
      {
        // Because CurrentPage picks the first page when none is set, -1 here means an empty list.
        if (CurrentPage == null) {
          return -1;
        }

        return this.Pages.IndexOf(CurrentPage);
      }
    }

    /// <summary>
    /// Page property-change handlers call this so bindings re-read the three navigation flags.
    /// </summary>
    public void InvalidateButtons() {
      NotifyOfPropertyChange(() => CanMoveToNextPage);
      NotifyOfPropertyChange(() => CanMoveToPreviousPage);
      NotifyOfPropertyChange(() => CanFinish);
    }
  }
}
