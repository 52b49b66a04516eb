using ElleVo.Common.Extensions;

//
// base layer of the four layer comms implementation ( Transport -> Link -> Protocol -> Device )
//
// Implements RCXML Transport Layer
// -----------------------------------------------------

namespace ElleVo.IO.Ixmebex.Ranger2.Models
{
    /// <summary>
    /// Converts RCXML text to bytes for the wire and back.
    /// </summary>
    internal interface IRcXmlTransport
    {
        // next comms layer down from the Application Layer
        byte[] ToWireFormat( string xml );
        /// <summary>
        /// Decodes only count bytes starting at index within the given buffer.
        /// </summary>
        string FromWireFormat( byte[] bytes, int index, int count );
    }


}
