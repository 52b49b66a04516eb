using System;
using System.Globalization;
using System.Threading;

namespace ElleVo.IO.Rov.Tests
{
    /// <summary>
    /// Runs a call under a culture whose decimal separator is a comma.
    /// </summary>
    internal static class Culture
    {
        public static T Comma<T>(Func<T> func)
        {
            var old = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            try { return func(); }
            finally { Thread.CurrentThread.CurrentCulture = old; }
        }
    }
}
