using System.Collections.Generic;
using System.Linq;
using Caliburn.Micro;
using ElleVo.IO.Lodestar.Config;
using ElleVo.IO.Lodestar.Models;

namespace ElleVo.IO.Lodestar.ViewModels
{
    /// <summary>
    /// The DVL tab: the settings that the unit lists under DVL and the port that receives the DVL
    /// input, as read from the unit.
    /// </summary>
    internal sealed class DvlViewModel : Screen
    {
        private readonly LodestarSystem lodestarSystem;

        public DvlViewModel(LodestarSystem lodestarSystem)
        {
            DisplayName = "DVL";
            this.lodestarSystem = lodestarSystem;
        }

        public Dvl Dvl => lodestarSystem.Config.Dvl;

        public string InputPort => Dvl.Config.DvlPort?.Name;

        public IEnumerable<string> Settings => Dvl.Settings.Select(item => item.Key + " " + item.Value);
    }
}
