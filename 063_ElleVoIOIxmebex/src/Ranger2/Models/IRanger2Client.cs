using ElleVo.Common.Extensions;

namespace ElleVo.IO.Ixmebex.Ranger2.Models
{
    // Use JSON Messaging for Control of the Ranger system

    internal interface IRanger2Client
    {
        /// <summary>
        /// Sends a JSON control message to the Ranger 2 system.
        /// </summary>
        void SendMessage( string jsonString );
    }
}
