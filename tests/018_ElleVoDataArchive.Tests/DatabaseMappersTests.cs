/*
 * Checks that the Invalid value of Length and of LinearAcceleration becomes a null database value
 * rather than a number.
 */
using ElleVo.Common.Units;
using ElleVo.DataArchive.DataAccess;
using Xunit;

namespace ElleVo.DataArchive.Tests
{
    public class DatabaseMappersTests
    {
        [Fact]
        public void InvalidValuesMapToNull()
        {
            Assert.Null(Length.Invalid.ToNullableDbValue());
            Assert.Null(LinearAcceleration.Invalid.ToNullableDbValue());
        }
    }
}
