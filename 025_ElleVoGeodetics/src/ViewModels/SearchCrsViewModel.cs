/*
 * Searches the EPSG database for coordinate reference systems by code, by name or alias, or by a
 * geographic point, and exposes the matches for binding. Each search opens its own EPSG context,
 * reloads Items from the query, selects the first match and sets SearchStatus to "Search failed"
 * when nothing was found. Selecting an item builds a CoordinateReferenceSystem and its view model
 * from the item's code. Those drive SelectedCrs, SelectedCrsViewModel and IsSelectedCrsValid. Name
 * and area searches keep only the kinds allowed by the group flags given at construction.
 */
using ElleVo.Common.Commands;
using ElleVo.Common.Coordinates;
using ElleVo.Common.ViewModel;
using ElleVo.EPSGModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;

namespace ElleVo.Geodetics.ViewModels
{
	public class SearchCrsViewModel:ViewModelBase
	{
		/// <summary>
		/// Flags fixed at construction that choose which CRS kinds the name and area searches
		/// return, through GetKinds.
		/// </summary>
		CrsGroupsTypes crsGroupsType;

		public SearchCrsViewModel(CrsGroupsTypes crsGroupsType)
		{
			this.crsGroupsType = crsGroupsType;
			this.Items = new AddRangeObservableCollection<CrsSummary>();
			this.Geographic2D = Geographic2D.Default;
			this.SearchStatus = string.Empty;
		}

		/// <summary>
		/// Puts the code into SearchText and runs the code search at once, so a known CRS is
		/// already selected when the view opens.
		/// </summary>
		public SearchCrsViewModel(int selectedCrsCode, CrsGroupsTypes crsGroupsType)
			: this(crsGroupsType)
		{
			this.SearchText = selectedCrsCode.ToString();
			this.SeachByEPSGCode(selectedCrsCode);
		}

		CrsSummary selectedItem;

		CoordinateReferenceSystemViewModel selectedCrsViewModel;

		string searchText;

		string searchStatus;

		CoordinateReferenceSystem selectedCrs;
		public CoordinateReferenceSystem SelectedCrs
		{
			get
			{
				return selectedCrs;
			}
			set
			{
				selectedCrs = value;
				RaisePropertyChanged("SelectedCrs");
			}
		}

		public AddRangeObservableCollection<CrsSummary> Items { get; private set; }

		public CrsSummary SelectedItem
		{
			get
			{
				return selectedItem;
			}
			set
			{
				// Only a real change rebuilds the CRS. A null selection, as after a search with no
				// matches, clears both the CRS and its view model.
				if (value != this.selectedItem)
				{
					selectedItem = value;
					RaisePropertyChanged("SelectedItem");

					if (selectedItem != null)
					{
						this.SelectedCrs =
							CoordinateReferenceSystem.Create(selectedItem.Code);
						this.SelectedCrsViewModel =
							new CoordinateReferenceSystemViewModel(SelectedCrs);
					}
					else
					{
						this.SelectedCrs = null;
						this.SelectedCrsViewModel = null;
					}
				}
			}
		}

		public CoordinateReferenceSystemViewModel SelectedCrsViewModel
		{
			get
			{
				return selectedCrsViewModel;
			}
			set
			{
				if (value != selectedCrsViewModel)
				{
					selectedCrsViewModel = value;
					RaisePropertyChanged("SelectedCrsViewModel");
					// IsSelectedCrsValid has no setter and is computed from this property, so its
					// change is announced here.
					RaisePropertyChanged("IsSelectedCrsValid");
				}
			}
		}
		public bool IsSelectedCrsValid
		{
			get
			{
				return this.SelectedCrsViewModel != null &&
					this.SelectedCrsViewModel.CoordRefSystem.Implemented;
			}
		}

		public Geographic2D Geographic2D { get; set; }

		public string SearchText
		{
			get
			{
				return searchText;
			}

			set
			{
				if (value != searchText)
				{
					searchText = value;

					RaisePropertyChanged("SearchText");
				}
			}
		}

		public string SearchStatus
		{
			get
			{
				return searchStatus;
			}

			set
			{
				if (value != searchStatus)
				{
					searchStatus = value;
					RaisePropertyChanged("SearchStatus");
				}
			}
		}

		public ICommand SearchCommand
		{
			get
			{
				// A new command is built on every read, and it can always execute.
				return new RelayCommand(
					param => this.DoSearch(param as String),
					param => true
					);
			}
		}

		void DoSearch(String value)
		{
			int code;
			// Text that parses as an integer, such as "4326", is looked up as a code, and any
			// other text goes to the name search.
			if (Int32.TryParse(value, out code))
				SeachByEPSGCode(code);
			else
				SeachByEPSGName(value);
		}

		void SeachByEPSGCode(int code)
		{
			using (var epsgContext = EPSGContextFactory.EpsgContext())
			{
				var query = epsgContext.epsg_coordinatereferencesystems.Where(crs => crs.coord_ref_sys_code == code)
					.Select(crs => new CrsSummary { Name = crs.coord_ref_sys_name, Code = crs.coord_ref_sys_code });

				this.Items.Reset(query);
				SelectedItem = Items.FirstOrDefault();

				if (Items.Count() == 0)
					SearchStatus = "Search failed";
				else
					SearchStatus = string.Empty;
			}
		}

