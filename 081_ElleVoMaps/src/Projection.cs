using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using ElleVo.Common;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Cad;
using ElleVo.Common.Events;
using ElleVo.Common.Extensions;
using ElleVo.Common.Units;
using ElleVo.Geodetics.Extensions;

namespace ElleVo.Maps
{
    public class Projection
    {
		public Projection()
		{
		}

		/// ----------------------------------------------------------------------------------------------------------------
		/// <summary>	Project a real-world geographic coordinate to a map Cartesian point. </summary>
		///
		/// <param name="real">	The real-world geographic coordinate. </param>
		///
		/// <returns>	The Cartesian map point. </returns>
		/// ----------------------------------------------------------------------------------------------------------------
		public static Point RealToMap(Point real)
		{
			// Map space has y pointing down, as on screen, while real grid space has y pointing
			// up. Only the sign of y changes.
			return new Point(real.X, -real.Y);
		}

		/// ----------------------------------------------------------------------------------------------------------------
		/// <summary>	Convert a cartesian map coordinate to a real-world map coordinate. </summary>
		///
		/// <param name="real">	The Cartesian map coordinate to be converted to a real-world coordinate. </param>
		///
		/// <returns>	The real-world point. </returns>
		/// ----------------------------------------------------------------------------------------------------------------
		public static Point MapToReal(Point real)
		{
			// Negating y is its own inverse, so this matches RealToMap exactly.
			return new Point(real.X, -real.Y);
		}

		/// ----------------------------------------------------------------------------------------------------------------
		/// <summary>	Project a geographic coordinate to a Cartesian coordinate location for the map. </summary>
		///
		/// <param name="geographic">	The geographic coordinate. </param>
		///
		/// <returns>	The Cartesian map point. </returns>
		/// ----------------------------------------------------------------------------------------------------------------
		public static Point ProjectToMap(Geographic2D geographic) 
		{
			return RealToMap(geographic.ToPoint());
        }

        /// ----------------------------------------------------------------------------------------------------------------
        /// <summary>	Project a projected coordinate to a Cartesian coordinate location for the map. </summary>
        ///
        /// <param name="projected">	The projected coordinate. </param>
        ///
        /// <returns>	The Cartesian map point. </returns>
        /// ----------------------------------------------------------------------------------------------------------------
        public static Point ProjectToMap(Projected2D projected)
        {
            return RealToMap(projected.ToPoint());
        }

        /// ----------------------------------------------------------------------------------------------------------------
        /// <summary>	Project a projected coordinate to a Cartesian coordinate location for the map. </summary>
        ///
        /// <param name="x">	The projected easting coordinate. </param>
        /// <param name="y">	Northing coordinate. </param>
        ///
        /// <returns>	The Cartesian map point. </returns>
        /// ----------------------------------------------------------------------------------------------------------------
        public static Point ProjectToMap(double x, double y)
        {
            return new Point(x, -y);
        }

        /// ----------------------------------------------------------------------------------------------------------------
        /// <summary>	Project a vector relative to the local Cartesian coordinate system. </summary>
        ///
        /// <param name="value">	The value to process. </param>
        ///
        /// <returns>	A Vector. </returns>
        /// ----------------------------------------------------------------------------------------------------------------
        public static Vector ProjectToMap(Vector value)
		{
			return new Vector(value.X, -value.Y);
		}

		/// ----------------------------------------------------------------------------------------------------------------
		/// <summary>	Project a polyline node to a Cartesian coordinate system for display on the map. </summary>
		///
		/// <param name="value">	The polyline node. </param>
		///
		/// <returns>	A projected polyline node. </returns>
		/// ----------------------------------------------------------------------------------------------------------------
		public static PolylineNodeR ProjectToMap(PolylineNodeR value)
        {
            return new PolylineNodeR()
            {
                X = value.X,
                Y = -value.Y,
                Bulge = value.Bulge,
                Radius = value.Radius
            };
        }

		/// ----------------------------------------------------------------------------------------------------------------
		/// <summary>	Project a polyline node to a Cartesian coordinate system for display on the map. </summary>
		///
		/// <param name="value">	The polyline node. </param>
		///
		/// <returns>	The projected polyline node. </returns>
		/// ----------------------------------------------------------------------------------------------------------------
		public static PolylineNodeR ProjectToMap(PolylineNodeRLabel value)
        {
            return new PolylineNodeR()
            {
                X = value.X,
                Y = -value.Y,
                Bulge = value.Bulge,
                Radius = value.Radius
            };
        }

        /// ----------------------------------------------------------------------------------------------------------------
        /// <summary>	Unproject the projected2D from map coordinates back to grid coordinates in the current system. </summary>
        ///
        /// <param name="cartesian">	The cartesian. </param>
        ///
        /// <returns>	A Projected2D. </returns>
        /// ----------------------------------------------------------------------------------------------------------------
        public static Projected2D UnprojectProjected2DFromMap(Point cartesian)
        {
            return MapToReal(cartesian).ToProjected2D();
        }

        /// ----------------------------------------------------------------------------------------------------------------
        /// <summary>	Unproject Geographic2D from map coordinates. </summary>
        ///
        /// <param name="cartesian">	The cartesian. </param>
        ///
        /// <returns>	A Geographic2D. </returns>
        /// ----------------------------------------------------------------------------------------------------------------
        public static Geographic2D UnprojectGeographic2DFromMap(Point cartesian)
        {
            return MapToReal(cartesian).ToProjected2D().ToGeographic2D();
        }

        /// ----------------------------------------------------------------------------------------------------------------
        /// <summary>	Unproject geographic from map point. </summary>
        ///
        /// <param name="cartesian">	The cartesian. </param>
        ///
        /// <returns>	A Point. </returns>
        /// ----------------------------------------------------------------------------------------------------------------
        public static Point UnprojectGeographicFromMap(Point cartesian)
        {
            Point mapPoint = MapToReal(cartesian);
            // GridToGeo takes northing first, then easting, and the result is returned as X =
            // longitude and Y = latitude.
            ElleVo.Geodetics.Geodesy.Instance.Working.GridToGeo(mapPoint.Y, mapPoint.X, out double latitude, out double longitude);
            return new Point(longitude, latitude);
        }

