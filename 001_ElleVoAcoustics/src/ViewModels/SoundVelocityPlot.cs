/*
 * Holds one shared list of sound velocity view models, reached through the static Instance
 * property.
 */
using System.Collections.Generic;

namespace ElleVo.Acoustics.ViewModels
{
    public class SoundVelocityPlot : List<SoundVelocityViewModel>
    {
        public static SoundVelocityPlot Instance { get { return instance; } }
        private static SoundVelocityPlot instance = new SoundVelocityPlot();
    }
}
