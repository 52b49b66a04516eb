using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace ElleVo.Acoustics.IO.Ranger2
{
    /// <summary>
    /// Thrown when a Ranger 2 reply carries Error elements; the message joins their texts.
    /// </summary>
    public class ErrorResponseException : Exception
    {
        public ErrorResponseException(IEnumerable<XElement> errors)
            : base("Ranger 2 error response: " + string.Join("; ", errors.Select(i => i.ToString(SaveOptions.DisableFormatting))))
        {
        }
    }
}
