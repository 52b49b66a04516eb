/*
 * Declares the single outbound operation of sending one JSON message string.
 */
using ElleVo.Common.Extensions;

namespace ElleVo.IO.Ixmebex.Fusion2.Models
{
    internal interface IFusion2Client
    {
        void SendMessage( string jsonString );
    }
}
