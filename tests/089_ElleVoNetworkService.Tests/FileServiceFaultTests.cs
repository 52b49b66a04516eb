/*
 * Serializes a FileServiceFault to an in-memory stream with a DataContractSerializer, reads it
 * back, and checks that the message given to its constructor survives the round trip.
 */
using System.IO;
using System.Runtime.Serialization;
using ElleVo.NetworkServices.DataService;
using Xunit;

namespace ElleVo.NetworkService.Tests
{
    public class FileServiceFaultTests
    {
        // The fault a file service sends back carries its message to the caller.
        [Fact]
        public void Fault_CarriesItsMessageOverTheWire()
        {
            var serializer = new DataContractSerializer(typeof(FileServiceFault));
            using (var stream = new MemoryStream())
            {
                serializer.WriteObject(stream, new FileServiceFault("File not found: route.xml"));
                // The stream is rewound after writing; otherwise ReadObject would start at the end
                // and find nothing to read.
                stream.Position = 0;

                Assert.Equal("File not found: route.xml", ((FileServiceFault)serializer.ReadObject(stream)).Message);
            }
        }
    }
}
