/*
 * Editor for a calculation from a 3D point to a 3D line. It loads the stored from and to objects
 * and graphics settings and offers a point list and a 3D-line list for picking. The picks are
 * written back before the shared name, sharing and graphics handling runs.
 */
using System.Collections.Generic;
using System.Linq;
using ElleVo.Guidance.Calculations;
using ElleVo.Guidance.Models;
using ElleVo.NavViewCore.Guidance;
using Caliburn.Micro;
using ElleVo.Framework;

namespace ElleVo.Guidance.ViewModels
{
    public class ConfigurePoint3DToLine3DGuidanceViewModel : ConfigureGuidanceCalculationViewModel
    {
        public ConfigurePoint3DToLine3DGuidanceViewModel(Point3DToLine3DGuidance guidanceCalculation, DialogButtons dialogButtons = DialogButtons.OK | DialogButtons.Cancel)
            : base(guidanceCalculation, dialogButtons)
        {
            DisplayName = "3D Point to Line";
            SelectedFromItem = guidanceCalculation.FromItem;
            SelectedToItem = guidanceCalculation.ToItem;
            ConfigureCalculationGraphicsViewModel = ConfigureCalculationGraphicsViewModelFactory.Create(guidanceCalculation.Graphics);
            ConfigureCalculationGraphics3DViewModel = new ConfigureCalculationGraphics3DViewModel(guidanceCalculation.Graphics3D);
        }

        public Point3DToLine3DGuidance Point3DToLine3DGuidance
        {
            get { return GuidanceCalculation as Point3DToLine3DGuidance; }
        }

        /// <summary>
        /// The list starts with the none placeholder and then queries the object service again on
        /// every enumeration, so it reflects the objects present at that moment.
        /// </summary>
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

        public IEnumerable<IGuidanceObject> ToItems
        {
            get
            {
                yield return ElleVo.Guidance.Models.Guidance3DLine.None;
                foreach (var item in IoC.Get<IGuidanceObjectService>().AllItems.Where(i => i is ElleVo.Guidance.Models.Guidance3DLine))
                {
                    yield return item;
                }
            }
        }

        /// <summary>
        /// Besides the shared fields, a change of either selected object counts.
        /// </summary>
        public override bool HasChanges()
        {
            return base.HasChanges() || Point3DToLine3DGuidance.FromItem != SelectedFromItem || Point3DToLine3DGuidance.ToItem != SelectedToItem;
        }

        public override void SaveChanges()
        {
            // A selection that is not of the cast type is passed on as null.
            Point3DToLine3DGuidance.SetTrackFromItem(SelectedFromItem as IGuidancePoint);
            Point3DToLine3DGuidance.SetTrackToItem(SelectedToItem as ElleVo.Guidance.Models.Guidance3DLine);
            base.SaveChanges();
        }

        public override void RevertChanges()
        {
            // These setters may rename the calculation from the old and new items, so
            // base.RevertChanges runs last to restore the stored name.
            SelectedFromItem = Point3DToLine3DGuidance.FromItem;
            SelectedToItem = Point3DToLine3DGuidance.ToItem;
            base.RevertChanges();
        }
    }
}
