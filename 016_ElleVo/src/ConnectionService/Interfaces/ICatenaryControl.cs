using System;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Interfaces;
using ElleVo.Common.Units;

namespace ElleVo.ConnectionService.Interfaces
{
    /// <summary>
    /// Catenary data together with the commands that change the line.
    /// </summary>
    public interface ICatenaryControl : ICatenaryData
    {
        // commands
        void CalibrateLine(Force targetTension);
        void SetNewEndB(IUniqueName guidancePointName);
        void SetPayout(Length payout);
        void SetPayoutCMinusO(Length cmo);

        // catenary data access
        void HookChangedEvent(Action eventHandler);
        /// <summary>
        /// This is raised after calibration with the line's id and a projected position.
        /// </summary>
        event EventHandler<Tuple<string, Projected3D>> CalibrationComplete; // String key is the id of the line having just been calibrated.
    }
}
