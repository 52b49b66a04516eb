/*
 * GuidancePoint is a selectable guidance object that stores a 2D geographic position and an
 * elevation, and both start as Invalid. LazyGuidancePoint does not store values. It keeps
 * delegates supplied through Update and calls them on every read, so it reports whatever the
 * producer returns at that moment. Until Update has set a delegate, its reads return Invalid.
 */
using System;
using ElleVo.Common.Helpers;
using ElleVo.Common.Interfaces;
using ElleVo.Common.Units;
using ElleVo.Geodetics;
using ElleVo.NavViewCore.Observations;

namespace ElleVo.Guidance.Models
{
  public class GuidancePoint : GuidanceObject, IGuidancePoint
  {
    public static GuidancePoint None = new GuidancePoint(new UniqueName("None", Guid.Empty));

    public GuidancePoint(IUniqueName item)
      : base(item)
    {
      this.Geographic2D = Common.Coordinates.Geographic2D.Invalid;
      this.Elevation = Length.Invalid;
      IsSelectable = true;
    }

    public GuidancePoint(string topLevelCategory)
      : this(new UniqueCategory(topLevelCategory))
    {
    }    

    public override bool IsSelectable { get; set; }

    public virtual LazyGeographic2D Geographic2D { get; set; }

    public virtual Length Elevation { get; set; }
  }

  /// <summary>
  /// Public api to expose GuidancePoint with Lazy loading
  /// </summary>
  public class LazyGuidancePoint : GuidancePoint
  {
    private Func<ElleVo.Common.Coordinates.Geographic2D> getGeographic2DFunc;

    private Func<Length> getElevationFunc;

    public LazyGuidancePoint(IUniqueName item)
      : base(item)
    {
    }

    public LazyGuidancePoint(string topLevelCategory) : this(new UniqueCategory(topLevelCategory))
    {
    }

    /// <summary>
    /// Only the getter is overridden: assigning Geographic2D still runs the base setter, but this
    /// getter never reads that stored value.
    /// </summary>
    public override LazyGeographic2D Geographic2D
    {
      get
      {
        // With no delegate set, the Invalid value converted to a Geographic2D is returned in its
        // place.
        return getGeographic2DFunc?.Invoke() ??
               (Common.Coordinates.Geographic2D) LazyGeographic2D.Invalid;
      }
    }

    public override Length Elevation
    {
      get
      {
        // With no delegate set, Length.Invalid is returned.
        return getElevationFunc?.Invoke() ?? Length.Invalid;
      }
    }

    /// <summary>
    /// Use these funcs to set the lazy members
    /// </summary>
    public void Update(Func<Common.Coordinates.Geographic2D> getGeographic2D ,  Func<Length> getElevation)
    {
      this.getGeographic2DFunc = getGeographic2D;
      this.getElevationFunc = getElevation;
      // Listeners are notified once, after both delegates have been replaced.
      this.NotifyUpdated();
    }
  }
}
