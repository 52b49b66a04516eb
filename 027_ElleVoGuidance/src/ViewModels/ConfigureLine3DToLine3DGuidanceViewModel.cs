/*
 * Configures a guidance that runs from one 3D line to another, letting the user pick both lines
 * from the application's guidance objects. The selections start from the guidance's current items.
 * On save they are written back through SetTrackFromItem and SetTrackToItem before the base class
 * saves its own settings. The 2D and 3D graphics editors are created in the constructor.
 */
using ElleVo.Common.Interfaces;
using ElleVo.Framework;
using ElleVo.Guidance.Calculations;
using ElleVo.Guidance.Models;
using ElleVo.NavViewCore.Guidance;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ElleVo.Maps;
using Caliburn.Micro;
using ElleVo.Maps.ViewModels;
namespace ElleVo.Guidance.ViewModels
{
	public class ConfigureLine3DToLine3DGuidanceViewModel : ConfigureGuidanceCalculationViewModel
	{
		#region CTORS
        public ConfigureLine3DToLine3DGuidanceViewModel(Line3DToLine3DGuidance guidanceCalculation, DialogButtons dialogButtons = DialogButtons.SaveCancel)
			: base(guidanceCalculation, dialogButtons)
		{
			DisplayName = "3D Line to Line";
			SelectedFromItem = guidanceCalculation.FromItem;
			SelectedToItem = guidanceCalculation.ToItem;
			this.ConfigureCalculationGraphicsViewModel = ConfigureCalculationGraphicsViewModelFactory.Create(guidanceCalculation.Graphics);
			this.ConfigureCalculationGraphics3DViewModel = new ConfigureCalculationGraphics3DViewModel(guidanceCalculation.Graphics3D);
		}
		#endregion

		#region PROPS
		public Line3DToLine3DGuidance Line3DToLine3DGuidance
		{
			get { return GuidanceCalculation as Line3DToLine3DGuidance; }
		}

		public IEnumerable<IGuidanceObject> FromItems
		{
			get
			{
				// None always comes first so a selection can be cleared; after it come all
				// Guidance3DLine items from the guidance object service, looked up again on every
				// enumeration.
				yield return Guidance3DLine.None;

				foreach(var i in Caliburn.Micro.IoC.Get<IGuidanceObjectService>().AllItems.Where(i => i is Guidance3DLine))
					yield return i;
			}
		}
		
		public IEnumerable<IGuidanceObject> ToItems
		{
			get
			{
				// Both pickers offer the same list.
				return FromItems;
			}
		}
		#endregion

		#region OVERRIDES
		public override bool HasChanges()
		{
			return base.HasChanges() ||
                   Line3DToLine3DGuidance.FromItem != SelectedFromItem ||
				   Line3DToLine3DGuidance.ToItem != SelectedToItem;
		}

		public override void SaveChanges()
		{
            // The as casts pass null for any selection that is not a Guidance3DLine.
            Line3DToLine3DGuidance.SetTrackFromItem(SelectedFromItem as Guidance3DLine);
            Line3DToLine3DGuidance.SetTrackToItem(SelectedToItem as Guidance3DLine);

            base.SaveChanges();
		}

		public override void RevertChanges()
		{
            SelectedFromItem = Line3DToLine3DGuidance.FromItem;
            SelectedToItem = Line3DToLine3DGuidance.ToItem;
            base.RevertChanges();
		}
		#endregion
	}
}
