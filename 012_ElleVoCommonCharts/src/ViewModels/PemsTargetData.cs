/*
 * Holds one target's range, bearing, position and display age, with degree views of the bearing
 * and a check that the target is usable.
 */
namespace ElleVo.Common.Charts.ViewModels
{
  using Units;

  public class PemsTargetData : ViewModel.BindableObject, IPemsTargetData
  {
    private double vintage;

    #region Constructors and Destructors

    /// <summary>
    /// Starts with an empty bearing, zero range and a Vintage of 100; X and Y keep their defaults.
    /// </summary>
    public PemsTargetData()
    {
      Bearing = Angle.Empty;
      Range = Length.FromDistance(0);
      Vintage = 100.0;
    }

    #endregion

    #region Public Properties

    public string Name { get; set; }

    public Length Range { get; set; }

    public Angle Bearing { get; set; }

    public Length X { get; set; }
    public Length Y { get; set; }

    public int PriorityIndex { get; set; }

    public double RangeValue => Range.DistanceValue;

    public double BearingValue
    {
      get
      {
        Angle a = Bearing;
        a = a.NormalizePositive();
        return a.DecimalDegrees;
      }
    }

    /// <summary>
    /// Adds 180 degrees and normalizes, giving the opposite direction in degrees.
    /// </summary>
    public double ReverseBearingValue
    {
      get
      {
        Angle a = Bearing;
        a = a.Add(Angle.FromDegrees(180));
        a = a.Normalize();
        return a.DecimalDegrees;
      }
    }

    public double Vintage
    {
      get { return vintage; }
      set
      {
        vintage = value;
        NotifyOfPropertyChange(() => Vintage);
      }
    }

    /// <summary>
    /// Bearing, Range, X and Y must all be valid, and Range, X and Y must also differ from positive
    /// infinity.
    /// </summary>
    public bool IsValid()
    {
      bool isValid = Bearing.IsValid &&
                     Range.IsValid &&
                     Range != Length.PositiveInfinity &&
                     X.IsValid &&
                     X != Length.PositiveInfinity &&
                     Y != Length.PositiveInfinity &&
                     Y.IsValid;
      return isValid;
    }

    #endregion
  }
}
