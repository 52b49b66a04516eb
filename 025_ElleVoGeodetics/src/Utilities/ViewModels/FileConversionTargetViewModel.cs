/*
 * Holds the user's choices for one conversion target: a horizontal CRS, a unit, number formats,
 * the X and Y columns of the input file, and the output culture, path and header option. Setting
 * TargetCrs drives most of the rest. It rewrites the CRS code in the output path and retitles the
 * tab. It then refills the unit and format options through TrySelectValues and the Unit setter,
 * and relabels and re-guesses the columns through TrySelectColumns. UpdateAvailableColumns and
 * UpdateInputPath feed in the input file's columns and path as they change, and
 * CreateFileConversionTarget turns the selections into a projected or geographic target object.
 */
using Caliburn.Micro;
using Microsoft.Win32;
using ElleVo.Common;
using ElleVo.Common.Extensions;
using ElleVo.Common.Units;
using ElleVo.Framework;
using ElleVo.Framework.Results;
using ElleVo.Geodetics.Models;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Windows;

namespace ElleVo.Geodetics.Utilities.ViewModels
{
	internal class FileConversionTargetViewModel : Screen
	{
		private IHorizontalCrs targetCrs;
		private string tabHeader;
		private string unitLabel;
		private string unit;
		private string xFormatLabel;
		private string yFormatLabel;
		private string xFormat;
		private string yFormat;
		private string xColumnLabel;
		private string xColumn;
		private string yColumnLabel;
		private string yColumn;
		private string outputPath;
		private Visibility yFormatVisibility;
		private bool updateHeader;

		/// <summary>
		/// Read from the shared Geodesy instance on every access.
		/// </summary>
		public IEnumerable<IHorizontalCrs> AvailableHorizontalCrs => Geodesy.Instance.AllAvailableHorizontalCrs;

		public IHorizontalCrs TargetCrs
		{
			get => targetCrs;
			set
			{
				// Must run before targetCrs is assigned, because the helper reads the old CRS
				// through TargetCrs to find the code text it replaces.
				TryUpdateOutputPath(value);
				targetCrs = value;
				// A null CRS, for example when no CRS is available at construction, shows "--" as
				// both the screen name and the tab header.
				DisplayName = TabHeader = targetCrs?.CrsName ?? "--";
				NotifyOfPropertyChange(nameof(TargetCrs));
				// A null or any non-projected CRS takes the geographic branch in the helpers.
				TrySelectValues();
			}
		}

		public string TabHeader
		{
			get => tabHeader;
			set
			{
				if (tabHeader == value) { return; }
				tabHeader = value;
				NotifyOfPropertyChange(nameof(TabHeader));
			}
		}

		#region Custom units
		public string UnitLabel
		{
			get => unitLabel;
			set
			{
				if (unitLabel == value) { return; }
				unitLabel = value;
				NotifyOfPropertyChange(nameof(UnitLabel));
			}
		}
		public BindableCollection<string> UnitOptions { get; }
		public string Unit
		{
			get => unit;
			set
			{
				if (unit == value) { return; }
				unit = value;
				NotifyOfPropertyChange(nameof(Unit));
				// The list is refilled only when the unit name actually changes, because the early
				// return above skips this. Switching between two projected CRSs in the same unit
				// therefore keeps the list, including any typed formats. Decimal degrees get the
				// angle formats; every other unit gets the number formats.
				FormatOptions.Clear();
				FormatOptions.AddRange(unit == AngleUnits.DecimalDegrees.Name ? Options.GeographicFormatOptions : Options.NumberFormatOptions);
			}
		}

		#endregion Custom units

		#region Custom formats
		public string XFormatLabel
		{
			get => xFormatLabel;
			set
			{
				if (xFormatLabel == value) { return; }
				xFormatLabel = value;
				NotifyOfPropertyChange(nameof(XFormatLabel));
			}
		}

		public string YFormatLabel
		{
			get => yFormatLabel;
			set
			{
				if (yFormatLabel == value) { return; }
				yFormatLabel = value;
				NotifyOfPropertyChange(nameof(YFormatLabel));
			}
		}

		public BindableCollection<string> FormatOptions { get; }

		/// <summary>
		/// Receives a format typed by the user. Null or empty text is ignored, new text is appended
		/// once to the shared FormatOptions list, and the text is then selected as XFormat. Reading
		/// it returns the current XFormat.
		/// </summary>
		public string NewXFormatItem
		{
			get => XFormat;
			set
			{
				if (string.IsNullOrEmpty(value)) { return; }
				if (!FormatOptions.Contains(value))
				{
					FormatOptions.Add(value);
				}
				XFormat = value;
			}
		}

		/// <summary>
		/// Works like NewXFormatItem for the Y format. Both add to the same FormatOptions list, so
		/// a format typed for one axis is also offered for the other.
		/// </summary>
		public string NewYFormatItem
		{
			get => YFormat;
			set
			{
				if (string.IsNullOrEmpty(value)) { return; }
				if (!FormatOptions.Contains(value))
				{
					FormatOptions.Add(value);
				}
				YFormat = value;
			}
		}

