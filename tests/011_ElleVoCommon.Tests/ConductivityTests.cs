/*
 * Checks that parsing "1.5E3 mSm" reads the exponent (1.5 × 10³ = 1500) and takes the unit from
 * the text, mSm, over the default SM passed in.
 */
using System.Globalization;
using ElleVo.Common.Units;
using Xunit;

namespace ElleVo.Common.Tests
{
    public class ConductivityTests
    {
        [Fact]
        public void TextInExponentNotationKeepsItsValueAndUnit()
        {
            var conductivity = new Conductivity("1.5E3 mSm", CultureInfo.GetCultureInfo("en-US"), ConductivityUnit.SM);

            Assert.Equal(1500, conductivity.Value);
            Assert.Equal(ConductivityUnit.MSM, conductivity.Units);
        }
    }
}
