using System;

namespace ElleVo.Common.CommandLine
{
    /// <summary>
    /// Marks a field as a command line argument; the field's name is the argument's name.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class ArgumentAttribute : Attribute
    {
        /// <summary>Initializes a new instance of the <see cref="ArgumentAttribute"/> class.</summary>
        /// <param name="type"><see cref="ArgumentType"/> is if the argument is mandatory or optional.</param>
        public ArgumentAttribute(ArgumentType type)
        {
            Type = type;
        }

        /// <summary>
        /// Whether the argument is required, unique or may be given several times.
        /// </summary>
        public ArgumentType Type { get; }

        /// <summary>
        /// Text shown for the argument in the usage help.
        /// </summary>
        public string HelpText { get; set; }
    }
}
