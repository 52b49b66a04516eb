using System.Collections.Generic;

namespace ElleVo.IO.TrdiPD4.Models
{
    /// <summary>
    /// Interface for classes that construct command sets
    /// </summary>
    internal interface ICommandSet
    {
        /// <summary>
        /// List of commands in the command set.
        /// </summary>
        IEnumerable<string> Commands { get; }

        /// <summary>
        /// Update the command set from the list of commands.
        /// </summary>
        /// <param name="data">New commands to add to the command set.</param>
        void UpdateFromCommands(IEnumerable<string> data);
    }
}