        /// ----------------------------------------------------------------------------------------------------------------
        /// <summary>	Gets or sets the window rectangle. </summary>
        ///
        /// <value>	The window rect. </value>
        /// ----------------------------------------------------------------------------------------------------------------
        internal Rect WindowRect { get; set; }

		/// ----------------------------------------------------------------------------------------------------------------
		/// <summary>	Convert a Cartesian map coordinate to a view coordinate. </summary>
		///
		/// <param name="map">	The coordinate relative to the map. </param>
		///
		/// <returns>	The coordinate relative to the view. </returns>
		/// ----------------------------------------------------------------------------------------------------------------
		public Point MapToView(Point map)
		{
			// Offsets are relative to the window's BottomLeft. In y-down map space this is the
			// corner with the largest y.
			return new Point(map.X - this.WindowRect.BottomLeft.X, map.Y - this.WindowRect.BottomLeft.Y);
		}

		/// <summary>	Convert a Cartesian map coordinate to a view coordinate. </summary>
		///
        /// <param name="x">	The x Cartesian map coordinate. </param>
        /// <param name="y">	Cartesian map coordinate. </param>
        ///
        /// <returns> A Point. </returns>
        /// ----------------------------------------------------------------------------------------------------------------
        public Point MapToView(double x, double y)
		{
			return new Point(x - this.WindowRect.BottomLeft.X, y - this.WindowRect.BottomLeft.Y);
		}

        /// ----------------------------------------------------------------------------------------------------------------
        /// <summary>	World coordinates are specified in mathematical Cartesian space.  Converted the coordinate to a
        /// 			Windows Cartesian coordinate as well as the origin to the bottom-left corner. </summary>
        ///
        /// <param name="map">	The world coordinate. </param>
        ///
        /// <returns>	A Point. </returns>
        /// ----------------------------------------------------------------------------------------------------------------
        public Point WorldToView(Point map)
        {
            return WorldToView(map.X, map.Y);
        }

        /// ----------------------------------------------------------------------------------------------------------------
        /// <summary>	Convert a view coordinate back to a world coordinate. </summary>
        ///
        /// <param name="map">	The view coordinate. </param>
        ///
        /// <returns>	A Point. </returns>
        /// ----------------------------------------------------------------------------------------------------------------
        public Point ViewToWorld(Point map)
        {
            return ViewToWorld(map.X, map.Y);
        }

        /// ----------------------------------------------------------------------------------------------------------------
        /// <summary>	World scalar coordinates with the traditional cartesian origin at the
        /// 			bottom-left. </summary>
        ///
        /// <param name="x">	The x scalar coordinate. </param>
        /// <param name="y">	The y scalar coordinate. </param>
        ///
        /// <returns>	A Point. </returns>
        /// ----------------------------------------------------------------------------------------------------------------
        public Point WorldToView(double x, double y)
        {
            // y is negated here too, so world input goes straight to view offsets. ViewToWorld
            // below undoes both steps.
            return new Point(x - this.WindowRect.BottomLeft.X, -y - this.WindowRect.BottomLeft.Y);
        }

        /// ----------------------------------------------------------------------------------------------------------------
        /// <summary>	Convert view scalar coordinates back to world coordinates. </summary>
        ///
        /// <param name="x">	The x scalar coordinate. </param>
        /// <param name="y">	The y scalar coordinate. </param>
        ///
        /// <returns>	A Point. </returns>
        /// ----------------------------------------------------------------------------------------------------------------
        public Point ViewToWorld(double x, double y)
        {
            return new Point(x + this.WindowRect.BottomLeft.X, -this.WindowRect.BottomLeft.Y - y);
        }

		/// <summary>	Create a geometry for a geographic grid overlay. </summary>
		///
        /// <param name="windowRect">	The window rect to grid. </param>
        /// <param name="scale">		The current document scale. </param>
        /// <param name="pixelsPerDip">	The pixels per dip. </param>
        ///
        /// <returns>	A Geometry. </returns>
        /// ----------------------------------------------------------------------------------------------------------------
        internal PathGeometry CreateGeographicGridGeometry(Rect windowRect, double scale, double pixelsPerDip)
		{
			PathGeometry pathGeometry = new PathGeometry();
			Typeface typeface = new Typeface("Tahoma");
			// The font size is in map units, so the screen size stays near 10 at any zoom. The cap
			// keeps it bounded when the scale approaches zero.
			var emSize = Math.Min(10.0 / scale, Constants.MaxFontEmSize);

			// With 24 divisions, the grid is dense. Lines are drawn only every fifth step, but
			// each line is sampled at every step so that curved meridians and parallels bend
			// smoothly.
			if (!GetLatLonSpacing(windowRect, 24, out double minLat, out double maxLat, out double minLon, out double maxLon, out double latSpacing, out double lonSpacing))
			{
				return pathGeometry; // empty geometry
			}

			for (double lineLongitude = minLon; lineLongitude <= maxLon; lineLongitude += lonSpacing * 5.0)
            {
                List<Point> linePoints = [];
                for (double lat = minLat; lat <= maxLat; lat += latSpacing)
                {
					var point = ProjectToMap(new Geographic2D(lat, lineLongitude));
                    linePoints.Add(point);
                }
				AddLineGeometry(pathGeometry, linePoints, false, scale, windowRect, new Longitude(lineLongitude).ToString(), emSize, typeface, pixelsPerDip);
            }

			for (double lineLatitude = minLat; lineLatitude <= maxLat; lineLatitude += latSpacing * 5.0)            
			{
				List<Point> linePoints = [];
				for (double lon = minLon; lon <= maxLon; lon += lonSpacing)
				{
					var point = ProjectToMap(new Geographic2D(lineLatitude, lon));
					linePoints.Add(point);
				}

				AddLineGeometry(pathGeometry, linePoints, false, scale, windowRect, new Latitude(lineLatitude).ToString(), emSize, typeface, pixelsPerDip);
			}

			return pathGeometry;
		}

