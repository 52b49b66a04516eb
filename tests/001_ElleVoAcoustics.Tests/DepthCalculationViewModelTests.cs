/*
 * Checks that choosing a geopotential CTD method again after RevertChanges still reaches the view
 * model's local config and counts as a change. Two stubs feed the view model. One lists no
 * profiles. The other answers every editing call with an empty list, null or true, so no service
 * call can fail the test.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using ElleVo.Acoustics.Models;
using ElleVo.Acoustics.ViewModels;
using Xunit;

namespace ElleVo.Acoustics.Tests
{
    public class DepthCalculationViewModelTests
    {
        private class NoProfiles : IProfileSummaryProvider
        {
            public IEnumerable<Profile> Profiles => new Profile[0];
        }

        private class AcceptingEditingService : IDepthCalcEditingService
        {
            public Task<List<DepthCalcConfig>> GetPressureToDepthCalculationsAsync(int surveyId, CancellationToken token, bool isSilent) => Task.FromResult(new List<DepthCalcConfig>());
            public Task<DepthCalcConfig> GetPressureToDepthCalculationAsync(int id, CancellationToken token, bool silent) => Task.FromResult<DepthCalcConfig>(null);
            public Task<bool> UpdateDepthCalcConfig(DepthCalcConfig config, CancellationToken token, bool isSilent) => Task.FromResult(true);
            public Task<bool> RemovePressureToDepthCalculationAsync(int selectedItemId, CancellationToken cancellationToken, bool silent) => Task.FromResult(true);
        }

        [Fact]
        public void GeopotentialMethodPickedAgainAfterRevertIsKept()
        {
            // The config starts at B6 and other is the first listed method with a different code,
            // so each pick differs from the starting value.
            var config = new DepthCalcConfig { GeopotentialCtdMethodCode = "B6" };
            var vm = new DepthCalculationViewModel(config, new AcceptingEditingService(), new NoProfiles());
            var other = vm.GeopotentialCtdMethods.First(m => m.Code != "B6");

            vm.GeopotentialCtdMethod = other;
            // The second pick sets the same object as before the revert, and it must still
            // register.
            vm.RevertChanges();
            vm.GeopotentialCtdMethod = other;

            Assert.Equal(other.Code, vm.LocalConfig.GeopotentialCtdMethodCode);
            Assert.True(vm.HasChanges());
        }
    }
}
