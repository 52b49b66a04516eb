/*
 * Plain settable data holder for one USBL observation: UTC time, reference, X/Y/Z values each with
 * a sigma, a code, a used flag, and created and modified timestamps, keyed by UsblObsId, with no
 * logic of its own.
 */
using System;
using ElleVo.Common.Units;
using ElleVo.NavViewCore.Observations;

namespace ElleVo.UsblCal.Models
{
    public class UsblObservationEx
    {
        public int UsblObsId { get; set; }
        public DateTime UtcTime { get; set; }
        public ElleVo.NavViewCore.Observations.UsblReference UsblReference { get; set; }
        public Length XValue { get; set; }
        public Length YValue { get; set; }
        public Length ZValue { get; set; }
        public Length SigmaX { get; set; }
        public Length SigmaY { get; set; }
        public Length SigmaZ { get; set; }
        public string Code { get; set; }
        public bool IsUsed { get; set; }
        public DateTime CreatedTime { get; set; }
        public DateTime ModifiedTime { get; set; }
    }
}