		/// <summary>	Gets the latitude and longitude spacing for a grid. </summary>
		///
        /// <param name="windowRect">	The window rect. </param>
        /// <param name="divisions">	The number of divisions along the diagonal. </param>
        /// <param name="latSpacing">	[out] The latitude spacing. </param>
        /// <param name="lonSpacing">	[out] The longitude spacing. </param>
        ///
        /// <returns>	True if succeeded, false if it fails. </returns>
        /// ----------------------------------------------------------------------------------------------------------------
        private bool GetLatLonSpacing(Rect windowRect, int divisions, out double minLat, out double maxLat, out double minLon, out double maxLon, out double latSpacing, out double lonSpacing)
		{
			if (windowRect.IsEmpty || windowRect.Height == 0.0 || windowRect.Width == 0.0)
			{
				minLat = 0.0;
				maxLat = 0.0;
				minLon = 0.0;
				maxLon = 0.0;
				latSpacing = 0.0;
				lonSpacing = 0.0;
				return false;
			}

			// The four corners and the centre are unprojected because grid distortion makes
			// latitude and longitude extremes lie off the rectangle's axes. The extremes come from
			// the corners and centre only.
			var topLeftGeographic = UnprojectGeographicFromMap(windowRect.TopLeft);
			var bottomRightGeographic = UnprojectGeographicFromMap(windowRect.BottomRight);
			var topRightGeographic = UnprojectGeographicFromMap(windowRect.TopRight);
			var bottomLeftGeographic = UnprojectGeographicFromMap(windowRect.BottomLeft);
			var centerGeographic = UnprojectGeographicFromMap(windowRect.GetCenter());

			maxLon = Math.Max(centerGeographic.X, Math.Max(topLeftGeographic.X, Math.Max(bottomLeftGeographic.X, Math.Max(topRightGeographic.X, bottomRightGeographic.X))));
			minLon = Math.Min(centerGeographic.X, Math.Min(topLeftGeographic.X, Math.Min(bottomLeftGeographic.X, Math.Min(topRightGeographic.X, bottomRightGeographic.X))));
			maxLat = Math.Max(centerGeographic.Y, Math.Max(topLeftGeographic.Y, Math.Max(bottomLeftGeographic.Y, Math.Max(topRightGeographic.Y, bottomRightGeographic.Y))));
			minLat = Math.Min(centerGeographic.Y, Math.Min(topLeftGeographic.Y, Math.Min(bottomLeftGeographic.Y, Math.Min(topRightGeographic.Y, bottomRightGeographic.Y))));

			double latDivisions = divisions;
			double lonDivisions = divisions;

			// When a pole is inside the view, every longitude meets there. The bounds are forced
			// to the full circle and at least 12 longitude divisions are used, which gives
			// 30-degree spacing.
			var northpole = ProjectToMap(new Geographic2D(90.0, 0.0));
			if (windowRect.Contains(northpole))
			{
				maxLat = 90.0;
				minLon = -180.0;
				maxLon = 180.0;
				if (lonDivisions < 12.0)
					lonDivisions = 12.0;
			}
			var southpole = ProjectToMap(new Geographic2D(-90.0, 0.0));
			if (windowRect.Contains(southpole))
			{
				minLat = -90.0;
				minLon = -180.0;
				maxLon = 180.0;
				if (lonDivisions < 12.0)
					lonDivisions = 12.0;
			}

			var lonRange = maxLon - minLon;
			var latRange = maxLat - minLat;

			lonSpacing = RoundPretty(lonRange / lonDivisions);
			latSpacing = RoundPretty(latRange / latDivisions);

			// Bounds snap outward to multiples of the spacing. Latitude is then clamped to ±90,
			// because outward snapping can pass the poles.
			minLon = Math.Floor(minLon / lonSpacing) * lonSpacing;
			maxLon = Math.Ceiling(maxLon / lonSpacing) * lonSpacing;
			minLat = Math.Floor(minLat / latSpacing) * latSpacing;
			if (minLat < -90.0)
				minLat = -90.0;
			maxLat = Math.Ceiling(maxLat / latSpacing) * latSpacing;
			if (maxLat > 90.0)
				maxLat = 90.0;

			return true;
		}

		/// <summary>	Create a geometry for a geographic grid overlay with ticks.	</summary>
		///
		/// <param name="windowRect">	The window rect to grid. </param>
		/// <param name="scale">		The current document scale. </param>
		/// <param name="pixelsPerDip">	The pixels per dip. </param>
		///
		/// <returns>	The calculated geographic grid geometry ticks ex. </returns>
		/// ----------------------------------------------------------------------------------------------------------------
		internal PathGeometry CreateGeographicGridGeometryTicksEx(Rect windowRect, double scale, double pixelsPerDip)
        {
            PathGeometry pathGeometry = new PathGeometry();
            Typeface typeface = new Typeface("Tahoma");
            var emSize = Math.Min(10.0 / scale, Constants.MaxFontEmSize);

            // With 4 divisions, the grid is coarse. Every step is labelled and ticked, and
            // longitudes are normalised so values past ±180 still project and label correctly.
            if (!GetLatLonSpacing(windowRect, 4, out double minLat, out double maxLat, out double minLon, out double maxLon, out double latSpacing, out double lonSpacing))
            {
                return pathGeometry; // empty geometry
            }

            for (var longitude = minLon; longitude <= maxLon; longitude += lonSpacing)
            {
				var xLongitude = new Longitude(longitude).Normalize();
				List<Point> linePoints = [];
                for (double lat = minLat; lat <= maxLat; lat += latSpacing)
                {
                    var point = ProjectToMap(new Geographic2D(new Latitude(lat), xLongitude));
                    linePoints.Add(point);
                }
				AddLineGeometry(pathGeometry, linePoints, true, scale, windowRect, xLongitude.ToString(), emSize, typeface, pixelsPerDip);
            }

            for (double lineLatitude = minLat; lineLatitude <= maxLat; lineLatitude += latSpacing)
            {
                List<Point> linePoints = [];
                for (double lon = minLon; lon <= maxLon; lon += lonSpacing)
                {
					var xLon = new Longitude(lon).Normalize();
					var point = ProjectToMap(new Geographic2D(new Latitude(lineLatitude), xLon));
                    linePoints.Add(point);
                }

				AddLineGeometry(pathGeometry, linePoints, true, scale, windowRect, new Latitude(lineLatitude).ToString(), emSize, typeface, pixelsPerDip);
            }

            return pathGeometry;
		}

