using System.Collections.Generic;

namespace ElleVo.Common
{
    /// <summary>
    /// A set of named numeric values, e.g. the sources of a data monitor that an expression reads by name.
    /// </summary>
    public interface IKeyedValue
    {
        /// <summary>
        /// The names whose values can be read.
        /// </summary>
        ICollection<string> Keys { get; }

        /// <summary>
        /// The current value of <paramref name="key"/>; NaN where there is none.
        /// </summary>
        double GetValue(string key);
    }
}
