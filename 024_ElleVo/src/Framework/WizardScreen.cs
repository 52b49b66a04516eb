/*
 * Base for one wizard page that holds the state a WizardWindow reads to navigate: whether the page
 * is valid, may move on or may finish. Description and IsCurrentPage raise change notifications,
 * which the window uses to re-check its buttons.
 */
using System.ComponentModel;
using System.Runtime.Versioning;

using Caliburn.Micro;

namespace ElleVo.Framework
{
  /// <summary>
  /// A wizard screen, which can be part of a WizardWindow (compare with PropertyTools.Wpf WizardWindow)
  /// </summary>
  public abstract class WizardScreen : Screen, IWizardScreen
  {
    private bool isCurrentPage;
    private string discription;
    
    /// <summary>
    /// By default a page may move forward but cannot finish early; the window still allows
    /// finishing on the last page.
    /// </summary>
    protected WizardScreen()
    {
      CanFinish = false;
      CanGoToNextPage = true;
    }

    public IWizardWindow WizardWindow { get; set; }
    public int Priority { get; set; }

    public virtual string Description
    {
      get { return discription; }
      set
      {
        if (discription != value) 
        {
          discription = value;
          NotifyOfPropertyChange(() => Description);
        }
      }
    }

    public bool IsCurrentPage
    {
      get
      {
        return isCurrentPage;
      }
      set
      {
        // Skipping equal values avoids notifications that would make the window re-check its
        // buttons for nothing.
        if (value == isCurrentPage)
          return;

        isCurrentPage = value;

        NotifyOfPropertyChange(() => IsCurrentPage);
      }
    }

    public virtual bool IsValid
    {
      get
      {
        return true;
      }
    }

    /// <summary>
    /// These auto-properties raise no notification, so setting them does not by itself make the
    /// window re-check its buttons.
    /// </summary>
    public bool CanFinish { get; set; }
    public bool CanGoToNextPage { get; set; }

    public abstract void Save();
  }
}