		/// ----------------------------------------------------------------------------------------------------------------
		/// <summary>	Create the segments to construct a tick for display on the map. </summary>
		///
		/// <param name="mapPoint">  	The map coordinate used to place the tick on the map. </param>
		/// <param name="halfTickSize">	The half window tick size. </param>
		///
		/// <returns>	An enumerable list of LineSegment. </returns>
		/// ----------------------------------------------------------------------------------------------------------------
		private IEnumerable<LineSegment> CreateTickSegments(Point mapPoint, double halfTickSize)
        {
            // The unstroked segments act as pen moves within one figure, so the two arms of the
            // cross are not joined to each other or to earlier geometry.
            yield return new LineSegment()
            {
                Point = new Point(mapPoint.X - halfTickSize, mapPoint.Y),
                IsStroked = false
            };
            yield return new LineSegment()
            {
                Point = new Point(mapPoint.X + halfTickSize, mapPoint.Y),
                IsStroked = true
            };
            yield return new LineSegment()
            {
                Point = new Point(mapPoint.X, mapPoint.Y - halfTickSize),
                IsStroked = false
            };
            yield return new LineSegment()
            {
                Point = new Point(mapPoint.X, mapPoint.Y + halfTickSize),
                IsStroked = true
            };
        }

		/// ----------------------------------------------------------------------------------------------------------------
		/// <summary>	A add line path and text geometry to the given path geometry. </summary>
		///
		/// <param name="pathGeometry">  	The path geometry to insert the constructed line geometry and text geometry. </param>
		/// <param name="lineMapPoints"> 	Map coordinates of the line points. </param>
		/// <param name="drawTick">			True to draw a tick on the map. </param>
		/// <param name="scale">		 	The current document scale. </param>
		/// <param name="mapWindowRect"> 	The map window boundaries. </param>
		/// <param name="text">			 	The text to draw with the line. </param>
		/// <param name="emSize">		 	Size of the em. </param>
		/// <param name="typeface">		 	The typeface to use. </param>
		/// <param name="pixelsPerDip">	 	The pixels per dip. </param>
		/// ----------------------------------------------------------------------------------------------------------------
		private void AddLineGeometry(PathGeometry pathGeometry, List<Point> lineMapPoints, bool drawTick, double scale, Rect mapWindowRect, string text, double emSize, Typeface typeface, double pixelsPerDip)
		{
			if (lineMapPoints.Count > 1)
			{
				List<Point> viewPoints = new List<Point>();
				for (int i = 1; i < lineMapPoints.Count; ++i)
				{
					Point p0 = lineMapPoints[i - 1];
					Point p1 = lineMapPoints[i];
					// Each sampled segment is clipped to the window before conversion. Segments
					// that lie fully outside are dropped, so viewPoints holds pairs of points, and
					// the pair loop steps by 2.
					if (CohenSutherland.LineClip(mapWindowRect, ref p0, ref p1))
					{
						Point v0 = this.MapToView(p0);
						Point v1 = this.MapToView(p1);
						viewPoints.Add(v0);
						viewPoints.Add(v1);
					}
				}

				if (viewPoints.Count > 1)
				{
					bool textCreated = false;
					var lineFigure = new PathFigure
					{
						StartPoint = viewPoints[0],
						IsClosed = false,
						IsFilled = false
					};

					for (int pointIndex = 1; pointIndex < viewPoints.Count; pointIndex += 2)
					{
						Point p0 = viewPoints[pointIndex - 1];
						Point p1 = viewPoints[pointIndex];
						// Clipping can collapse a segment to a point. Such a pair is skipped,
						// because it has no direction for the label angle and no length to draw.
						if (p0 != p1)
						{
							if (drawTick)
							{
								// With ticks on, only the end of each visible segment gets a
								// cross; the line itself is not stroked.
								var tickSegments = this.CreateTickSegments(p1, 5.0 / scale);
								foreach (var segment in tickSegments)
								{
                                    lineFigure.Segments.Add(segment);
								}
							}
							else
							{
                                // The unstroked move to p0 starts each pair, so gaps left by
                                // clipped-out segments are not bridged by stray strokes.
                                lineFigure.Segments.Add(
                                    new LineSegment()
                                    {
                                        Point = p0,
                                        IsStroked = false
                                    });
                                lineFigure.Segments.Add(
                                    new LineSegment()
                                    {
                                        Point = p1,
                                        IsStroked = true
                                    });
                            }

							// The label is placed once per line, at the first visible segment, and
							// follows that segment's direction.
							if (!textCreated)
							{
								textCreated = true;
								// place the text at the opening coordinate
								pathGeometry.AddGeometry(CreateTextGeometry(p0, p1, text, emSize, PositionOrigin.TopLeft, typeface, pixelsPerDip));
							}
						}
					}

					pathGeometry.Figures.Add(lineFigure);
				}
			}
		}

		/// <summary>	Adds a tick to 'pathGeometry'. </summary>
		///
        /// <param name="pathGeometry">	   		The path geometry to insert the constructed line geometry and text geometry. </param>
        /// <param name="lineMapPoints">  		Map coordinates of the line points. </param>
        /// <param name="scale">		  		The current document scale. </param>
        /// <param name="mapWindowRect">  		The map window boundaries. </param>
        /// <param name="text">			  		The text to draw with the line. </param>
        /// <param name="emSize">		  		Size of the em. </param>
        /// <param name="typeface">		  		The typeface to use. </param>
        /// ----------------------------------------------------------------------------------------------------------------
        private void AddTickGeometry(PathGeometry pathGeometry, List<Point> lineMapPoints, double scale, Rect mapWindowRect, string text, double emSize, Typeface typeface)
        {
			// Create ticks in offset direction
			PathFigure tickFigure = new PathFigure
			{
				StartPoint = lineMapPoints[0],
				IsClosed = false,
				IsFilled = false
			};
			foreach (var point in lineMapPoints)
            {
                var tickSegments = this.CreateTickSegments(point, 5.0 / scale);
                foreach (var segment in tickSegments)
                {
                    tickFigure.Segments.Add(segment);
                }
            }

            pathGeometry.Figures.Add(tickFigure);
        }

