/*
 * Draws one subsea structure on a 2D map as two entities on its entity layer: a tan sphere symbol
 * labelled with the structure's name, and a red outline geometry loaded from the structure's 2D
 * CAD file. Both entities share the origin projected from the structure's Projected2D position,
 * which Redraw recomputes. Property-grid attributes expose symbol and outline visibility and
 * colours, plus read-only position and attitude text. A Changed subscription refreshes the label,
 * position and outline. ToXElement and FromXElement save and restore the display settings.
 */
namespace ElleVo.SubseaStructures.ViewModels
{
    using System;
    using System.ComponentModel;
    using System.IO;
    using System.Windows;
    using System.Windows.Media;
    using System.Windows.Media.Media3D;
    using System.Xml.Linq;
    using Caliburn.Micro;
    using ElleVo.Common.Cad;
    using ElleVo.Common.Coordinates;
    using ElleVo.Common.Interfaces;
    using ElleVo.Common.Units;
    using ElleVo.Maps;
    using ElleVo.Maps.ViewModels;
    using ElleVo.SubseaStructures.Models;
    using Structure = Models.Structure;

    public class StructureMapEntityLayerViewModel : MapEntityLayerViewModel
    {
        private Structure structure;
        private MapLabeledSymbolEntity symbolEntity;
        private MapGeometryEntity outlineEntity;

        internal const string SerializationName = "Structure";

        public StructureMapEntityLayerViewModel(Structure structure, MapEntityLayer entityLayer)
            : base(entityLayer)
        {
            // The whole entity layer is drawn at 80% opacity.
            entityLayer.Opacity = 0.8;

            this.structure = structure;

            // The symbol's UniqueName is the structure object itself, not a string.
            symbolEntity = new MapLabeledSymbolEntity(entityLayer.Map)
            {
                Origin = Projection.ProjectToMap(structure.Projected2D),
                SymbolType = EntitySymbolType.Sphere,
                SymbolSize = 10,
                Stroke = Brushes.Tan,
                Foreground = Brushes.Transparent,
                Label = structure.Name,
                LabelBrush = Brushes.Tan,
                EmSize = 9,
                MinimumScale = 0.001,
                UniqueName = structure,
            };

            AddMapEntity(symbolEntity);
            // The symbol is rendered at once, while the outline has no geometry until LoadOutline
            // supplies it.
            symbolEntity.Render();

            outlineEntity = new MapGeometryEntity(entityLayer.Map)
            {
                Origin = Projection.ProjectToMap(structure.Projected2D),
                Stroke = Brushes.Red,
                Name = "Outline",
                MinimumScale = 0.001
            };

            AddMapEntity(outlineEntity);

            // Redraw sets both origins and renders the layer; LoadOutline then runs without being
            // awaited, so the constructor returns before the CAD file has loaded.
            Redraw();
            LoadOutline();

            // The handler uses both entities, and both exist by this point.
            structure.Changed += OnStructureChanged;
        }

        internal Structure Structure
        {
            get { return structure; }
            // Setting a structure updates only the symbol's Name, not its Label or position; the
            // Changed subscription stays on the structure passed to the constructor.
            set
            {
                structure = value;
                symbolEntity.Name = structure.Name;
            }
        }

        [Category("Basic|Symbol")]
        [DisplayName("Visibility")]
        public bool SymbolVisibilty
        {
            get
            {
                return symbolEntity.Visibility == Visibility.Visible;
            }
            set
            {
                symbolEntity.Visibility = value ? Visibility.Visible : Visibility.Collapsed;
                symbolEntity.Render();
            }
        }

        [DisplayName("Outline")]
        public Color SymbolOutlineColor
        {
            get { return symbolEntity.Stroke.Color; }
            set
            {
                // The brush is rebuilt and the symbol re-rendered only when the colour actually
                // differs; the fill, label and outline colours follow the same pattern.
                if (symbolEntity.Stroke.Color != value)
                {
                    symbolEntity.Stroke = new SolidColorBrush(value);
                    symbolEntity.Render();
                }
            }
        }

        [DisplayName("Fill")]
        public Color SymbolFillColor
        {
            get { return symbolEntity.Foreground.Color; }
            set
            {
                if (symbolEntity.Foreground.Color != value)
                {
                    symbolEntity.Foreground = new SolidColorBrush(value);
                    symbolEntity.Render();
                }
            }
        }

        [DisplayName("Label")]
        public Color SymbolColor
        {
            get { return symbolEntity.LabelBrush.Color; }
            set
            {
                if (symbolEntity.LabelBrush.Color != value)
                {
                    symbolEntity.LabelBrush = new SolidColorBrush(value);
                    symbolEntity.Render();
                }
            }
        }

        [Category("Basic|Outline")]
        [DisplayName("Visibility")]
        public bool OutlineVisibilty
        {
            get
            {
                // The outline accessors tolerate a null entity: they report hidden and Transparent
                // and ignore writes.
                if (outlineEntity == null)
                {
                    return false;
                }

                return outlineEntity.Visibility == Visibility.Visible;
            }
            set
            {
                if (outlineEntity != null)
                {
                    outlineEntity.Visibility = value ? Visibility.Visible : Visibility.Collapsed;
                    outlineEntity.Render();
                }
            }
        }

        [DisplayName("Color")]
        public Color OutlineColor
        {
            get
            {
                if (outlineEntity == null)
                {
                    return Colors.Transparent;
                }

                return outlineEntity.Stroke.Color;
            }
            set
            {
                if (outlineEntity != null)
                {
                    if (outlineEntity.Stroke.Color != value)
                    {
                        outlineEntity.Stroke = new SolidColorBrush(value);
                        outlineEntity.Render();
                    }
                }
            }
        }

