/*
 * Gathers the per-topic configuration pages for one crane connection into one screen and runs
 * save, revert and dirty checks across all of them. A remote crane gets four pages, all read-only,
 * and a screen without dialog buttons; a real-time crane also gets a data sources page, and its
 * pages are read-only unless the user is a supervisor. Each page is built with no buttons of its
 * own, so this screen drives them. Changing the selected page deactivates the old page before
 * activating the new one.
 */
namespace ElleVo.Cranes.ViewModels
{
  using System.Collections.Generic;
  using System.Linq;

  using Caliburn.Micro;

  using Cranes.Models;

  using Framework;
  using Framework.ViewModels;

  class ConfigureCraneViewModel : SaveableScreen
  {
    private CraneConnection crane;

    private string name;

    private ConfigurationPageViewModelBase selectedPage;

    public ConfigureCraneViewModel(RemoteCrane crane)
      : base(DialogButtons.None)
    {
      this.crane = crane;
      this.name = crane.Name;

      List<ConfigurationPageViewModelBase> pages = new List<ConfigurationPageViewModelBase>();

      pages.Add(new AttributesPageViewModel(crane.Crane, DialogButtons.None));
      pages.Add(new CranePageViewModel(crane.Crane, DialogButtons.None));
      pages.Add(new BoomPageViewModel(crane.Crane, DialogButtons.None));
      pages.Add(new SheavesHooksPageViewModel(crane.Crane, DialogButtons.None));

      pages.ForEach(i => i.IsReadOnly = true);

      this.Pages = pages;

      // The field is set directly, so the first page is selected without going through the
      // setter's activation call.
      this.selectedPage = Pages.First();
    }

    public ConfigureCraneViewModel(RealTimeCrane crane, DialogButtons dialogButtons = DialogButtons.Ok | DialogButtons.Cancel)
      : base(dialogButtons)
    {
      this.crane = crane;
      this.name = crane.Name;

      List<ConfigurationPageViewModelBase> pages = new List<ConfigurationPageViewModelBase>();

      pages.Add(new AttributesPageViewModel(crane.Crane, DialogButtons.None));
      pages.Add(new CranePageViewModel(crane.Crane, DialogButtons.None));
      pages.Add(new BoomPageViewModel(crane.Crane, DialogButtons.None));
      // This page is given the real-time crane itself rather than its crane model, unlike in the
      // remote constructor.
      pages.Add(new SheavesHooksPageViewModel(crane, DialogButtons.None));
      pages.Add(new PrimaryDataSourcesPageViewModel(crane, DialogButtons.None));

      if (!Common.Security.IsSupervisor)
      {
        pages.ForEach(i => i.IsReadOnly = true);
      }

      this.Pages = pages;

      this.selectedPage = Pages.First();
    }

    public CraneConnection Crane
    {
      get
      {
        return crane;
      }
    }

    public string Name
    {
      get
      {
        return name;
      }

      set
      {
        if (value != name)
        {
          name = value;

          NotifyOfPropertyChange("Name");
        }
      }
    }

    public IList<ConfigurationPageViewModelBase> Pages
    {
      get;
      protected set;
    }

    public ConfigurationPageViewModelBase SelectedPage
    {
      get
      {
        return selectedPage;
      }

      set
      {
        if (value != selectedPage)
        {
          if (selectedPage != null)
          {
            // Passing true asks the old page to close as it is deactivated, before the new page is
            // activated.
            selectedPage.TryDeactivate(true);
          }

          selectedPage = value;

          if (selectedPage != null)
          {
            selectedPage.TryActivate();
          }

          NotifyOfPropertyChange("SelectedPage");
        }
      }
    }

    public override bool HasChanges()
    {
      // Stops at the first page that reports changes.
      foreach (var page in Pages)
      {
        if (page.HasChanges())
        {
          return true;
        }
      }

      return false;
    }

    public override void SaveChanges()
    {
      bool saved = false;
      foreach (var page in Pages)
      {
        // Only pages that report changes are saved; saved records whether any were, to decide on
        // the update notification.
        if (page.HasChanges())
        {
          page.SaveChanges();

          saved = true;
        }
      }

      if (name != crane.Name)
      {
        // The name is brought back into line with the crane's name rather than written to it.
        Name = crane.Name;
      }

      if (saved)
      {
        // The connection is flagged and notified only when at least one page saved something.
        crane.IsUpdated = true;
        crane.NotifyConfigChanged();
      }
    }

    public override void RevertChanges()
    {
      foreach (var page in Pages)
      {
        if (page.HasChanges())
        {
          page.RevertChanges();
        }
      }
    }
  }
}
