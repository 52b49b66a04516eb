using System.Collections.Generic;
using ElleVo.NetworkService.Models;
using ElleVo.NetworkService.PubSub;
using Xunit;

namespace ElleVo.NetworkService.Tests
{
    public class UtilsTests
    {
        // A command's argument travels with its type name, which the receiving station reads
        // back; a generic type such as a list of integers comes back as that type.
        [Fact]
        public void CommandArgumentOfAGenericType_IsReadBackAsThatType()
        {
            var request = RequestFactory.Create("depths", new List<int> { 12, 40 });

            var arg = request.Arg.DeSerialize(request.TypeName);

            Assert.Equal(new List<int> { 12, 40 }, Assert.IsType<List<int>>(arg));
        }
    }
}
