/*
 * Adds no members; the constructor hands the aiding config and system unchanged to
 * SvsAidingSectionViewModel, which supplies all behaviour.
 */
using ElleVo.IO.Lodestar.Models;

namespace ElleVo.IO.Lodestar.ViewModels
{
    internal class DirectSvsAidingViewModel : SvsAidingSectionViewModel
    {
        public DirectSvsAidingViewModel(SvsAidingConfig config, LodestarSystem lodestarSystem) : base(config, lodestarSystem)
        {

        }
    }
}
