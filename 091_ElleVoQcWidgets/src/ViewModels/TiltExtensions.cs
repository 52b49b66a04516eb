/*
 * Turns a tilt angle into a level-bubble angle: add 180 degrees, then NormalizePositive.
 */
namespace ElleVo.QcWidgets.ViewModels {
  using Common.Units;

  static class TiltExtensions {
    public static Angle FromTiltToLevelBubble( this Angle value ) => value.AddDegrees( 180 ).NormalizePositive();
  }
}
