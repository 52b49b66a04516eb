using ElleVo.NetworkServices.RemoteWorkspace.ProtoBuf;
using Google.Protobuf;
using Xunit;

namespace ElleVo.NetworkService.Tests
{
    /// <summary>
    /// The reply a station sends to a remote workspace command, in protobuf's wire format.
    /// </summary>
    public class RemoteWorkspaceMessageTests
    {
        [Fact]
        public void ReplyIsReadFromTheWireFormat()
        {
            // Worked by hand from the protobuf encoding: tag (field << 3 | wire type), value.
            // 08 05: seqNumber (1, varint) = 5; 10 01: sucess (2, varint) = true;
            // 1A 02 6F 6B: errorMsg (3, length 2) = "ok"; 2A 00: getWorkspaceConfigResponse (5),
            // an empty message.
            byte[] wire = { 0x08, 0x05, 0x10, 0x01, 0x1A, 0x02, 0x6F, 0x6B, 0x2A, 0x00 };

            var response = RemoteResponse.Parser.ParseFrom(wire);

            Assert.Equal(5, response.SeqNumber);
            Assert.True(response.Sucess);
            Assert.Equal("ok", response.ErrorMsg);
            Assert.Equal(RemoteResponse.CmdOneofCase.GetWorkspaceConfigResponse, response.CmdCase);
            Assert.Null(response.GetWorkspaceIdsResponse);
            Assert.Equal(wire, response.ToByteArray());
            // The message's descriptor (from the reconstructed RemoteWorkspace.proto) names it.
            Assert.Equal("RemoteResponse", RemoteResponse.Descriptor.Name);
        }
    }
}
