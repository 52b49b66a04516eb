/*
 * One fit's output, filled by RigidTransformLocalState's constructor: per-reference results in
 * input order, translation in metres, and rotation angles about X, Y and Z.
 */
using System.Collections.Generic;
using ElleVo.Common.Units;

namespace ElleVo.RelativePosition.Models
{
    internal class RigidTransformLocalResult
    {
        public RigidTransformLocalResult()
        {
            ReferencePoints = new List<ReferencePointLocalResult>();
        }
        
        public IList<ReferencePointLocalResult> ReferencePoints { get; set; }
        
        public Length TranslationX { get; set; }
        public Length TranslationY { get; set; }
        public Length TranslationZ { get; set; }
        
        public Angle RotationX { get; set; }
        public Angle RotationY { get; set; }
        public Angle RotationZ { get; set; }
    }
}
