/*
 * Declares an epoch setting for time-dependent operations, plus the manually selectable transform
 * kinds.
 */
namespace ElleVo.Geodetics.Transforms
{
    public interface ITimeDependentOperationMethod
    {
        double CurrentEpoch { get; set; }
    }

    public enum ManualTransforms
    {
        CoordinateFrameRotation = 0,
        NADCON = 1,
    }
}
