/*
 * Rejects every value except the first one after each Trigger call; several Triggers before that
 * value still release only one, since the flag is cleared on acceptance.
 */
namespace ElleVo.NavViewCore.Observations.Aggregator
{
    public class SnapShotNext<T> : IDecimationStrategy<T>
    {
        private bool isTriggered;

        public SnapShotNext()
        {
            isTriggered = false;
        }

        public bool AcceptValue(T value)
        {
            if (isTriggered)
            {
                isTriggered = false;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Accept next time value via AcceptValue
        /// </summary>
        public void Trigger()
        {
            isTriggered = true;
        }
    }
}
