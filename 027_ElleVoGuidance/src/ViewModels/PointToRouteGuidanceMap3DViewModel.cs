/*
 * Pairs a point-to-route guidance calculation with a 3D map layer by passing both straight to the
 * base view model's constructor.
 */
using ElleVo.Guidance.Calculations;
using ElleVo.Maps3D.Models;
using ElleVo.ResourceLibrary;
using System;


namespace ElleVo.Guidance.ViewModels
{
    public class PointToRouteGuidanceMap3DViewModel : GuidanceMap3DViewModel
    {
        public PointToRouteGuidanceMap3DViewModel(LayerControl layer, PointToRouteGuidance guidanceCalculation) : base(layer, guidanceCalculation)
        {
        }

        /// <summary>
        /// The override does not call the base, so guidance update events have no effect in this
        /// class.
        /// </summary>
        protected override void OnGuidanceUpdated(object sender, EventArgs e)
        {
        }
    }
}
