/*
 * Holds how a crane body is drawn (colour, a small symbol, a 2D housing outline and a 3D model
 * file name) and reads and writes these settings as XML. Both constructors start from shared
 * static defaults, and the property setters put those defaults back whenever null is assigned. The
 * outline is stored in its own length unit and offset. UpdateOutline turns it into a frozen copy
 * that is scaled into the working unit of Geodesy.Instance and then shifted by the translation.
 * Setting LengthUnit, OutlineTranslation or OutlineGeometry does not rerun that step, so callers
 * must call UpdateOutline afterwards.
 */
using ElleVo.Common.Coordinates;
using ElleVo.Common.Units;
using ElleVo.Geodetics;
using System;
using System.Diagnostics;
using System.Globalization;
using System.Windows;
using System.Windows.Media;
using System.Xml.Linq;
using ElleVo.Common.Extensions;
using ElleVo.Common.GeometrySupport;
using ElleVo.Common.Interfaces;

namespace ElleVo.Cranes.Models
{
    /// <summary>
    /// Crane body visual config; colour, symbol, housing outline and 3D model.
    /// </summary>
    public class BodyVisual
    {
        /// <summary>
        /// Used by the default constructor and passed to FromColorString as the fallback when
        /// reading XML.
        /// </summary>
        private static Color DefaultColor = Colors.Orange;

        private Geometry symbolGeometry;
        private string outlineSourceFile;
        private Geometry outlineGeometry;
        private Engineering3D outlineTranslation;
        private LengthUnit lengthUnit;

        /// <summary>
        /// Ctor; create a new body visual with default settings.
        /// </summary>
        public BodyVisual()
        {
            this.Color = DefaultColor;
            this.symbolGeometry = DefaultSymbolGeometry;
            this.outlineGeometry = DefaultGeometry;
            this.outlineGeometry.Freeze();
            this.outlineTranslation = DefaultOutlineTranslation;
            this.lengthUnit = Length.DistanceUnitOfMeasureCode;
            // Transforms the default circle so that a default-constructed visual already has an
            // outline in working units.
            this.UpdateOutline();
            this.outlineSourceFile = string.Empty;
            this.Model3DFile = string.Empty;
        }

        public BodyVisual(XElement element)
            : this()
        {
            // Everything read below overrides the defaults set by this(); the outline transform
            // from that call is discarded when OutlineGeometry is replaced further down.
            this.Color = element.Element("Color").FromColorString(DefaultColor);
            this.Model3DFile = element.GetElementValue<string>("Model3DFile", string.Empty);
            this.OutlineSourceFile = element.GetElementValue<string>("OutlineSourceFile", string.Empty);
            this.OutlineTranslation = new Engineering3D(element.Element("OutlineTranslation"));
            // The current unit is passed as the fallback, so a missing LengthUnit element keeps
            // the constructor default.
            this.LengthUnit = element.GetElementValue<LengthUnit>("LengthUnit", this.LengthUnit);
            int? outlineUoMCode = (int?)element.Element("OutlineUoMCode");
            // A valid OutlineUoMCode takes precedence over the LengthUnit element read just above.
            if (outlineUoMCode != null && Length.IsValidUoMCode((int)outlineUoMCode))
                this.LengthUnit = LengthUnits.ToLengthUnit((LengthUoMCode)outlineUoMCode);
            try
            {
                // The text is parsed with the invariant culture to match ToXElement, which writes
                // it with CultureInfo(""). Clone gives an unfrozen copy of the parsed geometry.
                string outlineGeometry = element.GetElementValue<string>("OutlineGeometry");
                var converter = new GeometryConverter();
                this.OutlineGeometry = ((Geometry)converter.ConvertFromInvariantString(outlineGeometry)).Clone();
            }
            catch (Exception)
            {
                // Any failure to read or parse the outline falls back to the default circle
                // instead of aborting the load.
                this.OutlineGeometry = DefaultGeometry;
            }
            // Reapplies scaling and translation using the unit and offset that were just loaded.
            this.UpdateOutline();
        }

        public XElement ToXElement(XName name)
        {
            // Symbol geometry and OutlineUoMCode are not written, so a reload leaves
            // SymbolGeometry at its default and takes the unit only from LengthUnit.
            return new XElement(name,
                new XElement("Color", this.Color.ToColorString()),
                new XElement("OutlineSourceFile", this.OutlineSourceFile),
                new XElement("OutlineGeometry", this.OutlineGeometry.ToString(new CultureInfo(""))),
                this.OutlineTranslation.ToXElement("OutlineTranslation"),
                new XElement("LengthUnit", this.LengthUnit),
                new XElement("Model3DFile", this.Model3DFile));
        }

        /// <summary>
        /// Color of the visual.
        /// </summary>
        public Color Color { get; set; }

        /// <summary>
        /// Gets or sets the symbol geometry; should be centred on <see cref="Point"/> (0, 0).
        /// </summary>
        public Geometry SymbolGeometry
        {
            get { return this.symbolGeometry; }
            set
            {
                this.symbolGeometry = value;
                if (this.symbolGeometry == null) this.symbolGeometry = DefaultSymbolGeometry;
            }
        }

