/*
 * Angle view model variant whose saved edits pass through NormalizePositive; an Angle converts to
 * it implicitly using the default display format.
 */
namespace ElleVo.Common.Units
{
  public class AnglePositiveViewModel : AngleViewModel
  {
    public static implicit operator AnglePositiveViewModel(Angle value)
    {
      return new AnglePositiveViewModel { Format = Angle.DefaultDisplayFormat, Angle = value };
    }

    public static explicit operator Angle(AnglePositiveViewModel n)
    {
      return n.Angle;
    }

    /// <summary>
    /// Used by the implicit conversion, which then sets Format and Angle through its object
    /// initializer.
    /// </summary>
    private AnglePositiveViewModel()
    {

    }
    public AnglePositiveViewModel(Angle value, string format = null) : base(value, format)
    {

    }

    public override void SaveChanges()
    {
      this.Angle = Angle.Parse(CurrentValue).NormalizePositive();
    }
  }
}
