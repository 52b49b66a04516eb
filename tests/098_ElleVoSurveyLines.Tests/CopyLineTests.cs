/*
 * Checks that CopyLineOptions clamps MaxNodeSpacing to the range of 100 m to 500 km, and that
 * CopyLine rejects a null line.
 */
using System;
using ElleVo.Common.Units;
using Xunit;

namespace ElleVo.SurveyLines.Tests
{
    public class CopyLineTests
    {
        [Fact]
        public void NodeSpacingOfACopy_IsHeldBetween100MetresAnd500Kilometres()
        {
            // A spacing of 50 m is below the floor, so it is raised to 100 m.
            var options = new CopyLineOptions { MaxNodeSpacing = Length.FromMetres(50) };
            Assert.Equal(100.0, options.MaxNodeSpacing.Metres, 6);

            options.MaxNodeSpacing = Length.FromMetres(1000000);
            Assert.Equal(500000.0, options.MaxNodeSpacing.Metres, 6);

            options.MaxNodeSpacing = Length.FromMetres(2500);
            Assert.Equal(2500.0, options.MaxNodeSpacing.Metres, 6);
        }

        [Fact]
        public void CopyLine_WithoutALineOrOptions_Throws()
        {
            // The true argument lets Activator call a non-public constructor.
            var service = (ISurveyLineService)Activator.CreateInstance(typeof(SurveyLineService), true);

            Assert.Throws<ArgumentNullException>(() => service.CopyLine(null, new CopyLineOptions()));
            // The failed copy adds no line.
            Assert.Empty(service.SurveyLines);
        }
    }
}
