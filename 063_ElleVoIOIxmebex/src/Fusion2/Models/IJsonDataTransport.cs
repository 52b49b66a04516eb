using ElleVo.Common.Extensions;

//
// base layer of the four layer comms implementation ( Transport -> Link -> Protocol -> Device )
//


namespace ElleVo.IO.Ixmebex.Fusion2.Models
{
    /// <summary>
    /// Converts JSON text to bytes for the wire and back.
    /// </summary>
    internal interface IJsonDataTransport
    {
        // next comms layer down from the Application Layer
        byte[] ToWireFormat( string json );
        /// <summary>
        /// Decodes only count bytes starting at index, so a buffer can hold part of a stream.
        /// </summary>
        string FromWireFormat( byte[] bytes, int index, int count );
    }

}
