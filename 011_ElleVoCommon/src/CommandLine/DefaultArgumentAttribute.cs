using System;

namespace ElleVo.Common.CommandLine
{
    /// <summary>
    /// Represents an argument without stating it's name.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class DefaultArgumentAttribute : ArgumentAttribute
    {
        /// <summary>Initializes a new instance of the <see cref="DefaultArgumentAttribute"/> class.</summary>
        /// <param name="type"><see cref="ArgumentType"/> is if the argument is mandatory or optional.</param>
        public DefaultArgumentAttribute(ArgumentType type)
            : base(type)
        {
        }
    }
}
