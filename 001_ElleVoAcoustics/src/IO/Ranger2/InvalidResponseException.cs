using System;
using System.Xml.Linq;

namespace ElleVo.Acoustics.IO.Ranger2
{
    /// <summary>
    /// Thrown when an element of a Ranger 2 reply is not of the type that the reader expects.
    /// </summary>
    public class InvalidResponseException : Exception
    {
        public InvalidResponseException(XElement element)
            : base($"Unexpected Ranger 2 response element: {element}")
        {
        }

        public InvalidResponseException(string message)
            : base(message)
        {
        }
    }
}