        public string OutlineSourceFile
        {
            get { return this.outlineSourceFile; }
            set
            {
                this.outlineSourceFile = value;
                // Whitespace-only or null names are stored as an empty string, so readers can
                // compare against string.Empty.
                if (string.IsNullOrWhiteSpace(this.outlineSourceFile)) this.outlineSourceFile = string.Empty;
            }
        }

        public Geometry OutlineGeometry
        {
            get { return this.outlineGeometry; }
            set
            {
                this.outlineGeometry = value;
                if (this.outlineGeometry == null) this.outlineGeometry = DefaultGeometry;
            }
        }

        public Engineering3D OutlineTranslation
        {
            get { return this.outlineTranslation; }
            set
            {
                this.outlineTranslation = value;
                if (this.outlineTranslation == null) this.outlineTranslation = DefaultOutlineTranslation;
            }
        }

        public LengthUnit LengthUnit
        {
            get { return this.lengthUnit; }
            set { this.lengthUnit = value; }
        }

        public string Model3DFile { get; set; }

        /// <summary>
        /// Scales the outline geometry to the working units and translates it by the outline translation.
        /// </summary>
        /// <returns>true if the outline was updated.</returns>
        public bool UpdateOutline()
        {
            try
            {
                // The clone's Transform is replaced, not combined with any earlier one, so
                // repeated calls do not compound scale or offset.
                Geometry geo = this.OutlineGeometry.Clone();
                var tg = new TransformGroup();

                // Gives the number of working units in one outline unit. For example, an outline
                // in feet with a working unit of metres gives 0.3048, so the default radius of 2
                // becomes about 0.61.
                double scale = Unit.ConvertUnit(1.0, LengthUnits.GetUnit(this.LengthUnit), Geodesy.Instance.Working.UoM);
                var scaling = new ScaleTransform(scale, scale);

                // Only X and Y are used, because the outline is 2D and the Z offset has no effect
                // on it.
                double x = this.outlineTranslation.X.ToProjected2D().Value;
                double y = this.outlineTranslation.Y.ToProjected2D().Value;

                var trans = new TranslateTransform(x, y);

                // TransformGroup applies its children in order, so the offset is added after
                // scaling and stays in working units without being scaled.
                tg.Children.Add(scaling);
                tg.Children.Add(trans);

                geo.Transform = tg;

                this.OutlineGeometry = geo;
                // The result is frozen so it can be shared by rendering code and cannot be
                // changed.
                this.OutlineGeometry.Freeze();
                return true;
            }
            catch (Exception ex)
            {
                // On failure the previous OutlineGeometry is left unchanged and the method returns
                // false.
                System.Diagnostics.Trace.WriteLine(string.Format("Error: Failed to create correct crane housing outline: {0}", ex.Message));
            }
            return false;
        }

        /// <summary>
        /// The default shape (A circle); not to be confused with the <see cref="DefaultSymbolGeometry" />;
        /// the geometry is expected to have (0, 0) as the origin unlike symbol geometries which are Y-flipped.
        /// </summary>
        private static Geometry DefaultGeometry
        {
            get
            {
                if (defaultGeometry == null) defaultGeometry = CreateDefaultGeometry();
                return defaultGeometry;
            }
        }

        /// <summary>
        /// CreateDefaultGeometry
        /// </summary>
        /// <returns>A circle.</returns>
        private static Geometry CreateDefaultGeometry()
        {
            // Builds an unfilled circle of radius 2 centred on (0, 0) from two clockwise
            // half-circle arcs: from (-2, 0) to (2, 0) and back.
            var geometry = new StreamGeometry();
            StreamGeometryContext context = geometry.Open();
            double radius1 = 2;
            var begixpoint = new Point(-radius1, 0);
            var endpoint = new Point(radius1, 0);
            context.BeginFigure(begixpoint, false, false);
            context.ArcTo(endpoint, new Size(radius1, radius1), 0, true, SweepDirection.Clockwise, true, false);
            context.ArcTo(begixpoint, new Size(radius1, radius1), 0, false, SweepDirection.Clockwise, true, false);
            context.Close();
            // Frozen because one instance is shared by every visual that falls back to the
            // default.
            geometry.Freeze();
            return geometry;
        }

        /// <summary>
        /// The zero offset is created once and shared, so the default outline is not shifted.
        /// </summary>
        private static Engineering3D DefaultOutlineTranslation
        {
            get
            {
                if (defaultOutlineTranslation == null)
                    defaultOutlineTranslation = new Engineering3D(
                            Length.EmptyDistance,
                            Length.EmptyDistance,
                            Length.EmptyDistance);
                return defaultOutlineTranslation;
            }
        }

        private static Geometry DefaultSymbolGeometry
        {
            get
            {
                if (defaultSymbolGeometry == null)
                {
                    // A triangle with corners at (-0.3, -0.3), (0.3, -0.3) and (0, 0.3) around the
                    // origin.
                    defaultSymbolGeometry = GeometryHelpers.CreateGeometry(new PointCollection{
                        new Point(-0.3, -0.3),
                        new Point(0.3, -0.3),
                        new Point(0, 0.3)
                    }, true, true, true); // Shallow geometry and may be shared so freeze it
                    defaultSymbolGeometry.Freeze();
                }
                return defaultSymbolGeometry;
            }
        }

        private static Geometry defaultGeometry;
        private static Engineering3D defaultOutlineTranslation;
        private static Geometry defaultSymbolGeometry;
    }
}
