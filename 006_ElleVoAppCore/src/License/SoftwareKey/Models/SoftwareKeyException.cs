namespace ElleVo.AppCore.License.SoftwareKey.Models
{
    using System;
    using System.Runtime.Serialization;

    /// <summary>
    /// A licensing call to the SoftwareKey service failed; the message says which call and why, so
    /// it can be shown to the user as it is.
    /// </summary>
    [Serializable]
    public class SoftwareKeyException : Exception
    {
        public SoftwareKeyException()
        {
        }

        public SoftwareKeyException(string message)
            : base(message)
        {
        }

        public SoftwareKeyException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        protected SoftwareKeyException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
