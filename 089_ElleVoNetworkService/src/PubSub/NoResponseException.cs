namespace ElleVo.NetworkService.PubSub
{
    /// <summary>
    /// Raised when a command sent over publish/subscribe gets no response within its timeout.
    /// </summary>
    public class NoResponseException : PubSubException
    {
        public NoResponseException()
            : base("No response to the command within the timeout.")
        {
        }
    }
}
