/*
 * Edits a working copy of a USBL calibration control config in a dialog, leaving the caller's
 * object untouched until save. The constructor copies the caller's config into local, and every
 * bound property reads and writes that copy. Choosing a vessel calculation stores its id on the
 * copy, refills the four vessel source lists from it and reselects the caller's saved sources.
 * HasChanges compares the copy with the caller's config, SaveChanges writes the copy into it, and
 * RevertChanges copies it back.
 */
using Caliburn.Micro;
using ElleVo.Framework;
using ElleVo.UsblCal.Models;
using System.Linq;
using static ElleVo.UsblCal.Models.VesselCalc;

namespace ElleVo.UsblCal.ViewModels
{
	public class EditCalibrationDataSourcesViewModel : SaveableScreen
	{
		/// <summary>
		/// Working copy edited by the dialog; all source and system properties read and write it.
		/// </summary>
		private UsblCalControlConfig local;
		/// <summary>
		/// The caller's config, written only by SaveChanges and otherwise read to find the saved
		/// calculation and sources.
		/// </summary>
		private UsblCalControlConfig model;
		/// <summary>
		/// Selected calculation, kept here because the config stores only its id.
		/// </summary>
		private VesselCalc calculation;

		public EditCalibrationDataSourcesViewModel(UsblCalControlConfig calControl, AvailableUsblCalData availableData, DialogButtons buttons = DialogButtons.None) : base(buttons)
		{
			DisplayName = "Usbl Calibration Data Sources";

			// The copy is made before any setter runs, since every setter writes into local.
			local = new UsblCalControlConfig(calControl);
			model = calControl;

			AvailableGeo2DSources = new BindableCollection<VesselDataSourceReference>();
			AvailableElevationSources = new BindableCollection<VesselDataSourceReference>();
			AvailableHeadingSource = new BindableCollection<VesselDataSourceReference>();
			AvailablePitchRollSource = new BindableCollection<VesselDataSourceReference>();
			// The lists are still empty here, so these four calls set every source on the copy to
			// null; setting the calculation below selects the caller's sources again.
			Geographic2DSource = AvailableGeo2DSources.FirstOrDefault();
			ElevationSource = AvailableElevationSources.FirstOrDefault();
			PitchRollSource = AvailablePitchRollSource.FirstOrDefault();
			HeadingSource = AvailableHeadingSource.FirstOrDefault();

			// The USBL system list is filled once and is not tied to the selected calculation.
			AvailableUsblSystems = new BindableCollection<UsblDataSourceReference>(availableData.UsblSources);
			Calculations = new BindableCollection<VesselCalc>(availableData.VesselCalcs);
			// Setting the calculation overwrites the copy's vessel calculation id and refills the
			// source lists, so a new dialog starts on the caller's calculation, or on the first one
			// when the caller's is not available.
			Calculation = Calculations.FirstOrDefault(s => s.Id == model.VesselCalcId) ?? Calculations.FirstOrDefault();
		}

		public BindableCollection<UsblDataSourceReference> AvailableUsblSystems { get; }

		public UsblDataSourceReference UsblSystemDataSource
		{
			get { return local.UsblSystemDataSource; }
			set
			{
				local.UsblSystemDataSource = value;
				NotifyOfPropertyChange(nameof(UsblSystemDataSource));
			}
		}

		public BindableCollection<VesselCalc> Calculations { get; }

		public VesselCalc Calculation
		{
			get { return calculation; }
			set
			{
				calculation = value;
				// A null calculation stores Guid.Empty as the id.
				local.VesselCalcId = value?.Id ?? System.Guid.Empty;
				// The refill reads the calculation field, so it must follow the assignment above.
				ResetAvailable();
				NotifyOfPropertyChange(nameof(Calculation));
			}
		}

		/// <summary>
		/// Clears all four lists, then fills them from the selected calculation's Geographic2D,
		/// Elevation, Heading and PitchRoll sources.
		/// </summary>
		private void ResetAvailable()
		{
			AvailableGeo2DSources.Clear();
			AvailableElevationSources.Clear();
			AvailableHeadingSource.Clear();
			AvailablePitchRollSource.Clear();

			// With no calculation the lists stay empty and the copy's four sources keep their last
			// values.
			if(calculation != null)
			{
				AvailableGeo2DSources.AddRange(calculation.Geographic2D);
				AvailableElevationSources.AddRange(calculation.Elevation);
				AvailableHeadingSource.AddRange(calculation.Heading);
				AvailablePitchRollSource.AddRange(calculation.PitchRoll);

				// After each refill the caller's saved source is selected in each list, else the first
				// entry, or null if that list is empty.
				Geographic2DSource = AvailableGeo2DSources.FirstOrDefault(s => s.Id == model.Geographic2DVesselDataSource?.Id) ?? AvailableGeo2DSources.FirstOrDefault();
				// These lookups match against model, not local, so a source picked in this dialog
				// is dropped when the calculation is switched, and the caller's saved source is
				// picked again.
				ElevationSource = AvailableElevationSources.FirstOrDefault(s => s.Id == model.ElevationVesselDataSource?.Id) ?? AvailableElevationSources.FirstOrDefault();
				HeadingSource = AvailableHeadingSource.FirstOrDefault(s => s.Id == model.HeadingVesselDataSource?.Id) ?? AvailableHeadingSource.FirstOrDefault();
				PitchRollSource = AvailablePitchRollSource.FirstOrDefault(s => s.Id == model.PitchRollVesselDataSource?.Id) ?? AvailablePitchRollSource.FirstOrDefault();
			}
		}

		public BindableCollection<VesselDataSourceReference> AvailableGeo2DSources { get; }

		public VesselDataSourceReference Geographic2DSource
		{
			get { return local.Geographic2DVesselDataSource; }
			set
			{
				local.Geographic2DVesselDataSource = value;
				NotifyOfPropertyChange(nameof(Geographic2DSource));
			}
		}

		public BindableCollection<VesselDataSourceReference> AvailableElevationSources { get; }

		public VesselDataSourceReference ElevationSource
		{
			get { return local.ElevationVesselDataSource; }
			set
			{
				local.ElevationVesselDataSource = value;
				NotifyOfPropertyChange(nameof(ElevationSource));
			}
		}

		public BindableCollection<VesselDataSourceReference> AvailableHeadingSource { get; }

		public VesselDataSourceReference HeadingSource
		{
			get { return local.HeadingVesselDataSource; }
			set
			{
				local.HeadingVesselDataSource = value;
				NotifyOfPropertyChange(nameof(HeadingSource));
			}
		}

		public BindableCollection<VesselDataSourceReference> AvailablePitchRollSource { get; }

		public VesselDataSourceReference PitchRollSource
		{
			get { return local.PitchRollVesselDataSource; }
			set
			{
				local.PitchRollVesselDataSource = value; 
				NotifyOfPropertyChange(nameof(PitchRollSource));
			}
		}

		public override bool HasChanges()
		{
			// True when the copy differs from the caller's config by UsblCalControlConfig.Equals.
			return !local.Equals(model);
		}

		public override void SaveChanges()
		{
			// Writes into the caller's existing object, so holders of that reference see the saved
			// values.
			model.UpdateFrom(local);
		}

		public override void RevertChanges()
		{
			local.UpdateFrom(model);
			// Refresh raises a change notification for every property so bound controls read the
			// restored values.
			Refresh();
		}
	}
}
