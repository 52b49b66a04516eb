using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using ElleVo.UsblCal.Models;
using Xunit;

namespace ElleVo.UsblCal.Tests
{
    /// <summary>
    /// The misalignment solve's rule that it leaves its solution untouched when it cannot solve.
    /// (Epochs themselves are built through the working CRS of Geodesy.Instance, which is not
    /// available here, so a solve on made-up fixes cannot run.)
    /// </summary>
    public class CalibrationCalculationTests
    {
        [Fact]
        public async Task NoFixesGiveNoSolution()
        {
            var calculation = new UsblCalCalculation { CalculateScale = true };

            // No used fix gives a design matrix without rows, which cannot be built.
            await Assert.ThrowsAsync<ArgumentOutOfRangeException>(() => calculation.Calculate(new List<UsblEpoch>(), CancellationToken.None, new Progress<string>()));

            Assert.Equal(1.0, calculation.Scale);
            Assert.Equal(ElleVo.Common.Units.Angle.Empty, calculation.DeltaH);
        }
    }
}