        /// ----------------------------------------------------------------------------------------------------------------
        /// <summary>	Build a text geometry that is rotated consistent with the given line segment. </summary>
        ///
        /// <param name="p0">		   	The origin of the text and the first point on the line. </param>
        /// <param name="p1">		   	The second point on the line. </param>
        /// <param name="text">		   	The text to be drawn. </param>
        /// <param name="emSize">	   	Size of the em. </param>
        /// <param name="textPosition">	The position to draw the text. </param>
        /// <param name="typeface">	   	The typeface to use. </param>
        /// <param name="pixelsPerDip">	The pixels per dip. </param>
        ///
        /// <returns>	A Geometry. </returns>
        /// ----------------------------------------------------------------------------------------------------------------
        private static Geometry CreateTextGeometry(Point p0, Point p1, string text, double emSize, PositionOrigin textPosition, Typeface typeface, double pixelsPerDip)
        {
            var chordVector = Point.Subtract(p1, p0);
            double viewRotation = Vector.AngleBetween(new Vector(1, 0), chordVector);
			// AngleBetween returns -180 to 180. Normalising to 0 to 360 lets one range test catch
			// upside-down text.
			if (viewRotation < 0)
				viewRotation += 360.0;
            PositionOrigin position = textPosition;
            // if rotated more than 90 degrees in either direction, make text upright
            if (viewRotation > 90.0 && viewRotation < 270.0)
            {
                // Text pointing leftward is flipped by 180 degrees so it reads upright. The
                // alignment is mirrored so the text stays on the same side of the anchor.
                viewRotation -= 180.0;
                position = position.Mirror();
            }
            return CreateTextGeometry(p0, text, emSize, viewRotation, position, typeface, pixelsPerDip);
        }

        /// ----------------------------------------------------------------------------------------------------------------
        /// <summary>	Build a formatted text geometry. </summary>
        ///
        /// <param name="textViewOrigin">	Origin of the view. </param>
        /// <param name="text">		   		The text. </param>
        /// <param name="emSize">	   		Size of the em. </param>
        /// <param name="rotation">	   		The rotation. </param>
        /// <param name="textPosition">		The position to draw the text. </param>
        /// <param name="typeface">	   		The typeface. </param>
        /// <param name="pixelsPerDip">		The pixels per dip. </param>
        ///
        /// <returns>	The text geometry. </returns>
        /// ----------------------------------------------------------------------------------------------------------------
        private static Geometry CreateTextGeometry(Point textViewOrigin, string text, double emSize, double rotation, PositionOrigin textPosition, Typeface typeface, double pixelsPerDip)
        {
            var formattedText = new FormattedText(text, System.Globalization.CultureInfo.CurrentCulture, System.Windows.FlowDirection.LeftToRight, typeface, emSize, Brushes.Transparent, pixelsPerDip);
            var textOffset = MapEntity.GetOffset(textPosition, formattedText.Width, formattedText.Height);
            Matrix textTransform = Matrix.Identity;
            if (rotation != 0.0)
            {
                // if rotation then apply to text offset and then convert back to unrotated reference
                textTransform.Rotate(rotation);
                // The alignment offset is rotated into the text's frame first. The origin is then
                // rotated, and the rotated offset is added, so the alignment holds after rotation.
                var rotatedOffset = textTransform.Transform(textOffset);
                // reset to identity matrix
                textTransform = Matrix.Identity;
                // rotate around text origin for map
                textTransform.RotateAt(rotation, textViewOrigin.X, textViewOrigin.Y);
                // apply translation as determined by text alignment
                textTransform.Translate(rotatedOffset.X, rotatedOffset.Y);
            }
            else
            {
                // no rotation so apply alignment directly to origin
                textViewOrigin.X += textOffset.X;
                textViewOrigin.Y += textOffset.Y;
            }            
            // The geometry is built at the aligned origin, so the no-rotation path needs only the
            // identity transform.
            var textGeometry = formattedText.BuildGeometry(textViewOrigin); // it is easier to preset the position of the text so we avoid using a transform on the formatted text
            textGeometry.Transform = new MatrixTransform(textTransform);
            return textGeometry;
        }

