/*
 * Exception carrying only a message, with no extra data.
 */
using System;

namespace ElleVo.Gis.Symbology
{
    public class GisExpressionException : Exception
    {
        public GisExpressionException(string message)
            : base(message)
        {
        }
    }
}
