using System;
using System.Xml.Linq;

namespace ElleVo.Acoustics.IO.Ranger2
{
    /// <summary>
    /// Thrown when a Ranger 2 reply lacks the value that the request asked for.
    /// </summary>
    public class UnexpectedResponseException : Exception
    {
        public UnexpectedResponseException(XElement reply)
            : base($"Ranger 2 reply without the requested value: {reply}")
        {
        }
    }
}
