/*
 * Pairs a point-to-route guidance calculation with a parent group layer by passing both to the
 * base view model's constructor.
 */
using ElleVo.Guidance.Calculations;
using ElleVo.Guidance.Models;
using ElleVo.Maps3DX.MapLayers;
using ElleVo.ResourceLibrary;

namespace ElleVo.Guidance.ViewModels
{
    public class PointToRouteGuidanceMap3DxViewModel : GuidanceMap3DxViewModel
    {
        public PointToRouteGuidanceMap3DxViewModel(PointToRouteGuidance guidanceCalculation, GroupLayer parentLayer)
            : base(guidanceCalculation, parentLayer)
        {

        }

        /// <summary>
        /// The override does not call the base, so an Update call does nothing here.
        /// </summary>
        public override void Update()
        {
        }
    }
}
