/*
 * Adds an editable ApplyHostAttitude flag to the crane's body-visual settings page. The flag is
 * held in a local copy taken from the crane. SaveChanges writes it back after the base page saves,
 * RevertChanges reloads it, and HasChanges reports a difference from the crane's value alongside
 * the base page's own changes.
 */
using ElleVo.Cranes.Models;
using ElleVo.Cranes.LocalizedResources;

namespace ElleVo.Cranes.ViewModels
{
  class CranePageViewModel : BodyVisualPageViewModel
  {
    private Crane crane = null;
    private bool applyHostAttitude = false;

    public CranePageViewModel(Crane crane, ElleVo.Framework.DialogButtons dialogButtons = ElleVo.Framework.DialogButtons.OkCancelApply) :
      base(Strings.Crane, crane.BodyVisual, dialogButtons)
    {
      this.DisplayName = Strings.Crane;

      this.Crane = crane;
    }

    private Crane Crane
    {
      get { return this.crane; }
      // Setting the crane also reloads the edited flag from it, which RevertChanges relies on by
      // reassigning the same crane.
      set
      {
        this.crane = value;
        this.applyHostAttitude = this.crane.ApplyHostAttitude;
      }
    }

    public bool ApplyHostAttitude
    {
      get { return this.applyHostAttitude; }
      set
      {
        if (value != this.applyHostAttitude)
        {
          this.applyHostAttitude = value;
          this.NotifyOfPropertyChange("ApplyHostAttitude");
        }
      }
    }

    public override void SaveChanges()
    {
      base.SaveChanges();

      if(this.crane.ApplyHostAttitude != this.applyHostAttitude)
      {
        this.crane.ApplyHostAttitude = this.applyHostAttitude;
      }
    }

    public override void RevertChanges()
    {
      base.RevertChanges();
      this.Crane = this.crane;
    }

    public override bool HasChanges()
    {
      return base.HasChanges() || this.crane.ApplyHostAttitude != this.applyHostAttitude;
    }
  }
}