        #region Properties

        [Category("Detail|General")]
        public string Name
        {
            get { return structure.Name; }
        }

        public string Type
        {
            // Reports the runtime class name of the structure object, so subclasses show their own
            // name.
            get { return structure.GetType().Name; }
        }

        [Category("Position")] public string East => structure.Projected2D.Easting.ToString();

        public string North => structure.Projected2D.Northing.ToString();

        /// <summary>
        /// Depth is shown as the text of Elevation.Inverse(), not of Elevation itself.
        /// </summary>
        public string Depth => structure.Elevation.Inverse().ToString();

        [Category("Attitude")] public string Heading => structure.Heading.ToString();

        public string Pitch => structure.Pitch.ToString();

        public string Roll => structure.Roll.ToString();

        /// <summary>
        /// Kept out of the property grid; ToXElement writes it and FromXElement restores it.
        /// </summary>
        [Browsable(false)] public bool IsCurrentMapCenter { get; set; }

        #endregion


        private void OnStructureChanged(object sender, EventArgs e)
        {
            Action action = () =>
            {
                // A null or blank name becomes an empty label.
                symbolEntity.Label = !string.IsNullOrWhiteSpace(structure.Name) ? structure.Name : string.Empty;
                Redraw();
                LoadOutline();
            };

            // Any exception from the refresh is swallowed, so a failed update leaves the entities
            // as they stood at the failing step.
            try
            {
                action();
            }
            catch { }
        }

        public void Redraw()
        {
            // Both entities share the origin projected from Projected2D, so the symbol and the
            // outline stay together when the structure moves.
            var origin = Projection.ProjectToMap(structure.Projected2D);

            symbolEntity.Origin = origin;
            outlineEntity.Origin = origin;

            RenderLayer();
        }

        /// <summary>
        /// Because this is async void, callers cannot await it; every exception, including those
        /// after the await, is caught and written to the trace.
        /// </summary>
        private async void LoadOutline()
        {
            try
            {
                // No path or a missing file only logs a trace line, and the outline keeps whatever
                // geometry it had before.
                if (string.IsNullOrEmpty(this.structure.Model2DFile) || !File.Exists(this.structure.Model2DFile))
                {
                    System.Diagnostics.Trace.WriteLine($"Structure {this.structure.Name} missing 2D template file");
                    return;
                }

                var resolver = IoC.Get<ICadFileLoaderFactory>();
                // If no ICadFileLoaderFactory is resolved, nothing is loaded.
                if (resolver != null)
                {
                    using (var helper = resolver.Create(this.structure.Model2DFile, false))
                    {
                        var geometry = await helper.LoadDrawingGeometryAsync();
                        // A null or Geometry.Empty result leaves the outline unchanged.
                        if (geometry != null && geometry != System.Windows.Media.Geometry.Empty)
                        {
                            // TransformGroup applies its children in order, so the drawing is
                            // mirrored in Y first and then rotated by the heading. With a heading
                            // of 90 the point (1, 2) becomes (1, -2) and then (2, 1), since WPF's
                            // RotateTransform turns positive angles clockwise.
                            var transformGroup = new TransformGroup();
                            var scaleTransform = new ScaleTransform(1, -1);
                            var rotationTransform = new RotateTransform(structure.Heading.DecimalDegrees);
                            transformGroup.Children.Add(scaleTransform);
                            transformGroup.Children.Add(rotationTransform);

                            outlineEntity.Geometry = geometry;
                            // Only the group's final matrix is stored; the rotation is rebuilt
                            // from the current heading each time LoadOutline runs, for example
                            // after a Changed event.
                            outlineEntity.TransformMatrix = transformGroup.Value;

                            this.entityLayer.Render();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine(ex.Message);
            }
        }

        public override XName XName
        {
            get
            {
                return SerializationName;
            }
        }

        public override XElement ToXElement(XName name)
        {
            // The name argument is not used. The element is always named Structure and holds Id,
            // Name and Visible attributes, Symbol and Outline children, and an IsCurrentMapCenter
            // element.
            return new XElement(SerializationName,
                new XAttribute("Id", structure.Id),
                new XAttribute("Name", structure.Name),
                new XAttribute("Visible", Visible),
                symbolEntity.ToXElement("Symbol"),
                outlineEntity.ToXElement("Outline"),
                new XElement("IsCurrentMapCenter", IsCurrentMapCenter)
            );
        }

        public override void FromXElement(XElement element)
        {
            if (element == null)
            {
                return;
            }

            // Any exception stops the restore silently; settings applied before it stay applied.
            try
            {
                // A missing Visible attribute counts as visible. Id and Name are written by
                // ToXElement but are not read back here.
                this.entityLayer.Visibility = ((bool?)element.Attribute("Visible") ?? true) ? Visibility.Visible : Visibility.Collapsed;

                this.symbolEntity.FromXElement(element.Element("Symbol"));
                this.outlineEntity.FromXElement(element.Element("Outline"));

                // The ?? operator binds before ?:, so this yields the stored value, or true when
                // the element is missing.
                this.IsCurrentMapCenter = (bool?)element.Element("IsCurrentMapCenter") ?? true ? true : false;
            }
            catch { }
        }

        public override void Dispose()
        {
            // Detaches from whichever structure the field holds at this point.
            structure.Changed -= OnStructureChanged;

            base.Dispose();
        }
    }
}
