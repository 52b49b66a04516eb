/*
 * Builds the WPF geometries for map symbols, each drawn about the origin within a unit box, so
 * that a caller's scale factor becomes the symbol's drawn size. CreateGeometry maps an
 * EntitySymbolType to one of the static properties. Every property except Empty builds its shape
 * once on first use, freezes it into a private static field and hands back a Clone. That clone is
 * a modifiable copy on which a caller may set Transform, as the map entities do before drawing.
 * The Create methods instead build a fresh shape from given dimensions on each call.
 * AvailableSymbols supplies value and display-name pairs for a subset of the types.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using ElleVo.Common.GeometrySupport;
using ElleVo.Common.Units;

namespace ElleVo.Maps
{
    public static class GeometrySymbol
    {
        // circle centered at [0,0] with diameter = 1.0
        private static Geometry circle;

        /// <summary>
        /// Yields twelve pairs of a symbol type and its display text, in a fixed order. Types such
        /// as Diamond, Dot or Person, which CreateGeometry also handles, are not offered here. The
        /// iterator runs afresh on each enumeration and creates new tuples each time.
        /// </summary>
        public static IEnumerable<Tuple<EntitySymbolType, string>> AvailableSymbols
        {
            get
            {
                yield return Tuple.Create(EntitySymbolType.Empty, "None");
                yield return Tuple.Create(EntitySymbolType.Circle, "Circle");
                yield return Tuple.Create(EntitySymbolType.Square, "Square");
                yield return Tuple.Create(EntitySymbolType.Triangle, "Triangle");
                yield return Tuple.Create(EntitySymbolType.Anchor, "Anchor");
                yield return Tuple.Create(EntitySymbolType.Tripod, "Tripod");
                yield return Tuple.Create(EntitySymbolType.X, "X");
                yield return Tuple.Create(EntitySymbolType.Star, "Star");
                yield return Tuple.Create(EntitySymbolType.Cross, "Cross");
                yield return Tuple.Create(EntitySymbolType.Plus, "Plus");
                yield return Tuple.Create(EntitySymbolType.CrossInCircle, "Cross In Circle");
                yield return Tuple.Create(EntitySymbolType.Arrow, "Arrow");
            }
        }

        /// <summary>
        /// Every handled type except Empty returns a new modifiable copy. Empty hands back the
        /// shared Geometry.Empty.
        /// </summary>
        public static Geometry CreateGeometry(EntitySymbolType symbolType)
        {
            switch (symbolType)
            {
                case EntitySymbolType.Empty:
                    return Empty;
                case EntitySymbolType.Cross:
                    return Cross;
                case EntitySymbolType.Plus:
                    return Plus;
                case EntitySymbolType.X:
                    return X;
                case EntitySymbolType.Circle:
                    return Circle;
                case EntitySymbolType.Square:
                    return Square;
                case EntitySymbolType.Triangle:
                    return Triangle;
                case EntitySymbolType.Anchor:
                    return Anchor;
                case EntitySymbolType.Tripod:
                    return Tripod;
                case EntitySymbolType.CrossInCircle:
                    return CrossInCircle;
                case EntitySymbolType.Star:
                    return Star;
                case EntitySymbolType.Arrow:
                    return Arrow;
                case EntitySymbolType.Diamond:
                    return Diamond;
                // DiamondMarker shares the Diamond shape; only the enum value differs.
                case EntitySymbolType.DiamondMarker:
                    return Diamond;
                case EntitySymbolType.SolidRingCrossBox:
                    return SolidRingCrossBox;
                case EntitySymbolType.Arrowhead:
                    return Arrowhead;
                case EntitySymbolType.Pointer:
                    return Pointer;
                case EntitySymbolType.Dot:
                    return Dot;
                case EntitySymbolType.CircleX:
                    return CircleX;
                case EntitySymbolType.Asterisk:
                    return Asterisk;
                case EntitySymbolType.Hollow:
                    return Hollow;
                case EntitySymbolType.Cargo:
                    return Cargo;
                case EntitySymbolType.ROV:
                    return ROV;
                case EntitySymbolType.Person:
                    return Person;
                case EntitySymbolType.Platform:
                    return Platform;
                case EntitySymbolType.Vessel:
                    return Vessel;
                case EntitySymbolType.Victim:
                    return Victim;
                case EntitySymbolType.SwimmerXor:
                    return SwimmerXor;
                case EntitySymbolType.Sphere:
                    return Sphere;
                case EntitySymbolType.MinusInCircle:
                    return MinusInCircle;
                case EntitySymbolType.SymbolA:
                    return SymbolA;
                case EntitySymbolType.SymbolC:
                    return SymbolC;
                default:
                    // Reached for any enum value without a case, including an integer cast to the
                    // enum that names no member. The message is the value's ToString: a member
                    // name, or the number for an undefined value.
                    throw new NotImplementedException(symbolType.ToString());
            }
        }

        /// <summary>
        /// Not cached or cloned: every caller receives the same Geometry.Empty instance.
        /// MapSymbolCollectionEntity stops rendering for the Empty type before it would set a
        /// Transform, so that path never changes this instance.
        /// </summary>
        public static Geometry Empty => Geometry.Empty;

        /// <summary>
        /// Circle of radius 0.5, so a scale of s draws a circle s across. The first call builds and
        /// freezes it; later calls only clone it.
        /// </summary>
        public static Geometry Circle
        {
            get
            {
                if (circle == null)
                {
                    circle = new EllipseGeometry(new Point(0.0, 0.0), 0.5, 0.5);
                    circle.Freeze();
                }

                // The frozen cache can't take a Transform, since setting one on a frozen geometry
                // throws. Callers therefore get a clone they may change without affecting later
                // callers.
                return circle.Clone();
            }
        }

        // square centered at [0,0] with diameter = 1.0 and Clockwise orientation
        private static Geometry square;

        public static Geometry Square
        {
            get
            {
                if (square == null)
                {
                    // Rect from (-0.5, -0.5) with width and height 1, so the centre is the origin
                    // and each side runs from -0.5 to 0.5.
                    square = new RectangleGeometry(new Rect(-0.5, -0.5, 1, 1));
                    square.Freeze();
                }

                return square.Clone();
            }
        }

        /// <summary>
        /// Builds a new square of side size centred on the origin on each call; size 8 gives
        /// corners (-4, -4) and (4, 4). Unlike the cached properties it returns the frozen geometry
        /// itself, so a caller that needs a Transform must clone it first.
        /// </summary>
        public static Geometry CreateSquare(double size)
        {
            var geometry = new RectangleGeometry(new Rect(-size / 2.0, -size / 2.0, size, size));
            geometry.Freeze();
            return geometry;
        }

        /// <summary>
        /// Uses the same bounds as CreateSquare but inscribes an ellipse in them, giving a circle
        /// of diameter size. It is also returned frozen.
        /// </summary>
        public static Geometry CreateCircle(double size)
        {
            var geometry = new EllipseGeometry(new Rect(-size / 2.0, -size / 2.0, size, size));
            geometry.Freeze();
            return geometry;
        }

        /// <summary>
        /// Horizontal and vertical strokes of length size through the origin, plus a circle of
        /// radius half, so CreateCrossInCircle(1) matches the CrossInCircle shape. It is built
        /// fresh on each call and returned frozen.
        /// </summary>
        public static Geometry CreateCrossInCircle(double size)
        {
            var half = size / 2.0;

            var result = new GeometryGroup {
                Children = { new LineGeometry(new Point(-half, 0), new Point(half, 0)),
                new LineGeometry(new Point(0, half), new Point(0, -half)),
                new EllipseGeometry(new Point(0,0), half, half)}
            };

            result.Freeze();
            return result;
        }

        /// <summary>
        /// Draws a shaft from the origin to (0, -size) with the head at the far end, so the origin
        /// is the arrow's tail. The barbs run back from the tip by size * arrowheadRatio, at
        /// deflection off the shaft.
        /// </summary>
        public static Geometry CreateArrow(double size, double arrowheadRatio, Angle deflection)
        {
            var p0 = new Point(0.0, 0.0);
            var p1 = new Point(0.0, -size);

            var result = new GeometryGroup();
            result.Children.Add(new LineGeometry(p1, p0));

            // Barbs are added only for a ratio in [0, 1] and a deflection strictly between 0 and
            // 90 degrees. Otherwise, including a negative ratio or a NaN angle, the result is a
            // bare line.
            if ((arrowheadRatio >= 0) && (arrowheadRatio <= 1) && (deflection.Radians > 0) &&
                (deflection.Radians < (Math.PI / 2)))
            {
                // Worked example: size 1, ratio 0.2 and deflection 30 degrees give xx = 0.2 * sin
                // 30 = 0.1 and yy = 0.2 * cos 30 ≈ 0.173, so the barbs end at (±0.1, -0.827).
                var xx = size * arrowheadRatio * Math.Sin(deflection.Radians);
                var yy = size * arrowheadRatio * Math.Cos(deflection.Radians);

                var pl = new Point(-xx, -size + yy);
                var pr = new Point(xx, -size + yy);

                result.Children.Add(new LineGeometry(p1, pl));
                result.Children.Add(new LineGeometry(p1, pr));
            }
            // Frozen then cloned, so the caller gets an unfrozen copy whose Transform it can set,
            // as MapArrowEntity does on every render.
            result.Freeze();
            return result.Clone();
        }

        /// <summary>
        /// Mirror of CreateArrow with the tip at the origin and the shaft running to (0, -size), so
        /// the barbs hang from (0, 0) to (±xx, -yy).
        /// </summary>
        public static Geometry CreateUpArrow(double size, double arrowheadRatio, Angle deflection)
        {
            var p0 = new Point(0.0, -size);
            var p1 = new Point(0.0, 0.0);

            var result = new GeometryGroup();
            result.Children.Add(new LineGeometry(p1, p0));

            if ((arrowheadRatio >= 0) && (arrowheadRatio <= 1) && (deflection.Radians > 0) &&
                (deflection.Radians < (Math.PI / 2)))
            {
                var xx = size * arrowheadRatio * Math.Sin(deflection.Radians);
                var yy = size * arrowheadRatio * Math.Cos(deflection.Radians);

                // Barb ends are measured from the tip at the origin. Arrow's size 1, ratio 0.5 and
                // 30 degrees give (±0.25, -0.433).
                var pl = new Point(-xx, -yy);
                var pr = new Point(xx, -yy);

                result.Children.Add(new LineGeometry(p1, pl));
                result.Children.Add(new LineGeometry(p1, pr));
            }

            result.Freeze();
            return result.Clone();
        }

        // plus centered at [0,0] with diameter = 1.0
        private static Geometry plus;

        public static Geometry Plus
        {
            get
            {
                if (plus == null)
                {
                    // Two unit strokes crossing at the origin. Open lines have no fill, so only
                    // the pen shows.
                    plus = new GeometryGroup
                    {
                        Children =
                        {
                            new LineGeometry(new Point(-0.5, 0.0), new Point(0.5, 0.0)),
                            new LineGeometry(new Point(0, 0.5), new Point(0, -0.5))
                        }
                    };
                    plus.Freeze();
                }

                return plus.Clone();
            }
        }

        // cross centered at [0,0] with diameter = 1.0
        private static Geometry cross;

        public static Geometry Cross
        {
            get
            {
                if (cross == null)
                {
                    // Unlike Plus, the horizontal bar sits at y = 0.16 instead of 0, so the
                    // strokes cross off centre. The vertical stroke still spans -0.5 to 0.5.
                    cross = new GeometryGroup
                    {
                        Children =
                        {
                            new LineGeometry(new Point(-0.5, 0.16), new Point(0.5, 0.16)),
                            new LineGeometry(new Point(0, 0.5), new Point(0, -0.5))
                        }
                    };
                    cross.Freeze();
                }

                return cross.Clone();
            }
        }

        // x centered at [0,0] with diameter = 1.0 and Clockwise orientation
        private static Geometry x;

        public static Geometry X
        {
            get
            {
                if (x == null)
                {
                    // Both diagonals of the unit square, corner to corner, so each stroke is about
                    // 1.414 long.
                    x = new GeometryGroup
                    {
                        Children =
                        {
                            new LineGeometry(new Point(-0.5, 0.5), new Point(0.5, -0.5)),
                            new LineGeometry(new Point(-0.5, -0.5), new Point(0.5, 0.5))
                        }
                    };
                    x.Freeze();
                }

                return x.Clone();
            }
        }

        // star centered at [0,0] with diameter = 1.0
        private static Geometry star;

        public static Geometry Star
        {
            get
            {
                if (star == null)
                {
                    // The diagonal strokes end at ±0.35355, which is 0.5 * sin 45 degrees. All
                    // eight stroke ends therefore lie on the circle of radius 0.5, keeping the
                    // star within the same 1.0 diameter as Plus.
                    star = new GeometryGroup
                    {
                        Children =
                        {
                            new LineGeometry(new Point(-0.35355, 0.35355),
                                new Point(0.35355, -0.35355)),
                            new LineGeometry(new Point(-0.35355, -0.35355),
                                new Point(0.35355, 0.35355)),
                            new LineGeometry(new Point(-0.5, 0.0), new Point(0.5, 0.0)),
                            new LineGeometry(new Point(0, 0.5), new Point(0, -0.5))
                        }
                    };
                    star.Freeze();
                }

                return star.Clone();
            }
        }

        // triangle centered at [0,0] with diameter = 1.0 and Clockwise orientation
        private static Geometry triangle;

        public static Geometry Triangle
        {
            get
            {
                if (triangle == null)
                {
                    // Base along y = -0.5 and apex at (0, 0.5), so the triangle fills the unit
                    // box: 1.0 wide at the base and 1.0 high.
                    triangle = GeometryHelpers.CreateGeometry(new PointCollection
                    {
                        new Point(-0.5, -0.5),
                        new Point(0.5, -0.5),
                        new Point(0, 0.5)
                    }, true, true, true);


                    triangle.Freeze();
                }

                return triangle.Clone();
            }
        }

        // anchor centered at [0,0] with diameter = 1.0 and Clockwise orientation
        private static Geometry anchor;

        public static Geometry Anchor
        {
            get
            {
                if (anchor == null)
                {
                    // Built from three children: a crossbar at y = 0.25, a full-height shank, and
                    // an unfilled half-circle arc.
                    var geometryGroup = new GeometryGroup();

                    geometryGroup.Children.Add(new LineGeometry(new Point(-0.35, 0.25), new Point(0.35, 0.25)));
                    geometryGroup.Children.Add(new LineGeometry(new Point(0, 0.5), new Point(0, -0.5)));

                    // IsFilled is false, so the open arc isn't closed into a filled half disc when
                    // a fill brush is given.
                    var pathFigure = new PathFigure {StartPoint = new Point(-0.5, 0), IsFilled = false};

                    // Runs clockwise from (-0.5, 0) to (0.5, 0) with radius 0.5 and the small-arc
                    // flag. In WPF's y-down space this passes through (0, -0.5), the side opposite
                    // the crossbar.
                    pathFigure.Segments.Add(new ArcSegment(new Point(0.5, 0), new Size(0.5, 0.5), 0, false,
                        SweepDirection.Clockwise, true));

                    geometryGroup.Children.Add(new PathGeometry(new[] {pathFigure}));

                    anchor = geometryGroup;
                    anchor.Freeze();
                }

                return anchor.Clone();
            }
        }

        // tripod centered at [0,0] with diameter = 1.0 and Clockwise orientation
        private static Geometry tripod;

        public static Geometry Tripod
        {
            get
            {
                if (tripod == null)
                {
                    // A top bar at y = 0.5 and two legs from its midpoint to the lower corners
                    // (±0.5, -0.5).
                    tripod = new GeometryGroup
                    {
                        Children =
                        {
                            new LineGeometry(new Point(-0.5, 0.5), new Point(0.5, 0.5)),
                            new LineGeometry(new Point(0.0, 0.5), new Point(-0.5, -0.5)),
                            new LineGeometry(new Point(0.0, 0.5), new Point(0.5, -0.5))
                        }
                    };


                    tripod.Freeze();
                }

                return tripod.Clone();
            }
        }

        // crossInCircle centered at [0,0] with diameter = 1.0
        private static Geometry crossInCircle;
        /// <summary>
        /// Cache for the Arrow property, which builds it through CreateUpArrow.
        /// </summary>
        private static Geometry arrow;

        public static Geometry CrossInCircle
        {
            get
            {
                if (crossInCircle == null)
                {
                    // Same strokes as Plus, plus the radius 0.5 circle. The ellipse is the only
                    // child that takes a fill.
                    crossInCircle = new GeometryGroup
                    {
                        Children =
                        {
                            new LineGeometry(new Point(-0.5, 0.0), new Point(0.5, 0.0)),
                            new LineGeometry(new Point(0, 0.5), new Point(0, -0.5)),
                            new EllipseGeometry(new Point(0.0, 0.0), 0.5, 0.5)
                        }
                    };
                    crossInCircle.Freeze();
                }

                return crossInCircle.Clone();
            }
        }

        // a circle centered at [0,0] with diameter = 1.0 and its horizontal diameter
        private static Geometry minusInCircle;

        public static Geometry MinusInCircle
        {
            get
            {
                if (minusInCircle == null)
                {
                    // Only the horizontal stroke of CrossInCircle, with the same circle.
                    minusInCircle = new GeometryGroup
                    {
                        Children =
                        {
                            new LineGeometry(new Point(-0.5, 0.0), new Point(0.5, 0.0)),
                            new EllipseGeometry(new Point(0.0, 0.0), 0.5, 0.5)
                        }
                    };
                    minusInCircle.Freeze();
                }

                return minusInCircle.Clone();
            }
        }

        // the head of an arrow centered at [0,0] with diameter = 1.0: a triangle notched at its
        // base, its tip where the Triangle's is
        private static Geometry arrowhead;

        public static Geometry Arrowhead
        {
            get
            {
                if (arrowhead == null)
                {
                    // Four points closed into a chevron: the tip at (0, 0.5), the outer corners at
                    // (±0.5, -0.5), and the notch at (0, -0.25), 0.25 inside the base line.
                    arrowhead = GeometryHelpers.CreateGeometry(new PointCollection
                    {
                        new Point(0, 0.5),
                        new Point(0.5, -0.5),
                        new Point(0, -0.25),
                        new Point(-0.5, -0.5)
                    }, true, true, true);

                    arrowhead.Freeze();
                }

                return arrowhead.Clone();
            }
        }

        public static Geometry Arrow
        {
            get
            {
                if (arrow == null)
                {
                    // Size 1 with a half-length head at 30 degrees. The tip is the origin and the
                    // shaft ends at (0, -1), so unlike most cached shapes this one isn't centred
                    // but spans y from -1 to 0.
                    arrow = CreateUpArrow(1, 0.5, Angle.FromDegrees(30));
                    // CreateUpArrow hands back an unfrozen clone, so it is frozen here before
                    // caching.
                    arrow.Freeze();
                }

                return arrow.Clone();
            }
        }

        // diamond centered at [0,0] with diameter = 1.0: the square turned 45 degrees
        private static Geometry diamond;

        public static Geometry Diamond
        {
            get
            {
                if (diamond == null)
                {
                    // Vertices at the four edge midpoints of the unit square, giving a square of
                    // side about 0.707 turned 45 degrees.
                    diamond = GeometryHelpers.CreateGeometry(new PointCollection
                    {
                        new Point(0, -0.5),
                        new Point(0.5, 0),
                        new Point(0, 0.5),
                        new Point(-0.5, 0)
                    }, true, true, true);

                    diamond.Freeze();
                }

                return diamond.Clone();
            }
        }

        // a ring with a cross, inside the square, centered at [0,0] with diameter = 1.0
        private static Geometry solidRingCrossBox;

        public static Geometry SolidRingCrossBox
        {
            get
            {
                if (solidRingCrossBox == null)
                {
                    // Square, inscribed circle and a plus. Under the GeometryGroup's default
                    // even-odd rule, the area inside both the square and the circle is counted
                    // twice and left unfilled, so a fill covers only the four corners outside the
                    // ring.
                    solidRingCrossBox = new GeometryGroup
                    {
                        Children =
                        {
                            new RectangleGeometry(new Rect(-0.5, -0.5, 1, 1)),
                            new EllipseGeometry(new Point(0.0, 0.0), 0.5, 0.5),
                            new LineGeometry(new Point(-0.5, 0.0), new Point(0.5, 0.0)),
                            new LineGeometry(new Point(0, 0.5), new Point(0, -0.5))
                        }
                    };
                    solidRingCrossBox.Freeze();
                }

                return solidRingCrossBox.Clone();
            }
        }

        // a triangle pointing down, its tip at [0,0] and its base 1.0 wide, 1.0 above the point
        private static Geometry pointer;

        public static Geometry Pointer
        {
            get
            {
                if (pointer == null)
                {
                    // Tip at the origin and base at y = -1.0, so when drawn at a point the tip
                    // lands on it and the body sits wholly to one side, unlike the centred shapes.
                    pointer = GeometryHelpers.CreateGeometry(new PointCollection
                    {
                        new Point(0, 0),
                        new Point(0.5, -1.0),
                        new Point(-0.5, -1.0)
                    }, true, true, true);

                    pointer.Freeze();
                }

                return pointer.Clone();
            }
        }

        // a small disc centered at [0,0] with diameter = 0.3
        private static Geometry dot;

        public static Geometry Dot
        {
            get
            {
                if (dot == null)
                {
                    // Radii of 0.15, so at a given scale it comes out at 30 percent of a Circle's
                    // width. It is a closed ellipse and takes the fill brush.
                    dot = new EllipseGeometry(new Point(0.0, 0.0), 0.15, 0.15);
                    dot.Freeze();
                }

                return dot.Clone();
            }
        }

        // the X inside the circle, centered at [0,0] with diameter = 1.0
        private static Geometry circleX;

        public static Geometry CircleX
        {
            get
            {
                if (circleX == null)
                {
                    // Uses the same ±0.35355 diagonal ends as Star, which lie on the circle, so
                    // the X meets the outline at 45 degrees.
                    circleX = new GeometryGroup
                    {
                        Children =
                        {
                            new LineGeometry(new Point(-0.35355, 0.35355), new Point(0.35355, -0.35355)),
                            new LineGeometry(new Point(-0.35355, -0.35355), new Point(0.35355, 0.35355)),
                            new EllipseGeometry(new Point(0.0, 0.0), 0.5, 0.5)
                        }
                    };
                    circleX.Freeze();
                }

                return circleX.Clone();
            }
        }

        // six strokes 60 degrees apart, centered at [0,0] with diameter = 1.0
        private static Geometry asterisk;

        public static Geometry Asterisk
        {
            get
            {
                if (asterisk == null)
                {
                    // A vertical stroke plus two strokes at ±30 degrees from horizontal. 0.43301
                    // is 0.5 * cos 30 degrees and 0.25 is 0.5 * sin 30 degrees, so all six ends
                    // lie at radius 0.5.
                    asterisk = new GeometryGroup
                    {
                        Children =
                        {
                            new LineGeometry(new Point(0, 0.5), new Point(0, -0.5)),
                            new LineGeometry(new Point(-0.43301, 0.25), new Point(0.43301, -0.25)),
                            new LineGeometry(new Point(-0.43301, -0.25), new Point(0.43301, 0.25))
                        }
                    };
                    asterisk.Freeze();
                }

                return asterisk.Clone();
            }
        }

        // a ring centered at [0,0], outer diameter = 1.0, inner diameter = 0.7; its centre stays open when filled
        private static Geometry hollow;

        public static Geometry Hollow
        {
            get
            {
                if (hollow == null)
                {
                    // EvenOdd makes the area inside both ellipses count twice, so it drops out of
                    // the fill and only the band between radius 0.35 and 0.5 is painted.
                    hollow = new GeometryGroup
                    {
                        FillRule = FillRule.EvenOdd,
                        Children =
                        {
                            new EllipseGeometry(new Point(0.0, 0.0), 0.5, 0.5),
                            new EllipseGeometry(new Point(0.0, 0.0), 0.35, 0.35)
                        }
                    };
                    hollow.Freeze();
                }

                return hollow.Clone();
            }
        }
    

        // a crate: a square with both diagonals, centered at [0,0], 1.0 wide
        private static Geometry cargo;

        public static Geometry Cargo
        {
            get
            {
                if (cargo == null)
                {
                    // WPF path markup: M starts a figure, L draws a line and Z closes it. This
                    // gives the closed unit square plus its two diagonals as separate open
                    // figures.
                    cargo = Geometry.Parse("M-0.5,-0.5 L0.5,-0.5 L0.5,0.5 L-0.5,0.5 Z M-0.5,-0.5 L0.5,0.5 M0.5,-0.5 L-0.5,0.5");
                    cargo.Freeze();
                }

                return cargo.Clone();
            }
        }

        // an ROV seen from above: a box 0.6 wide and 1.0 long with its tether stroke out of the top
        private static Geometry rov;

        public static Geometry ROV
        {
            get
            {
                if (rov == null)
                {
                    // The closed box runs from y = -0.3 to 0.5, and a separate stroke continues
                    // from (0, -0.3) to (0, -0.5), so the whole shape spans 1.0 end to end.
                    rov = Geometry.Parse("M-0.3,-0.3 L0.3,-0.3 L0.3,0.5 L-0.3,0.5 Z M0,-0.3 L0,-0.5");
                    rov.Freeze();
                }

                return rov.Clone();
            }
        }

        // a standing figure 1.0 tall: head, body, arms and legs, centered at [0,0]
        private static Geometry person;

        public static Geometry Person
        {
            get
            {
                if (person == null)
                {
                    // The head is two half-circle arcs of radius 0.1 between (-0.1, -0.4) and
                    // (0.1, -0.4), since a single arc whose end equals its start draws nothing.
                    // The head is centred at (0, -0.4), so its lowest point is at y = -0.3, where
                    // the body stroke starts.
                    person = Geometry.Parse("M-0.1,-0.4 A0.1,0.1 0 1 1 0.1,-0.4 A0.1,0.1 0 1 1 -0.1,-0.4 Z M0,-0.3 L0,0.1 M-0.3,-0.15 L0.3,-0.15 M0,0.1 L-0.25,0.5 M0,0.1 L0.25,0.5");
                    person.Freeze();
                }

                return person.Clone();
            }
        }

        // a platform: a deck 1.0 wide on two legs down to the seabed line
        private static Geometry platform;

        public static Geometry Platform
        {
            get
            {
                if (platform == null)
                {
                    // The deck is the closed rectangle from y = -0.5 to -0.2. The legs start under
                    // it at x = ±0.3 and splay out to ±0.4, where they meet the base line at y =
                    // 0.5.
                    platform = Geometry.Parse("M-0.5,-0.5 L0.5,-0.5 L0.5,-0.2 L-0.5,-0.2 Z M-0.3,-0.2 L-0.4,0.5 M0.3,-0.2 L0.4,0.5 M-0.5,0.5 L0.5,0.5");
                    platform.Freeze();
                }

                return platform.Clone();
            }
        }

        // a hull seen from above, bow up: 0.6 wide and 1.0 long, centered at [0,0]
        private static Geometry vessel;

        public static Geometry Vessel
        {
            get
            {
                if (vessel == null)
                {
                    // Five-point closed outline: the point at (0, -0.5), shoulders at y = -0.2,
                    // and a square end along y = 0.5.
                    vessel = Geometry.Parse("M0,-0.5 L0.3,-0.2 L0.3,0.5 L-0.3,0.5 L-0.3,-0.2 Z");
                    vessel.Freeze();
                }

                return vessel.Clone();
            }
        }

        // a figure lying down, 1.0 long: head, body, arms and legs, centered at [0,0]
        private static Geometry victim;

        public static Geometry Victim
        {
            get
            {
                if (victim == null)
                {
                    // Builds the head from two arcs as Person does, turned on its side: the head
                    // is centred at (-0.4, 0), the body runs from its edge at x = -0.3 to 0.1, the
                    // arms cross at x = -0.15, and the legs spread to (0.5, ±0.25).
                    victim = Geometry.Parse("M-0.4,-0.1 A0.1,0.1 0 1 1 -0.4,0.1 A0.1,0.1 0 1 1 -0.4,-0.1 Z M-0.3,0 L0.1,0 M-0.15,-0.3 L-0.15,0.3 M0.1,0 L0.5,-0.25 M0.1,0 L0.5,0.25");
                    victim.Freeze();
                }

                return victim.Clone();
            }
        }

        // a swimmer: head, body level in the water, one arm reaching forward, over a wave line
        private static Geometry swimmerXor;

        public static Geometry SwimmerXor
        {
            get
            {
                if (swimmerXor == null)
                {
                    // Head centred at (-0.4, -0.1) with the body along y = -0.1. The wave is two
                    // quadratic Bézier segments (Q) whose control points, at y = 0.1 and y = 0.5,
                    // lie on either side of the line y = 0.3, giving one swell each way.
                    swimmerXor = Geometry.Parse("M-0.4,-0.2 A0.1,0.1 0 1 1 -0.4,0 A0.1,0.1 0 1 1 -0.4,-0.2 Z M-0.3,-0.1 L0.5,-0.1 M-0.2,-0.1 L-0.5,-0.4 M-0.5,0.3 Q-0.25,0.1 0,0.3 Q0.25,0.5 0.5,0.3");
                    swimmerXor.Freeze();
                }

                return swimmerXor.Clone();
            }
        }
    

        // a sphere: its outline and equator, centered at [0,0] with diameter = 1.0
        private static Geometry sphere;

        public static Geometry Sphere
        {
            get
            {
                if (sphere == null)
                {
                    // The second ellipse has the full 0.5 horizontal radius but only 0.15
                    // vertical, so it spans the outline side to side as a flattened band.
                    sphere = new GeometryGroup
                    {
                        Children =
                        {
                            new EllipseGeometry(new Point(0.0, 0.0), 0.5, 0.5),
                            new EllipseGeometry(new Point(0.0, 0.0), 0.5, 0.15)
                        }
                    };
                    sphere.Freeze();
                }

                return sphere.Clone();
            }
        }

        // the letter A, centered at [0,0], 1.0 high
        private static Geometry symbolA;

        public static Geometry SymbolA
        {
            get
            {
                if (symbolA == null)
                {
                    // The crossbar ends exactly on the legs. The left leg runs from (-0.4, 0.5) to
                    // (0, -0.5), so at y = 0.1 its x is -0.4 + 0.4 * 0.4 = -0.24.
                    symbolA = Geometry.Parse("M-0.4,0.5 L0,-0.5 L0.4,0.5 M-0.24,0.1 L0.24,0.1");
                    symbolA.Freeze();
                }

                return symbolA.Clone();
            }
        }

        // the letter C, an open circle of diameter 1.0 centered at [0,0], its gap to the right
        private static Geometry symbolC;

        public static Geometry SymbolC
        {
            get
            {
                if (symbolC == null)
                {
                    // Both ends sit on the right at (0.35, ±0.35), close to radius 0.5 at 45
                    // degrees. Large-arc flag 1 with sweep flag 0 takes the long way round,
                    // through the left side.
                    symbolC = Geometry.Parse("M0.35,-0.35 A0.5,0.5 0 1 0 0.35,0.35");
                    symbolC.Freeze();
                }

                return symbolC.Clone();
            }
        }
    }
}
