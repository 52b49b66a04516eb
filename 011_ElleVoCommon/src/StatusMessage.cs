namespace ElleVo.Common
{
    /// <summary>
    /// The outcome of a check: whether it passed, and a message saying why.
    /// </summary>
    public class StatusMessage
    {
        public StatusMessage(bool status, string message)
        {
            Status = status;
            Message = message;
        }

        /// <summary>
        /// True when the check passed.
        /// </summary>
        public bool Status { get; }

        public string Message { get; }
    }
}
