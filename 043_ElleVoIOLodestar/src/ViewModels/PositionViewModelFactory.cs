/*
 * Maps a position aiding section to its device editor screen and passes the chosen dialog buttons
 * through. GPS, SUSBL and XPOS are handled, and any other section throws
 * ArgumentOutOfRangeException naming the parameter and value.
 */
using System;
using ElleVo.Framework;
using ElleVo.IO.Lodestar.Models;

namespace ElleVo.IO.Lodestar.ViewModels
{
    class PositionViewModelFactory
    {
        public static SaveableScreenAsync Create(LodestarSystem lodestar, PositionAidingSection section,
            DialogButtons buttons = DialogButtons.None)
        {
            switch (section)
            {
                case PositionAidingSection.GPS:
                    return new GpsViewModel(lodestar, buttons);
                case PositionAidingSection.SUSBL:
                    return new SUsblViewModel(lodestar, buttons);
                case PositionAidingSection.XPOS:
                    return new XPosViewModel(lodestar, buttons);
                default:
                    throw new ArgumentOutOfRangeException(nameof(section), section, null);
            }
        }
    }
}
