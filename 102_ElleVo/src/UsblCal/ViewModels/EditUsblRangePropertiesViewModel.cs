/*
 * Edits several USBL range epochs at once through shared properties. Each getter returns the
 * common value when all epochs agree, and Length.Invalid, or null for IsUsed, when they differ.
 * Each setter writes the value into every epoch. No copy is kept here: change tracking and revert
 * go to each epoch's HasChanges and RevertChanges.
 */
using ElleVo.Framework;
using ElleVo.UsblCal.Models;
using ElleVo.Common.Units;
using System.Collections.Generic;
using System.Linq;

namespace ElleVo.UsblCal.ViewModels
{
	public class EditUsblRangePropertiesViewModel : SaveableScreen
	{
		/// <summary>
		/// Enumerated afresh on every read, so Count and the Varies checks run over the epochs each
		/// time.
		/// </summary>
		private readonly IEnumerable<UsblEpochViewModel> epochs;

		public EditUsblRangePropertiesViewModel(IEnumerable<UsblEpochViewModel> epochs, IEnumerable<StationData> availableStations, DialogButtons buttons = DialogButtons.Ok | DialogButtons.Cancel | DialogButtons.Apply) : base(buttons)
		{
			DisplayName = "Edit USBL Range Epochs";
			this.epochs = epochs;
		}

		private bool StationVaries => epochs.Select(s => s.Station).Distinct().Count() > 1;

		/// <summary>
		/// True when the epochs hold more than one distinct value; sigmas 0.5, 0.5 and 0.7 give
		/// two, so SigmaX reads as Length.Invalid.
		/// </summary>
		private bool SigmaXVaries => epochs.Select(s => s.SigmaSourceX).Distinct().Count() > 1;

		private bool SigmaYVaries => epochs.Select(s => s.SigmaSourceY).Distinct().Count() > 1;

		private bool SigmaZVaries => epochs.Select(s => s.SigmaSourceZ).Distinct().Count() > 1;

		private bool RangeAccuracyVaries => epochs.Select(s => s.RangeAccuracy).Distinct().Count() > 1;

		private bool IsUsedVaries => epochs.Select(d => d.IsUsed).Distinct().Count() > 1;

		public int Count => epochs.Count();

		public Length SigmaX
		{
			get
			{
				if(!SigmaXVaries)
					return epochs.First().SigmaSourceX;
				return Length.Invalid;
			}
			set
			{ 
				foreach(var epoch in epochs)
					epoch.SigmaSourceX = value;

				NotifyOfPropertyChange(nameof(SigmaX));
			}
		}

		public Length SigmaY
		{
			get
			{
				if (!SigmaYVaries)
					return epochs.First().SigmaSourceY;
				return Length.Invalid;
			}
			set
			{
				foreach (var epoch in epochs)
					epoch.SigmaSourceY = value;

				NotifyOfPropertyChange(nameof(SigmaY));
			}
		}

		public Length SigmaZ
		{
			get
			{
				if (!SigmaZVaries)
					return epochs.First().SigmaSourceZ;
				return Length.Invalid;
			}
			set
			{
				foreach (var epoch in epochs)
					epoch.SigmaSourceZ = value;

				NotifyOfPropertyChange(nameof(SigmaZ));
			}
		}

		public Length RangeAccuracy
		{
			get
			{
				if (!RangeAccuracyVaries)
					return epochs.First().RangeAccuracy;
				return Length.Invalid;
			}
			set
			{
				foreach (var epoch in epochs)
					epoch.RangeAccuracy = value;

				NotifyOfPropertyChange(nameof(RangeAccuracy));
			}
		}

		public bool? IsUsed
		{
			get
			{
				if (!IsUsedVaries)
					return epochs.FirstOrDefault().IsUsed;
				return null;
			}
			set
			{
				// A null value, the mixed state, changes no epoch but still raises the
				// notification.
				foreach (var epoch in epochs)
					if (value.HasValue)
						epoch.IsUsed = value.Value;

				NotifyOfPropertyChange(nameof(IsUsed));
			}
		}

		public override bool HasChanges()
		{
			// Returns true at the first epoch that reports changes.
			foreach (var epoch in epochs)
				if (epoch.HasChanges())
					return true;

			return false;
		}

		/// <summary>
		/// Nothing to do, since the setters write straight into the epochs.
		/// </summary>
		public override void SaveChanges()
		{
		}

		public override void RevertChanges()
		{
			// Only epochs that report changes are reverted.
			foreach(var epoch in epochs)
				if (epoch.HasChanges())
					epoch.RevertChanges();
		}
	}
}
