/*
 * Per-value accept test; contravariance lets an IDecimationStrategy<object> serve any T.
 */
namespace ElleVo.NavViewCore.Observations.Aggregator
{
    public interface IDecimationStrategy<in T>
    {
        bool AcceptValue(T value);
    }
}
