using System;
using System.Linq;
using ElleVo.Common.Units;
using ElleVo.ConnectionService.DitGo.Models;
using ElleVo.ConnectionService.DitGo.ViewModels;
using Xunit;

namespace ElleVo.ConnectionService.Tests
{
    public class CableBodiesViewModelTests
    {
        // Bodies A, B (marked) and C (next): deleting or copying a marked body keeps C the next
        // body; a copy put in at C becomes the next body.
        [Fact]
        public void NextBodyFollowsInsertAndDeleteOfBodies()
        {
            var config = new Config(Guid.NewGuid()) { NextBodyIndex = 2 };
            foreach (var (id, metres) in new[] { ("A", 100.0), ("B", 200.0), ("C", 300.0) })
                config.CableBodies.Add(new CableBodyItem { ItemId = id, CableDistance = Length.FromMetres(metres) });
            var viewModel = new CableBodiesViewModel(config);

            viewModel.SelectedCableBody = viewModel.CableBodies[0];
            viewModel.DeleteCableBodyCommand.Execute(null);
            Assert.Equal("C", viewModel.NextCableBody?.ItemId);

            viewModel.SelectedCableBody = viewModel.CableBodies[0];
            viewModel.InsertCableBodyCommand.Execute(null);
            Assert.Equal("C", viewModel.NextCableBody?.ItemId);

            viewModel.SelectedCableBody = viewModel.CableBodies.Single(i => i.ItemId == "C");
            viewModel.InsertCableBodyCommand.Execute(null);
            Assert.Equal("C_", viewModel.NextCableBody?.ItemId);
        }
    }
}