		/// <summary>	Creates a geometry for a projected grid. </summary>
		///
        /// <param name="windowRect">  	The window rect. </param>
        /// <param name="scale">	   	The scale. </param>
        /// <param name="pixelsPerDip">	The pixels per dip. </param>
        ///
        /// <returns>	The new projected grid geometry. </returns>
        /// ----------------------------------------------------------------------------------------------------------------
        internal PathGeometry CreateProjectedGridGeometry(Rect windowRect, double scale, double pixelsPerDip)
		{
			PathGeometry pathGeometry = new PathGeometry();
			var emSize = Math.Min(10.0 / scale, Constants.MaxFontEmSize);

			if (!windowRect.IsEmpty)
			{
				Typeface typeface = new Typeface("Tahoma");

				Point v0 = MapToReal(windowRect.TopLeft);
				Point v1 = MapToReal(windowRect.BottomRight);

				int hD, vD;
				Vector gridSpacing;
				hD = 4;
				vD = 4;

				// The window extent is rounded up to a nice size, then split into hD - 1 gaps.
				// Example: a width of 7340 becomes 8000, and 8000 / 3 is about 2667, which
				// NiceRound turns into 3000.
				double dx = Projection.NiceCeiling(Math.Abs(v1.X - v0.X));
				double dy = Projection.NiceCeiling(Math.Abs(v0.Y - v1.Y));

				gridSpacing = new Vector(Projection.NiceRound(dx / (hD - 1)), Projection.NiceRound(dy / (vD - 1)));

				// The bounds snap outward to multiples of the spacing, so grid lines fall on round
				// values and cover the whole window. v0 is the top-left corner, so it gives the
				// minimum x and the maximum y; v1 gives the opposite bounds.
				double xMin = Math.Floor(v0.X / gridSpacing.X) * gridSpacing.X;
				double xMax = Math.Ceiling(v1.X / gridSpacing.X) * gridSpacing.X;
				double yMin = Math.Floor(v1.Y / gridSpacing.Y) * gridSpacing.Y;
				double yMax = Math.Ceiling(v0.Y / gridSpacing.Y) * gridSpacing.Y;

				Point pT, pB;
				// If the window has zero width, the spacing is 0 and x never advances. This loop
				// relies on a non-empty, non-degenerate rectangle.
				for (double x = xMin; x <= xMax; x += gridSpacing.X)
				{
					pT = RealToMap(new Point(x, yMin));
					pB = RealToMap(new Point(x, yMax));

					pT = MapToView(pT);
					pB = MapToView(pB);

					PathFigure lineFigure = new PathFigure
					{
						StartPoint = pT,
						IsClosed = false,
						IsFilled = false
					};
					lineFigure.Segments.Add(new LineSegment() { Point = pB });

					pathGeometry.Figures.Add(lineFigure);

					// Labels sit at the top edge of the real window (v0.Y), not at the snapped
					// yMax, so they stay inside the view.
					pT = RealToMap(new Point(x, v0.Y));
					pT = MapToView(pT);
					var txtX = new FormattedText(Length.FromProjected2D(x).ToString(), System.Globalization.CultureInfo.CurrentCulture, System.Windows.FlowDirection.LeftToRight, typeface, emSize, Brushes.Red, pixelsPerDip);
					pathGeometry.AddGeometry(txtX.BuildGeometry(pT));
				}

				for (double y = yMin; y <= yMax; y += gridSpacing.Y)
				{
					pT = RealToMap(new Point(xMin, y));
					pB = RealToMap(new Point(xMax, y));

					pT = MapToView(pT);
					pB = MapToView(pB);

					PathFigure lineFigure = new PathFigure
					{
						StartPoint = pT,
						IsClosed = false,
						IsFilled = false
					};
					lineFigure.Segments.Add(new LineSegment() { Point = pB });

					pathGeometry.Figures.Add(lineFigure);

					// Northing labels sit at the left edge of the real window (v0.X), so they stay
					// visible.
					pT = RealToMap(new Point(v0.X, y));
					pT = MapToView(pT);
					var txtX = new FormattedText(Length.FromProjected2D(y).ToString(), System.Globalization.CultureInfo.CurrentCulture, System.Windows.FlowDirection.LeftToRight, typeface, emSize, Brushes.Red, pixelsPerDip);
					pathGeometry.AddGeometry(txtX.BuildGeometry(pT));
				}
			}

			return pathGeometry;
		}

        /// ----------------------------------------------------------------------------------------------------------------
        /// <summary>	Creates map entities for a projected grid with labels including text and symbols. </summary>
        ///
        /// <param name="map">	   	The map to model for the entities. </param>
        /// <param name="windowRect">  	The window rect. </param>
        /// <param name="scale">	   	The scale. </param>
        /// <param name="stroke">	   	The stroke. </param>
        ///
        /// <returns>	The new projected grid entities. </returns>
        /// ----------------------------------------------------------------------------------------------------------------
        internal IEnumerable<MapPolylineEntity> CreateProjectedGridEntities(Map map, Rect windowRect, double scale, SolidColorBrush stroke)
        {
            var emSize = 11;
            if (!windowRect.IsEmpty)
            {
                Point lt = MapToReal(windowRect.TopLeft);
                Point rb = MapToReal(windowRect.BottomRight);

                int hD, vD;
                Vector gridSpacing;
                hD = 4;
                vD = 4;

                // This uses the same spacing rule as the geometry grid, so entity grids and
                // geometry grids line up for the same window.
                double dx = NiceCeiling(Math.Abs(rb.X - lt.X));
                double dy = NiceCeiling(Math.Abs(lt.Y - rb.Y));

                gridSpacing = new Vector(NiceRound(dx / (hD - 1)), NiceRound(dy / (vD - 1)));

                double eastingMin = Math.Floor(lt.X / gridSpacing.X) * gridSpacing.X;
                double eastingMax = Math.Ceiling(rb.X / gridSpacing.X) * gridSpacing.X;
                double northingMin = Math.Floor(rb.Y / gridSpacing.Y) * gridSpacing.Y;
                double northingMax = Math.Ceiling(lt.Y / gridSpacing.Y) * gridSpacing.Y;

                for (double easting = eastingMin; easting <= eastingMax; easting += gridSpacing.X)
                {
                    var p0 = RealToMap(new Point(easting, northingMin));
                    var p1 = RealToMap(new Point(easting, northingMax));

                    MapPolylineEntity entity = new MapPolylineEntity(map, null, null)
                    {
                        EmSize = emSize,
                        Stroke = stroke,
                        Points = [p0, p1],
                        Text = Length.FromProjected2D(easting).ToString(),
                        Foreground = stroke,
						TextMinimumScale = 0, 
						TextPositionOnLine = 0.025
					};
                    yield return entity;
                }

				for (double northing = northingMin; northing <= northingMax; northing += gridSpacing.Y)
				{
					var p0 = RealToMap(new Point(eastingMin, northing));
					var p1 = RealToMap(new Point(eastingMax, northing));

					MapPolylineEntity entity = new MapPolylineEntity(map, null, null)
					{
						EmSize = emSize,
						Stroke = stroke,
						Points = [p0, p1],
						Text = Length.FromProjected2D(northing).ToString(),
						IsTextVisible = true,
						Foreground = stroke,
						TextMinimumScale = 0,
						TextPositionOnLine = 0.025
					};
					yield return entity;
				}
			}
        }

