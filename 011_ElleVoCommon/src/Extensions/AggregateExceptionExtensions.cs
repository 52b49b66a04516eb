using System;
using System.Linq;

namespace ElleVo.Common.Extensions
{
    public static class AggregateExceptionExtensions
    {
        /// <summary>
        /// The messages of all the exceptions that the aggregate holds, one a line.
        /// </summary>
        public static string ToAggregateExceptionString(this AggregateException exception)
        {
            return string.Join(Environment.NewLine, exception.Flatten().InnerExceptions.Select(e => e.Message));
        }
    }
}
