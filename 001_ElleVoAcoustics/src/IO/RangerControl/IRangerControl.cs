using System;
using ElleVo.Common.Interfaces;

namespace ElleVo.Acoustics.IO.RangerControl
{
    /// <summary>
    /// NoControl is separate from Error.
    /// </summary>
    public enum ResponeState
    {
        Ok,
        Error,
        TimedOut,
        NoControl
    }

    /// <summary>
    /// Responsible for interacting with Ranger2Control which can monitor and configure a Ranger2 system
    /// and can act as a gateway for existing systems to use Ranger2 features.
    /// </summary>
    public interface IRangerControl : IUniqueName
    {
        void ActivateRemoteControl(bool isOn);

        void EraseDataBase();
        void AddBeacon(Interfaces.IUsblSensor beacon, TimeSpan queryInterval);

        void ActivateAcoustics(bool isOn);
    }

}