        /// ----------------------------------------------------------------------------------------------------------------
        /// <summary>	Creates a geometry for a projected grid that uses ticks instead of lines. </summary>
        ///
        /// <param name="windowRect">  	The window rect. </param>
        /// <param name="scale">	   	The scale. </param>
        /// <param name="pixelsPerDip">	The pixels per dip. </param>
        ///
        /// <returns>	The new projected grid geometry ticks. </returns>
        /// ----------------------------------------------------------------------------------------------------------------
        internal Geometry CreateProjectedGridGeometryTicks(Rect windowRect, double scale, double pixelsPerDip)
		{
			PathGeometry pathGeometry = new PathGeometry();
			var emSize = Math.Min(10.0 / scale, Constants.MaxFontEmSize);

			if (!windowRect.IsEmpty)
			{
				Typeface typeface = new Typeface("Tahoma");

				Point v0 = MapToReal(windowRect.TopLeft);
				Point v1 = MapToReal(windowRect.BottomRight);

				int hD, vD;
				Vector gridSpacing;
				hD = 4;
				vD = 4;

				double dx = Projection.NiceCeiling(Math.Abs(v1.X - v0.X));
				double dy = Projection.NiceCeiling(Math.Abs(v0.Y - v1.Y));

				gridSpacing = new Vector(Projection.NiceRound(dx / (hD - 1)), Projection.NiceRound(dy / (vD - 1)));

				double xMin = Math.Floor(v0.X / gridSpacing.X) * gridSpacing.X;
				double xMax = Math.Ceiling(v1.X / gridSpacing.X) * gridSpacing.X;
				double yMin = Math.Floor(v1.Y / gridSpacing.Y) * gridSpacing.Y;
				double yMax = Math.Ceiling(v0.Y / gridSpacing.Y) * gridSpacing.Y;

				Point p;
				// Half the tick length in map units is divided by the scale, so ticks keep a
				// constant on-screen size as the zoom changes.
				double sc = 5.0 / scale;
				for (double x = xMin; x <= xMax; x += gridSpacing.X)
				{
					p = RealToMap(new Point(x, v0.Y));
					p = MapToView(p);
					var txtX = new FormattedText(Length.FromProjected2D(x).ToString(), System.Globalization.CultureInfo.CurrentCulture, System.Windows.FlowDirection.LeftToRight, typeface, emSize, Brushes.Red, pixelsPerDip);
					pathGeometry.AddGeometry(txtX.BuildGeometry(p));

					for (double y = yMin; y <= yMax; y += gridSpacing.Y)
					{
						// Left-side northing labels are emitted only during the first easting
						// pass, so each label is produced once. This relies on the exact equality
						// of x with xMin on the first iteration.
						if (x == xMin)
						{
							p = RealToMap(new Point(v0.X, y));
							p = MapToView(p);
							txtX = new FormattedText(Length.FromProjected2D(y).ToString(), System.Globalization.CultureInfo.CurrentCulture, System.Windows.FlowDirection.LeftToRight, typeface, emSize, Brushes.Red, pixelsPerDip);
							pathGeometry.AddGeometry(txtX.BuildGeometry(p));
						}

						p = RealToMap(new Point(x, y));
						p = MapToView(p);
						PathFigure lineFigure = new PathFigure
						{
							StartPoint = new Point(p.X - sc, p.Y),
							IsClosed = false,
							IsFilled = false
						};
						lineFigure.Segments.Add(new LineSegment(new Point(p.X + sc, p.Y), true));
						lineFigure.Segments.Add(new LineSegment(new Point(p.X, p.Y - sc), false));
						lineFigure.Segments.Add(new LineSegment(new Point(p.X, p.Y + sc), true));

						pathGeometry.Figures.Add(lineFigure);

					}
				}
			}

			return pathGeometry;
		}

        /// ----------------------------------------------------------------------------------------------------------------
        /// <summary>	Creates map entities for a projected grid that uses ticks instead of lines. </summary>
        ///
        /// <param name="map">	   	The map to be modeled. </param>
        /// <param name="windowRect">  	The window rect. </param>
        /// <param name="scale">	   	The scale. </param>
        /// <param name="stroke">	   	The stroke. </param>
        ///
        /// <returns>	An enumerator that allows foreach to be used to process projected grid tick entities in this collection. </returns>
        /// ----------------------------------------------------------------------------------------------------------------
        internal IEnumerable<MapEntity> CreateProjectedGridTickEntities(Map map, Rect windowRect, double scale, SolidColorBrush stroke)
		{
			int emSize = 11;
			if (!windowRect.IsEmpty)
			{
				Point lt = MapToReal(windowRect.TopLeft);
				Point rb = MapToReal(windowRect.BottomRight);

				int hD, vD;
				Vector gridSpacing;
				hD = 4;
				vD = 4;

				double dx = NiceCeiling(Math.Abs(rb.X - lt.X));
				double dy = NiceCeiling(Math.Abs(lt.Y - rb.Y));

				gridSpacing = new Vector(NiceRound(dx / (hD - 1)), NiceRound(dy / (vD - 1)));

				double eastingMin = Math.Floor(lt.X / gridSpacing.X) * gridSpacing.X;
				double eastingMax = Math.Ceiling(rb.X / gridSpacing.X) * gridSpacing.X;
				double northingMin = Math.Floor(rb.Y / gridSpacing.Y) * gridSpacing.Y;
				double northingMax = Math.Ceiling(lt.Y / gridSpacing.Y) * gridSpacing.Y;

				for (double easting = eastingMin; easting <= eastingMax; easting += gridSpacing.X)
				{
					{ // labels along top
						var pS = RealToMap(new Point(easting, lt.Y));
						var text = Length.FromProjected2D(easting).ToString();
						MapTextEntity txtEntity = new(map, null, null)
						{
							Origin = pS,
							Text = text,
							Foreground = stroke,
							EmSize = emSize,
							MinimumScale = 0,
							TextPosition = PositionOrigin.CenterRight,
							RotationAngle = -90.0
						};
						yield return txtEntity;
					}

					for (double northing = northingMin; northing <= northingMax; northing += gridSpacing.Y)
					{
						// Left-edge labels are yielded only on the first column, so each northing
						// is labelled once.
						if (easting == eastingMin)
						{ // labels along left side
							var pS = RealToMap(new Point(lt.X, northing));
							var text = Length.FromProjected2D(northing).ToString();
							MapTextEntity txtEntity = new(map, null, null)
							{
								Origin = pS,
								Text = text,
								Foreground = stroke,
								EmSize = emSize,
								MinimumScale = 0,
								TextPosition = PositionOrigin.CenterRight,
								RotationAngle = 0.0
							};
							yield return txtEntity;
						}

						// tick at intersection
						var p0 = RealToMap(new Point(easting, northing));
						var sym = new MapSymbolEntity(map, null, null)
						{
							Origin = p0,
							SymbolSize = 10,
							SymbolType = EntitySymbolType.Cross,
							Stroke = stroke,
							MinimumScale = 0
						};
						yield return sym;
					}
				}	// for
			}	// if
		}