		public string XFormat
		{
			get => xFormat;
			set
			{
				if (xFormat == value) { return; }
				xFormat = value;
				NotifyOfPropertyChange(nameof(XFormat));
			}
		}

		public string YFormat
		{
			get => yFormat;
			set
			{
				if (yFormat == value) { return; }
				yFormat = value;
				NotifyOfPropertyChange(nameof(YFormat));
			}
		}
		#endregion Custom formats

		#region Columns

		public BindableCollection<string> AvailableColumns { get; }

		public string XColumnLabel
		{
			get => xColumnLabel;
			set
			{
				if (xColumnLabel == value) { return; }
				xColumnLabel = value;
				NotifyOfPropertyChange(nameof(XColumnLabel));
			}
		}

		public string XColumn
		{
			get => xColumn;
			set
			{
				if (xColumn == value) { return; }
				xColumn = value;
				NotifyOfPropertyChange(nameof(XColumn));
			}
		}

		public string YColumnLabel
		{
			get => yColumnLabel;
			set
			{
				if (yColumnLabel == value) { return; }
				yColumnLabel = value;
				NotifyOfPropertyChange(nameof(YColumnLabel));
			}
		}

		public string YColumn
		{
			get => yColumn;
			set
			{
				if (yColumn == value) { return; }
				yColumn = value;
				NotifyOfPropertyChange(nameof(YColumn));
			}
		}


		#endregion

		#region Path

		/// <summary>
		/// Set only through UpdateInputPath, and used for the save dialog's default extension.
		/// </summary>
		public string InputPath { get; private set; }

		public string OutputPath
		{
			get => outputPath;
			set
			{
				if (outputPath == value) { return; }
				outputPath = value;
				NotifyOfPropertyChange(nameof(OutputPath));
			}
		}

		#endregion

		public Visibility YFormatVisibility
		{
			get => yFormatVisibility;
			set
			{
				if (yFormatVisibility == value) { return; }
				yFormatVisibility = value;
				NotifyOfPropertyChange(nameof(YFormatVisibility));
			}
		}

		public BindableCollection<CultureInfo> AvailableCultures { get; } = new BindableCollection<CultureInfo>(Options.AllCultures);

		/// <summary>
		/// A plain auto-property, so changes raise no notification.
		/// </summary>
		public CultureInfo Culture { get; set; } = CultureInfo.InvariantCulture;

		public bool UpdateHeader
		{
			get => updateHeader;
			set
			{
				if (updateHeader == value) { return; }
				updateHeader = value;
				NotifyOfPropertyChange(nameof(UpdateHeader));
			}
		}


		/// <summary>
		/// The generic labels set here are overwritten by TrySelectValues when TargetCrs is
		/// assigned last. That assignment also fills the units, formats and column choices; with no
		/// available CRS it stays null and the geographic defaults apply.
		/// </summary>
		public FileConversionTargetViewModel(IEnumerable<string> availableColumns)
		{
			UnitOptions = new BindableCollection<string>();
			FormatOptions = new BindableCollection<string>();

			AvailableColumns = new BindableCollection<string>(availableColumns);

			UnitLabel = "Unit";
			XFormatLabel = "X Format";
			YFormatLabel = "Y Format";
			XColumnLabel = "X column";
			YColumnLabel = "Y column";

			TargetCrs = AvailableHorizontalCrs.FirstOrDefault();
		}

		public FileConversionTargetViewModel() : this(Enumerable.Empty<string>()) { }

		/// <summary>
		/// A sequence equal to the current list, in the same order, leaves everything untouched,
		/// including the chosen columns. Otherwise the list is replaced, TrySelectColumns keeps the
		/// chosen columns that still exist, and it guesses the others.
		/// </summary>
		public void UpdateAvailableColumns(IEnumerable<string> availableColumns)
		{
			if (availableColumns.SequenceEqual(AvailableColumns))
			{
				return;
			}
			AvailableColumns.Clear();
			AvailableColumns.AddRange(availableColumns);
			TrySelectColumns();
		}

		/// <summary>
		/// The output path is derived from the new input path before InputPath is stored. A null
		/// path leaves OutputPath as it was but still sets InputPath to null.
		/// </summary>
		public void UpdateInputPath(string inputPath)
		{
			TryUpdateOutputPath(inputPath);
			InputPath = inputPath;
		}

		/// <summary>
		/// Runs as a Caliburn.Micro coroutine: the dialog result is yielded for the framework to
		/// execute, and the code after the yield runs once it completes, copying the chosen file
		/// name into OutputPath. The default extension comes from the input file, e.g. ".csv".
		/// </summary>
		public IEnumerable<IResult> SelectOutputFile()
		{
			var dlg = new SaveFileDialog { OverwritePrompt = true };
			var extension = Path.GetExtension(InputPath);
			if (extension != null)
			{
				dlg.DefaultExt = extension;
			}
			yield return Show.CommonDialog(dlg);

			OutputPath = dlg.FileName;
		}

		#region private methods

