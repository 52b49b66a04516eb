/*
 * Extends the body visual page with editing of the boom pivot point offset, using the boom's body
 * visual for the inherited colour, model and outline settings. The offset is held as a working
 * copy taken from the crane when the page is constructed or reverted, and is written back only in
 * SaveChanges. Each of Save, Revert and HasChanges runs the base version first, then handles the
 * offset.
 */
namespace ElleVo.Cranes.ViewModels
{
  using Cranes.Models;
  using Common.Coordinates;
  using Common.Units;
  using Framework;

  class BoomPageViewModel : BodyVisualPageViewModel
  {
    private Crane crane;

    private Engineering3D boomOffsets;

    public BoomPageViewModel(Crane crane, DialogButtons dialogButtons = DialogButtons.Ok | DialogButtons.Cancel)
      : base(LocalizedResources.Strings.Boom, crane.CraneBoom.BodyVisual, dialogButtons)
    {
      DisplayName = LocalizedResources.Strings.Boom;

      Crane = crane; // Invokes update in setter.
    }

    private Crane Crane
    {
      get
      {
        return crane;
      }

      set
      {
        crane = value;

        // Copies the offset so edits stay on the page until SaveChanges; re-running this setter on
        // revert replaces the copy with the model's value.
        boomOffsets = new Engineering3D(crane.CraneBoom.BoomPivotPointOffset);
      }
    }

    public Length BoomOffsetX
    {
      get
      {
        return boomOffsets.X;
      }

      set
      {
        if (value != boomOffsets.X)
        {
          boomOffsets.X = value;

          NotifyOfPropertyChange("BoomOffsetX");
        }
      }
    }

    public Length BoomOffsetY
    {
      get
      {
        return boomOffsets.Y;
      }

      set
      {
        if (value != boomOffsets.Y)
        {
          boomOffsets.Y = value;

          NotifyOfPropertyChange("BoomOffsetY");
        }
      }
    }

    public Length BoomOffsetZ
    {
      get
      {
        return boomOffsets.Z;
      }

      set
      {
        if (value != boomOffsets.Z)
        {
          boomOffsets.Z = value;

          NotifyOfPropertyChange("BoomOffsetZ");
        }
      }
    }

    public override void SaveChanges()
    {
      base.SaveChanges();

      if (crane.CraneBoom.BoomPivotPointOffset != boomOffsets)
      {
        // A fresh copy is stored so later page edits do not change the saved offset through a
        // shared object.
        crane.CraneBoom.BoomPivotPointOffset = new Engineering3D(boomOffsets);
      }
    }

    public override void RevertChanges()
    {
      base.RevertChanges();

      Crane = crane;
    }

    public override bool HasChanges()
    {
      return (base.HasChanges() || (crane.CraneBoom.BoomPivotPointOffset != boomOffsets));
    }
  }
}