		/// <summary>	Round down to a "nice" number based on its leading digit. </summary>
		///
        /// <param name="value">	The value to be rounded. </param>
        ///
        /// <returns>	The rounded value. </returns>
        /// ----------------------------------------------------------------------------------------------------------------
        public static double NiceFloor(double value)
        {
            if (value == 0.0)
            {
                return 0;
            }
            else if (value < 0.0)
            {
                // Negative values mirror through the opposite rounding, so flooring -7340 gives
                // -NiceCeiling(7340) = -8000, which is still toward negative infinity.
                return -NiceCeiling(-value);
            }

            // The exponent picks the leading decimal place. Example: 7340 gives exponent 3, so the
            // result is floor(7.34) * 1000 = 7000.
            int exponent = (int)Math.Floor(Math.Log10(value));
            return Math.Floor(value / expt(10, exponent)) * expt(10, exponent);
        }

        /// ----------------------------------------------------------------------------------------------------------------
        /// <summary>	Rounds the given value to a "nice" round value based on it's digits. </summary>
        ///
        /// <param name="value">	The value to be rounded. </param>
        ///
        /// <returns>	The nice round result. </returns>
        /// ----------------------------------------------------------------------------------------------------------------
        public static double NiceRound(double value)
        {
			if (value == 0.0)
			{
				return 0.0;
			}
			else if (value < 0.0)
			{
				return -Projection.NiceRound(-value);
			}

			// The leading digit is rounded to nearest. Example: 0.0267 gives exponent -2, so the
			// result is round(2.67) * 0.01 = 0.03. Math.Round uses banker's rounding, so 2.5
			// becomes 2 and 3.5 becomes 4.
			int exponent = (int)Math.Floor(Math.Log10(value));
			return Math.Round(value / expt(10, exponent)) * expt(10, exponent);
		}

		/// <summary>	Round element to a more friendly round number. </summary>
		///
        /// <param name="val">	The value. </param>
        ///
        /// <returns>	The rounded value. </returns>
        /// ----------------------------------------------------------------------------------------------------------------
        private static double RoundPretty(double val)
        {
            // Spacing is only a fraction of the leading power of ten: the value is scaled so one
            // digit sits before the point, rounded, then scaled back. For exponents above 1 the
            // rounding step is a quarter of that power. Example: 37 has exponent 1, so mult stays
            // 1 and 3.7 rounds to 4, giving 40. 370 has exponent 2, so mult is 4; 3.7 times 4 is
            // 14.8, which rounds to 15, and 15 / 4 = 3.75 gives 375.
            int mult = 1;
            // Log10 of zero is negative infinity and of a negative value is NaN. Callers must pass
            // a positive range, which GetLatLonSpacing only ensures when the view spans some
            // degrees.
            double exponent = Math.Floor(Math.Log10(val));
            if (exponent > 1.0)
                mult = 4;
            return Math.Round((val * mult) * Math.Pow(10.0, -exponent)) / mult / Math.Pow(10.0, -exponent);
        }

        /// ----------------------------------------------------------------------------------------------------------------
        /// <summary>	Round up to a "nice" number based on its leading digit. </summary>
        ///
        /// <param name="value">	The value to be rounded. </param>
        ///
        /// <returns>	The rounded value. </returns>
        /// ----------------------------------------------------------------------------------------------------------------
        public static double NiceCeiling(double value)
        {
            if (value == 0.0)
            {
                return 0;
            }
            else if (value < 0.0)
            {
                // This mirrors NiceFloor, so ceiling -7340 gives -7000. The two methods recurse
                // into each other only once, because the argument becomes positive.
                return -NiceFloor(-value);
            }

            // The leading digit is rounded up. Example: 7340 gives exponent 3, so the result is
            // ceiling(7.34) * 1000 = 8000. A value that is already nice is returned unchanged.
            int exponent = (int)Math.Floor(Math.Log10(value));
            return Math.Ceiling(value / expt(10, exponent)) * expt(10, exponent);
        }

        /// ----------------------------------------------------------------------------------------------------------------
        /// <summary>	Exponential to the power of a given integer. </summary>
        ///
        /// <param name="a">	The value to use a the base. </param>
        /// <param name="n">	The power. </param>
        ///
        /// <returns>	The exponential. </returns>
        /// ----------------------------------------------------------------------------------------------------------------
        private static double expt(double a, int n)
        {
            // This is repeated multiplication or division by an integer power rather than
            // Math.Pow, so expt(10, -2) divides 1 by 10 twice. With n equal to 0, the result is 1.
            double result = 1;
            for (; n > 0; n--)
            {
                result *= a;
            }
            for (; n < 0; n++)
            {
                result /= a;
            }
            return result;
        }

        /// ----------------------------------------------------------------------------------------------------------------
        /// <summary>	Raised when the projection is changed.  Listen for this event to keep a cached
        /// 			value of the current projection. </summary>
        /// ----------------------------------------------------------------------------------------------------------------
        public event EventHandler<EventArgs<int>> Changed;

        /// ----------------------------------------------------------------------------------------------------------------
        /// <summary>	Executes the changed action. </summary>
        ///
        /// <param name="newCrsCode">	The new code. </param>
        /// ----------------------------------------------------------------------------------------------------------------
        internal void NotifyChanged(int newCrsCode)
        {
            // The delegate is copied to a local first, so a handler removed on another thread
            // between the check and the call does not cause a null call.
            var changed = this.Changed;
            if (changed != null)
            {
				try
				{
					// Any exception thrown by a subscriber is swallowed, so one failing listener
					// cannot stop the coordinate system change. It also cannot block later
					// handlers in the chain after the failure point.
					changed(this, new EventArgs<int>(newCrsCode));
				}
				catch
				{
				}
			}
            return;
        }
    }
}
