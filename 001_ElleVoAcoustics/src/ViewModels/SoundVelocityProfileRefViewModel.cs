/*
 * Read-only wrapper that exposes a profile's Id, Name and time (formatted as user text) for
 * display. Each value is read from the model whenever it is requested.
 */
using System;
using ElleVo.Acoustics.Models;
using ElleVo.Common;
using ElleVo.Common.Extensions;
using ElleVo.Common.Time;
using ElleVo.Common.ViewModel;

namespace ElleVo.Acoustics.ViewModels
{
    public class SoundVelocityProfileRefViewModel : BindableObject
    {
        public SoundVelocityProfileRefViewModel(SoundVelocityProfile profile)
        {
            Model = profile;
        }

        public Guid Id => Model.Id;

        public SoundVelocityProfile Model { get; }
        public string Name => Model.Name;
        public string DateTime => Model.Time.ToUserString();
    }
}
