/*
 * Exposes the loaded DTMs as coordinate consumers that report terrain elevation.
 * DtmServiceAcceptCoordinates is an exported parent node that processes nothing itself and lists
 * one DtmAcceptCoordinates child per DTM. The children are fixed when the parent is constructed.
 * Each child queries its DTM for a single point and shows the elevation in a message box.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Interfaces;
using ElleVo.Framework;
using ElleVo.NavViewCore.DTM;

namespace ElleVo.Surface
{
	[Export( typeof( IAcceptCoordinates ) )]
	internal class DtmServiceAcceptCoordinates : IAcceptCoordinates, IDisposable
	{
		private readonly IDtmService _dtmService;

		[ImportingConstructor]
		public DtmServiceAcceptCoordinates( IDtmService dtmService )
		{
			_dtmService = dtmService;

			// ToList fixes the children at construction, so DTMs added to or removed from the
			// service later do not appear here.
			Children = _dtmService.Dtms.Select( i => new DtmAcceptCoordinates( i ) ).ToList();
		}

		public string DisplayName => "DTM Query";

		public IReadOnlyList<IAcceptCoordinates> Children { get; }

		public bool CanProcess( Projected2D coordinate )
		{
			return false;
		}

		public void Process( Projected2D coordinate )
		{
		}

		public bool CanProcess( IList<Projected2D> coordinates )
		{
			return false;
		}

		public void Process( IList<Projected2D> coordinates )
		{
		}

		public void Dispose()
		{
		}
	}

	internal class DtmAcceptCoordinates : IAcceptCoordinates, IDisposable
	{
		public DtmAcceptCoordinates( IQueryableDtm dtm )
		{
			Dtm = dtm;
			Children = new List<IAcceptCoordinates>();
		}

		public string DisplayName => Dtm.Name ?? "";

		public IQueryableDtm Dtm { get; }

		public IReadOnlyList<IAcceptCoordinates> Children { get; }

		public bool CanProcess( Projected2D coordinate ) => true;

		public void Process( Projected2D coordinate )
		{
			var elevation = Dtm.QueryElevation( coordinate );

			MessageBox.Show( $"{elevation}" );
		}

		public bool CanProcess( IList<Projected2D> coordinates )
		{
			if ( coordinates is null )
			{
				return false;
			}

			// Accepts exactly one point; lists of zero or of several points are refused.
			return coordinates.Count == 1;
		}

		public void Process( IList<Projected2D> coordinates )
		{
			// Uses only the first point, and does nothing for a null or empty list.
			if ( coordinates is not null && coordinates.Count > 0 )
			{
				this.Process( coordinates[0] );
			}
		}

		public void Dispose()
		{
		}
	}
}