		/// <summary>
		/// Maps each set flag to the kind text compared with coord_ref_sys_kind. With no flag set
		/// the sequence is empty, and the name and area searches match nothing.
		/// </summary>
		static IEnumerable<String> GetKinds(CrsGroupsTypes crsKind)
		{
			if (crsKind.HasFlag(CrsGroupsTypes.Projected))
				yield return "projected";
			if (crsKind.HasFlag(CrsGroupsTypes.Geographic2D))
				yield return "geographic 2D";
			if (crsKind.HasFlag(CrsGroupsTypes.Geocentric))
				yield return "geocentric";
			if (crsKind.HasFlag(CrsGroupsTypes.Vertical))
				yield return "vertical";
		}

		void SeachByEPSGName(String searchPattern)
		{
			using (var epsgContext = EPSGContextFactory.EpsgContext())
			{
				// Words are split on spaces and upper-cased, and names are compared with their
				// spaces removed. "WGS 84 UTM" gives WGS, 84 and UTM, and each is found in
				// "WGS84/UTMZONE33N", which comes from "WGS 84 / UTM zone 33N".
				var words = searchPattern.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries)
					.Select(w => w.ToUpper());
				var kinds = GetKinds(this.crsGroupsType);

				// With no words, All is true, so every non-deprecated CRS of the allowed kinds
				// matches here. The alias query below needs at least one word.
				var query1 = epsgContext.epsg_coordinatereferencesystems
					.Where(crs =>
						!crs.deprecated &&
						words.All(w => crs.coord_ref_sys_name.Replace(" ", string.Empty).ToUpper().Contains(w)) &&
						kinds.Any(k => crs.coord_ref_sys_kind == k))
						.Select(crs => new CrsSummary() { Name = crs.coord_ref_sys_name, Code = crs.coord_ref_sys_code }
					);

				// Matches the same words against aliases recorded for CRS rows, and returns the
				// alias text as the name with the CRS's code.
				var query2 =
					(from crs in epsgContext.epsg_coordinatereferencesystems
					 join alias in epsgContext.epsg_aliases on crs.coord_ref_sys_code equals alias.object_code
					 where alias.object_table_name == "epsg_coordinatereferencesystem"
							 && !crs.deprecated && words.Any()
							 && words.All(w => alias.alias.Replace(" ", string.Empty).ToUpper().Contains(w))
							 && kinds.Any(k => crs.coord_ref_sys_kind == k)
					 orderby crs.coord_ref_sys_name
					 select new CrsSummary { Name = alias.alias, Code = crs.coord_ref_sys_code });

				var result = query1.Union(query2);

				Items.Reset(result);
				SelectedItem = Items.FirstOrDefault();

				SearchStatus = (Items.Any()) ? string.Empty : "Search failed";
			}
		}

		public ICommand SearchByAreaCommand
		{
			get
			{
				return new RelayCommand(
					param => this.SearchByArea(param as Geographic2D),
					param => true
					);
			}
		}

		public void SearchByArea(Geographic2D geographic2D)
		{
			// The command passes null when its parameter isn't a Geographic2D, and reading Lat
			// then throws.
			double queryLat = geographic2D.Lat.DecimalDegrees;
			double queryLon = geographic2D.Lon.DecimalDegrees;

			using (var epsg = EPSGContextFactory.EpsgContext())
			{
				// For the wrapped case below, a box with west bound 170 and east bound -170
				// matches longitudes 175 and -175 but not 0.
				var kinds = GetKinds(this.crsGroupsType);

				// A point matches when it lies inside the area's bounding box, with the edges
				// included. A box whose west bound is greater than its east bound crosses the 180
				// degree meridian and matches longitudes east of its west bound or west of its east bound.
				var result = (from crs in epsg.epsg_coordinatereferencesystems
							  join area in epsg.epsg_areas on crs.area_of_use_code equals area.area_code
							  where !crs.deprecated
							  && queryLat <= area.area_north_bound_lat
							  && queryLat >= area.area_south_bound_lat
							  && ((area.area_west_bound_lon <= area.area_east_bound_lon
									&& queryLon <= area.area_east_bound_lon
									&& queryLon >= area.area_west_bound_lon)
								|| (area.area_west_bound_lon > area.area_east_bound_lon
									&& (queryLon >= area.area_west_bound_lon
										|| queryLon <= area.area_east_bound_lon)))
							  && kinds.Any(k => crs.coord_ref_sys_kind == k)
							  select new CrsSummary { Name = crs.coord_ref_sys_name, Code = crs.coord_ref_sys_code }
						);

				Items.Reset(result);
				// Selection goes to the first match, or to null when there is none, which also
				// clears the selected CRS.
				SelectedItem = Items.FirstOrDefault();

				SearchStatus = (Items.Any()) ? string.Empty : "Search failed";
			}
		}
	}
}
