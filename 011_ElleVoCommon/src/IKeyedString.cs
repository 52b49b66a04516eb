using System.Collections.Generic;

namespace ElleVo.Common
{
    /// <summary>
    /// A set of named values read as display text.
    /// </summary>
    public interface IKeyedString
    {
        /// <summary>
        /// The names whose text can be read.
        /// </summary>
        ICollection<string> Keys { get; }

        /// <summary>
        /// The current text of <paramref name="key"/>; empty where there is none.
        /// </summary>
        string GetString(string key);
    }
}
