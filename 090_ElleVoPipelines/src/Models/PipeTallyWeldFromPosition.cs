using ElleVo.Common.Coordinates;
using ElleVo.Common.Interfaces;
using ElleVo.Common.Units;
using ElleVo.Framework;
using ElleVo.Pipelines.ViewModels;
using System;
using System.ComponentModel.Composition;
using System.Threading.Tasks;

namespace ElleVo.Pipelines.Models
{
    /// <summary>
    /// Anchors a pipe tally weld to a position (a fix or a picked point): the user chooses the
    /// tally and the weld, which then takes its station and depth from the position.
    /// </summary>
    [Export(typeof(IAcceptPosition))]
    internal class PipeTallyWeldFromPosition : IAcceptPosition
    {
        private readonly IPipeTallyService pipeTallyService;

        [ImportingConstructor]
        public PipeTallyWeldFromPosition(IPipeTallyService pipeTallyService)
        {
            this.pipeTallyService = pipeTallyService;
        }

        public Guid Id { get; } = new Guid("{5B0F2D63-8C8E-4C1B-9B55-0C8B7E6A1D34}");

        public string Name => "Anchor Pipe Tally Weld";

        public string Description => "Anchor a pipe tally weld at the position";

        public bool RequireMultiplePoints => false;

        public bool RequireSinglePoint => true;

        public Task AcceptPosition(string name, string description, string category, Geographic2D geographic2D, Length elevation, bool showDialog)
        {
            try
            {
                DialogHelper.ShowDialog(new AnchorPipeTallySectionViewModel(pipeTallyService, geographic2D, elevation));
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message, "Error");
            }

            return Task.CompletedTask;
        }
    }
}
