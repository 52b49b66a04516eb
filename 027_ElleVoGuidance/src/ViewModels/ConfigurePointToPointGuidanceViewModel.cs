/*
 * Editor for a point-to-point calculation. Both ends are picked from the same list of guidance
 * points. The stored ends, name, sharing and graphics are loaded at construction and written back
 * or restored through the overridden save and revert.
 */
using System.Collections.Generic;
using System.Linq;
using ElleVo.Guidance.Calculations;
using ElleVo.Guidance.Models;
using ElleVo.NavViewCore.Guidance;
using Caliburn.Micro;

namespace ElleVo.Guidance.ViewModels
{
    public class ConfigurePointToPointGuidanceViewModel : ConfigureGuidanceCalculationViewModel
    {
        public ConfigurePointToPointGuidanceViewModel(PointToPointGuidance guidanceCalculation, ElleVo.Framework.DialogButtons dialogButtons = ElleVo.Framework.DialogButtons.OK | ElleVo.Framework.DialogButtons.Cancel)
            : base(guidanceCalculation, dialogButtons)
        {
            DisplayName = "Point to Point";
            // The base selection fields are still null here, so these assignments store the ends
            // without regenerating the calculation name.
            SelectedFromItem = guidanceCalculation.FromItem;
            SelectedToItem = guidanceCalculation.ToItem;
            ConfigureCalculationGraphicsViewModel = ConfigureCalculationGraphicsViewModelFactory.Create(guidanceCalculation.Graphics);
            ConfigureCalculationGraphics3DViewModel = new ConfigureCalculationGraphics3DViewModel(guidanceCalculation.Graphics3D);
        }

        public PointToPointGuidance PointToPointGuidance
        {
            get { return GuidanceCalculation as PointToPointGuidance; }
        }

        public IEnumerable<IGuidanceObject> FromItems
        {
            get
            {
                yield return ElleVo.Guidance.Models.GuidancePoint.None;
                foreach (var item in IoC.Get<IGuidanceObjectService>().AllItems.Where(i => i is IGuidancePoint))
                {
                    yield return item;
                }
            }
        }

        /// <summary>
        /// Same contents as FromItems: the none placeholder, then every point the object service
        /// holds when enumerated.
        /// </summary>
        public IEnumerable<IGuidanceObject> ToItems
        {
            get
            {
                yield return ElleVo.Guidance.Models.GuidancePoint.None;
                foreach (var item in IoC.Get<IGuidanceObjectService>().AllItems.Where(i => i is IGuidancePoint))
                {
                    yield return item;
                }
            }
        }

        public override bool HasChanges()
        {
            // Either end differing from the stored one marks the screen as changed, as do the
            // shared fields.
            return base.HasChanges() || PointToPointGuidance.FromItem != SelectedFromItem || PointToPointGuidance.ToItem != SelectedToItem;
        }

        public override void SaveChanges()
        {
            // Ends are set before base.SaveChanges, which raises the configuration-changed
            // notification last.
            PointToPointGuidance.SetTrackFromItem(SelectedFromItem as IGuidancePoint);
            PointToPointGuidance.SetTrackToItem(SelectedToItem as IGuidancePoint);
            base.SaveChanges();
        }

        public override void RevertChanges()
        {
            // Restoring the ends can rename through the base setters; the base revert that follows
            // puts the stored name back.
            SelectedFromItem = PointToPointGuidance.FromItem;
            SelectedToItem = PointToPointGuidance.ToItem;
            base.RevertChanges();
        }
    }
}
