/*
 * Keeps one selected data source for each of seven slots (two GPS positions, depth, three USBL
 * positions and the DVL), each starting as None. ToXElement writes only the set slots as child
 * elements holding Id and Name, and FromXElement reads them back by looking each Id up through
 * DataSourceFactory, falling back to None whenever the lookup fails. GetDataSourceTree takes the
 * tree view models from RealTimeObservationService, marks every set slot as checked in them and
 * returns the data sources of all items whose IsChecked is not false. Items that were already
 * checked before the call are returned too.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using ElleVo.NavViewCore.Observations;
using ElleVo.NavViewCore.Observations.ViewModels;

namespace ElleVo.IO.IxBlueIns.Models {

	public class InsDataSources {
		/// <summary>
		/// Holds the last element passed to FromXElement.
		/// </summary>
		private XElement configElement;

		/// <summary>
		/// Every slot starts as None, so ToXElement writes no child for it and GetDataSourceTree
		/// does not look it up until it is assigned.
		/// </summary>
		public InsDataSources() {
			// Default data observations passed from ins
			Gps1Geographic2DDataSource = DataSource<Geographic2DObservation>.None;                // Bottom of keel
			Gps2Geographic2DDataSource = DataSource<Geographic2DObservation>.None;                // Antenna for heading
			DepthDataSource = DataSource<ElevationObservation>.None;                              // Depth?
			Usbl1DataSource = DataSource<Geographic2DObservation>.None;
			Usbl2DataSource = DataSource<Geographic2DObservation>.None;
			Usbl3DataSource = DataSource<Geographic2DObservation>.None;
			DvlDataSource = DataSource<PitchRollObservation>.None;                             // DoppLog
		}

		/// <summary>
		/// A null or None source adds nothing, and FromXElement later reads the missing child back
		/// as None.
		/// </summary>
		private static void AddToXElementIfValid<T>( DataSource<T> dataSource, XName name,
			XElement element ) where T : Observation {
			if( dataSource != null && dataSource != DataSource<T>.None ) {
				element.Add(
					new XElement( name,
						new XAttribute( "Id", dataSource.Id ),
						new XAttribute( "Name", dataSource.FullName )
					) );
			}
		}

		/// <summary>
		/// Returns None for a null element. It also returns None when the Guid cast throws on a
		/// missing or malformed Id, which the catch swallows, or when the factory result is not a
		/// DataSource&lt;T&gt;, for example a source of another observation type.
		/// </summary>
		private static DataSource<T> FindDataSource<T>( XElement element ) where T : Observation {
			if( element != null ) {
				try {
					if( DataSourceFactory.FindDataSource( (Guid) element.Attribute( "Id" ) ) is
						DataSource<T> source ) {
						return source;
					}
				} catch {
					// ignored
				}
			}

			return DataSource<T>.None;
		}

		#region Config Persistance

		/// <summary>
		/// Adds custom data to the configExtensions element to persist custom data source selection
		/// </summary>
		/// <param name="name"></param>
		/// <returns></returns>
		public XElement ToXElement( XName name ) {
			// The Version attribute is written here, but FromXElement does not read it.
			var element = new XElement( name, new XAttribute( "Version", "1.0" ) );

			AddToXElementIfValid( Gps1Geographic2DDataSource, "Gps1Geographic2D", element );
			AddToXElementIfValid( Gps2Geographic2DDataSource, "Gps2Geographic2D", element );
			AddToXElementIfValid( DepthDataSource, "Depth", element );
			AddToXElementIfValid( Usbl1DataSource, "Usbl1", element );
			AddToXElementIfValid( Usbl2DataSource, "Usbl2", element );
			AddToXElementIfValid( Usbl3DataSource, "Usbl3", element );
			AddToXElementIfValid( DvlDataSource, "Dvl", element );

			return element;
		}

		/// <summary>
		/// Restores data source data sveaved in XML element.
		/// </summary>
		/// <param name="element"></param>
		public void FromXElement( XElement element ) {
			// The element must not be null, because element.Element would throw.
			configElement = element;

			Gps1Geographic2DDataSource =
				FindDataSource<Geographic2DObservation>( element.Element( "Gps1Geographic2D" ) );
			Gps2Geographic2DDataSource =
				FindDataSource<Geographic2DObservation>( element.Element( "Gps2Geographic2D" ) );
			DepthDataSource =
				FindDataSource<ElevationObservation>( element.Element( "Depth" ) );
			Usbl1DataSource =
				FindDataSource<Geographic2DObservation>( element.Element( "Usbl1" ) );
			Usbl2DataSource =
				FindDataSource<Geographic2DObservation>( element.Element( "Usbl2" ) );
			Usbl3DataSource =
				FindDataSource<Geographic2DObservation>( element.Element( "Usbl3" ) );
			DvlDataSource =
				FindDataSource<PitchRollObservation>( element.Element( "Dvl" ) );
		}

		#endregion Config Persistance

		/// <summary>
		/// Positional data pass to Sonar to draw the ship.
		/// </summary>
		public DataSource<Geographic2DObservation> Gps1Geographic2DDataSource { get; set; }

		/// <summary>
		/// Positional data pass to Sonar to draw the ship.
		/// </summary>
		public DataSource<Geographic2DObservation> Gps2Geographic2DDataSource { get; set; }

		/// <summary>
		/// Position heave data to Sonar.
		/// This impacts the calculations for the 2D Sonar position.
		/// </summary>
		public DataSource<ElevationObservation> DepthDataSource { get; set; }

		public DataSource<Geographic2DObservation> Usbl1DataSource { get; set; }

		public DataSource<Geographic2DObservation> Usbl2DataSource { get; set; }

		public DataSource<Geographic2DObservation> Usbl3DataSource { get; set; }

		public DataSource<PitchRollObservation> DvlDataSource { get; set; }

		/// <summary>
		/// Returns all the checked data sources
		/// </summary>
		public IEnumerable<DataSource> AllDataSources => GetDataSourceTree();

		/// <summary>
		/// Applies the same null-or-None test as AddToXElementIfValid.
		/// </summary>
		private static bool IsValid<T>( DataSource<T> dataSource ) where T : Observation {
			return dataSource != null && dataSource != DataSource<T>.None;
		}

		/// <summary>
		/// Return a collection of all valid datasources from the IfElse statements above
		/// </summary>
		/// <returns></returns>
		public IEnumerable<DataSource> GetDataSourceTree() {
			// ToList lets the same view models be searched below and enumerated in the final
			// query.
			var tree = RealTimeObservationService.Instance.GetDataSourceTreeViewModel().ToList();

			// The lookup throws InvalidOperationException if a set source is in no tree, so a
			// single selection missing from the service fails the whole call.
			if( IsValid( Gps1Geographic2DDataSource ) ) {
				GetDataSourceTreeViewModelForDataSource( tree, Gps1Geographic2DDataSource ).IsChecked = true;
			}

			if( IsValid( Gps2Geographic2DDataSource ) ) {
				GetDataSourceTreeViewModelForDataSource( tree, Gps2Geographic2DDataSource ).IsChecked = true;
			}

			if( IsValid( DepthDataSource ) ) {
				GetDataSourceTreeViewModelForDataSource( tree, DepthDataSource ).IsChecked = true;
			}

			if( IsValid( Usbl1DataSource ) ) {
				GetDataSourceTreeViewModelForDataSource( tree, Usbl1DataSource ).IsChecked = true;
			}

			if( IsValid( Usbl2DataSource ) ) {
				GetDataSourceTreeViewModelForDataSource( tree, Usbl2DataSource ).IsChecked = true;
			}

			if( IsValid( Usbl3DataSource ) ) {
				GetDataSourceTreeViewModelForDataSource( tree, Usbl3DataSource ).IsChecked = true;
			}

			if( IsValid( DvlDataSource ) ) {
				GetDataSourceTreeViewModelForDataSource( tree, DvlDataSource ).IsChecked = true;
			}

			// The query is deferred, so IsChecked is read when the caller enumerates it.
			// AllDataSources rebuilds the tree on each access.
			return ( from tree1 in tree
				from item in tree1.All
				where item.IsChecked != false
				select item.DataSource );
		}

		/// <summary>
		/// Searches each root's All in order, compares with ==, returns the first match and throws
		/// if there is none.
		/// </summary>
		private static DataSourceTreeViewModel GetDataSourceTreeViewModelForDataSource(
			IEnumerable<DataSourceTreeViewModel> treeViewModel,
			DataSource ds ) {
			foreach( var tree in treeViewModel ) {
				if( tree.All.FirstOrDefault( s => s.DataSource == ds ) is { } model ) {
					return model;
				}
			}

			throw new InvalidOperationException( "Item not found" );
		}

		public void OnLoaded() { }
	}
}
