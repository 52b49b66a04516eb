/*
 * Extends a guidance point with attitude (heading, pitch, roll) and east, north and up velocity,
 * and all six values start as Invalid. UpdateFromBodyState copies a whole body state in, both
 * position and motion, and then raises a single Updated notification for the batch. The property
 * setters only store changed values and raise no notification themselves. Speed over ground and
 * course over ground are not stored; they are computed from the east and north velocities on each
 * read.
 */
using ElleVo.Common.Interfaces;
using ElleVo.Common.Units;

namespace ElleVo.Guidance.Models
{
  public class GuidanceBody : GuidancePoint, IGuidanceBody
  {
    private Angle heading;
    private Angle pitch;
    private Angle roll;
    private Speed velocityEast;
    private Speed velocityNorth;
    private Speed velocityUp;

    public GuidanceBody(IUniqueName item)
      : base(item)
    {
      heading = Angle.Invalid;
      pitch = Angle.Invalid;
      roll = Angle.Invalid;
      velocityEast = Speed.Invalid;
      velocityNorth = Speed.Invalid;
      velocityUp = Speed.Invalid;
      IsSelectable = true;
    }

    public GuidanceBody(string topLevelCategory)
      : this(new Common.Helpers.UniqueCategory(topLevelCategory))
    {
    }

    public Angle Heading
    {
      get { return this.heading; }
      set
      {
        if (value == heading)
          return;

        heading = value;
      }
    }

    public Angle Pitch
    {
      get { return this.pitch; }
      set
      {
        if (value == pitch)
          return;

        pitch = value;
      }
    }

    public Angle Roll
    {
      get { return this.roll; }
      set 
      {
        if (value == roll)
          return;

        roll = value;
      }
    }

    public Speed VelocityEast
    {
      get { return this.velocityEast; }
      set
      {
        if (value == velocityEast)
          return;

        velocityEast = value;
      }
    }

    public Speed VelocityNorth
    {
      get { return this.velocityNorth; }
      set
      {
        if (value == velocityNorth)
          return;

        velocityNorth = value;
      }
    }

    public Speed VelocityUp
    {
      get { return this.velocityUp; }
      set
      {
        if (value == velocityUp)
          return;

        velocityUp = value;
      }
    }

    /// <summary>
    /// Built on each read from the east and north velocity components through Speed's two-argument
    /// constructor; VelocityUp plays no part.
    /// </summary>
    public Speed SOG { get { return new Speed(velocityEast, velocityNorth); } }

    /// <summary>
    /// Built on each read from the same east and north components through Angle's two-argument
    /// constructor.
    /// </summary>
    public Angle COG { get { return new Angle(velocityEast, velocityNorth); } }

    public System.Windows.Rect Bounds { get; set; }

    public bool IsSecondary { get; set; }

    public void UpdateFromBodyState(ElleVo.NavViewCore.Observations.IBodyState bs)
    {
      this.Geographic2D = bs.Geographic2D;
      this.Elevation = bs.Elevation;
      this.Heading = bs.Heading;
      this.Pitch = bs.Pitch;
      this.Roll = bs.Roll;
      this.VelocityEast = bs.VelocityEast;
      this.VelocityNorth = bs.VelocityNorth;
      this.VelocityUp = bs.VelocityUp;
      // The notification is raised once, after every field has been copied, so listeners see
      // position and motion from the same body state.
      this.NotifyUpdated();
    }

    /// <summary>
    /// Shared placeholder body that uses the empty Guid as its identity.
    /// </summary>
    public static GuidanceBody None = new GuidanceBody(new Common.Helpers.UniqueName("None", System.Guid.Empty));
  }
}