		/// <summary>
		/// A selected column that is still present is kept. A missing one is replaced by the first
		/// column whose name contains the axis keyword, ignoring case (e.g. "Easting (m)" for
		/// easting), or by null when none matches.
		/// </summary>
		private void TrySelectColumns()
		{
			if (targetCrs is ProjectedCrs)
			{
				XColumnLabel = "Easting column";
				YColumnLabel = "Northing column";
				if (!AvailableColumns.Contains(xColumn))
				{
                    XColumn = AvailableColumns.FirstOrDefault(i => i.Contains("easting", StringComparison.InvariantCultureIgnoreCase));
				}
				if (!AvailableColumns.Contains(yColumn))
				{
                    YColumn = AvailableColumns.FirstOrDefault(i => i.Contains("northing", StringComparison.InvariantCultureIgnoreCase));
				}
			}
			else // Assume geographic 2d
			{
				XColumnLabel = "Longitude column";
				YColumnLabel = "Latitude column";
				if (!AvailableColumns.Contains(xColumn))
				{
                    XColumn = AvailableColumns.FirstOrDefault(i => i.Contains("longitude", StringComparison.InvariantCultureIgnoreCase));
				}
				if (!AvailableColumns.Contains(yColumn))
				{
                    YColumn = AvailableColumns.FirstOrDefault(i => i.Contains("latitude", StringComparison.InvariantCultureIgnoreCase));
				}
			}
		}

		/// <summary>
		/// Projected targets use one format and offer the length units, preset to the CRS's own
		/// unit. Geographic targets get separate longitude and latitude formats, with decimal
		/// degrees as the only unit.
		/// </summary>
		private void TrySelectValues()
		{
			if (targetCrs is ProjectedCrs projectedCrs)
			{
				XFormatLabel = "Format";
				YFormatVisibility = Visibility.Collapsed;
				UnitOptions.Clear(); // Don't bother clearing FormatOptions as the unit change will clear it anyway, and set our values
				UnitOptions.AddRange(LengthUnits.Units.Select(i => i.Name));
				Unit = projectedCrs.UoM.Name;
				XFormat = "0.000";
			}
			else // Assume geographic 2d
			{
				XFormatLabel = "Longitude format";
				YFormatLabel = "Latitude format";
				YFormatVisibility = Visibility.Visible;
				XFormat = "idd.ddddddd";
				YFormat = "idd.ddddddd";
				UnitOptions.Clear();
				UnitOptions.Add(AngleUnits.DecimalDegrees.Name);
				Unit = AngleUnits.DecimalDegrees.Name;
			}
			TrySelectColumns();
		}

		/// <summary>
		/// Inserts the target CRS code after the bare file name: C:\data\pts.csv with code 4326
		/// gives C:\data\pts-(CRS4326).csv. String.Replace swaps every occurrence of the bare name
		/// in the whole path string.
		/// </summary>
		private void TryUpdateOutputPath(string newInputPath)
		{
			if (newInputPath == null) { return; }
			var fileNameWithoutExtension = Path.GetFileNameWithoutExtension(newInputPath);
			OutputPath = newInputPath.Replace(fileNameWithoutExtension, $"{fileNameWithoutExtension}-(CRS{targetCrs.CrsCode})");
		}

		/// <summary>
		/// Swaps the old CRS code text for the new one wherever it appears in the output path. For
		/// example, pts-(CRS4326).csv becomes pts-(CRS32633).csv on a change to 32633. A null
		/// output path stays null, and nothing happens while either CRS is null.
		/// </summary>
		private void TryUpdateOutputPath(IHorizontalCrs newTargetCrs)
		{
			if (TargetCrs != null && newTargetCrs != null)
			{
				OutputPath = outputPath?.Replace($"{TargetCrs.CrsCode}", $"{newTargetCrs.CrsCode}");
			}
		}

		#endregion private method

		/// <summary>
		/// Column names become zero-based positions in AvailableColumns, or -1 when a column is
		/// null or absent. The projected unit is looked up by name, and First throws if no length
		/// unit has that name. CRS kinds other than projected and geographic 2D throw
		/// InvalidOperationException.
		/// </summary>
		public IFileConversionTarget CreateFileConversionTarget()
		{
			if (TargetCrs is ProjectedCrs targetProjectedCrs)
			{
				return new Projected2DFileConversionTarget
				{
					TargetCrs = targetProjectedCrs,
					Unit = LengthUnits.Units.First(i => i.Name == Unit),
					Format = XFormat,
					Culture = Culture,
					EastingColumnIndex = AvailableColumns.IndexOf(XColumn),
					NorthingColumnIndex = AvailableColumns.IndexOf(YColumn),
					UpdateHeader = UpdateHeader
				};
			}

			if (TargetCrs is Geographic2DCrs targetGeographic2DCrs)
			{
				return new Geographic2DFileConversionTarget
				{
					TargetCrs = targetGeographic2DCrs,
					LongitudeFormat = XFormat,
					LatitudeFormat = YFormat,
					Culture = Culture,
					LongitudeColumnIndex = AvailableColumns.IndexOf(XColumn),
					LatitudeColumnIndex = AvailableColumns.IndexOf(YColumn),
					UpdateHeader = UpdateHeader
				};
			}

			throw new InvalidOperationException(TargetCrs.CrsKind + " is not supported");
		}
	}
}
