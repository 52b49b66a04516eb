/*
 * Provides map handles: markers that can be dragged or rotated, plus the context menu shown for
 * them. Handle draws a geometry symbol at a map point, and CadLayerEntityHandle moves a CAD
 * entity. Both follow one protocol: OnManipulationStarting, then Translate or Rotate calls that
 * add to DeltaX, DeltaY and DeltaRotation and redraw, then OnManipulationCompleted; ClearDelta
 * resets the offsets. Remove, InsertBefore and InsertAfter only raise events, leaving the actual
 * change to subscribers. SelectableHandle wraps any handle as a selectable item whose menu calls
 * those three methods.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Caliburn.Micro;
using ElleVo.Common;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Interfaces;
using ElleVo.Common.Units;
using ElleVo.Framework.Results;
using ElleVo.Geodetics;
using ElleVo.Geodetics.Extensions;
using ElleVo.Maps.Tools;
using ElleVo.Modules.Menu;
using ElleVo.Modules.Menu.Models;
using ElleVo.Modules.Menu.ViewModels;
using MenuItem = ElleVo.Modules.Menu.Models.MenuItem;
using SecurityViewModel = ElleVo.Common.SecurityViewModel;

namespace ElleVo.Maps
{
    /// <summary>
    /// Exposes an IHandle to selection. The Can flags are read each time ContextMenu is built, so
    /// changing them affects the next menu opened.
    /// </summary>
    public class SelectableHandle : ISelectable
    {
        readonly IHandle handle;

        public bool ConfirmRemove { get; set; } = true;

        public SelectableHandle(IHandle handle)
        {
            this.handle = handle;

            CanRemove = true;

            CanInsertBefore = false;
            CanInsertAfter = false;
        }

        public bool CanRemove { get; set; }

        public bool CanInsertBefore { get; set; }

        public bool CanInsertAfter { get; set; }

        public Projected2D MousePosition { get; set; }

        /// <summary>
        /// Rebuilt on every read, with all entries placed under a single Node submenu.
        /// </summary>
        public IMenu ContextMenu
        {
            get
            {
                var items = MenuItems.ToArray();
                if (!items.Any())
                {
                    return null;
                }

                return new MenuViewModel
                       {
                           new MenuItem("Node") { items }
                       };
            }
        }

        /// <summary>
        /// Yields entries lazily in a fixed order: Remove, Insert before and Insert after when
        /// enabled, then the Copy to submenu, which always appears.
        /// </summary>
        private IEnumerable<MenuItemBase> MenuItems
        {
            get
            {
                if (this.CanRemove)
                    yield return new MenuItem("Remove", Remove);

                if (this.CanInsertBefore)
                    yield return new MenuItem("Insert before", InsertBefore);

                if (this.CanInsertAfter)
                    yield return new MenuItem("Insert after", InsertAfter);

                yield return OtherMenuItem;
            }
        }

        private Projected2D Projected2D => this.handle.Projected2D;

        /// <summary>
        /// Clipboard is offered only when SecurityViewModel.HidePosition is false, followed by one
        /// entry per IAcceptCoordinates resolved from Caliburn's IoC container. Those entries get
        /// the position read when the menu is built, while the clipboard entry reads it when
        /// clicked.
        /// </summary>
        private StandardMenuItem OtherMenuItem
        {
            get
            {
                var menu = new MenuItem("Copy to");

                if (!SecurityViewModel.HidePosition)
                    menu.Add(new MenuItem("Clipboard", this.CopyToClipboard));

                foreach (var menuItem in Caliburn.Micro.IoC.GetAll<IAcceptCoordinates>().ToMenuItem(Projected2D))
                    menu.Add(menuItem);

                return menu;
            }
        }

        private IEnumerable<global::Caliburn.Micro.IResult> CopyToClipboard()
        {
            yield return new LambdaResult(c => this.Projected2D.ToClipboard());
        }

        /// <summary>
        /// With confirmation, it yields a Yes/No message box that defaults to No and removes the
        /// handle only on Yes. Without confirmation, the removal happens as soon as the coroutine
        /// is enumerated and nothing is yielded.
        /// </summary>
        private IEnumerable<IResult> Remove()
        {
            if (this.ConfirmRemove)
            {
                yield return Framework.Results.Show.MessageBox("Remove this item?", "Confirm", Framework.MessageBoxButton.YesNo,
                                                               Framework.MessageBoxImage.Question,
                                                               Framework.MessageBoxButton.No, result =>
                                                               {
                                                                   if (result.WasSelected(Framework.MessageBoxResult.Yes))
                                                                   {
                                                                       this.handle.Remove();
                                                                   }
                                                               });
            }
            else
            {
                this.handle.Remove();
            }
        }

        /// <summary>
        /// Wrapped in LambdaResult so the insert runs when the coroutine executes the result, not
        /// when the menu is built.
        /// </summary>
        private IEnumerable<IResult> InsertBefore()
        {
            yield return new LambdaResult(c => this.handle.InsertBefore());
        }

        private IEnumerable<IResult> InsertAfter()
        {
            yield return new LambdaResult(c => this.handle.InsertAfter());
        }
    }

    /// <summary>
    /// Draws a geometry symbol at the entity's Origin, shifted by the manipulation deltas, with an
    /// optional text label.
    /// </summary>
    public class Handle : MapEntity, IHandle
    {
        private Geometry geometry;
        private Geometry boundsGeometry;
        /// <summary>
        /// Semi-transparent label background (alpha 128 of 255), shared by all handles.
        /// </summary>
        private static readonly SolidColorBrush DefaultLabelBackground = new SolidColorBrush(Color.FromArgb(128, 245, 245, 220));


        /// <summary>
        /// These events start with an empty handler so they can be raised without a null check; the
        /// Remove and insert events below have no default and are raised with ?.Invoke.
        /// </summary>
        public event EventHandler ManipulationStartingEvent = (a, c) => { };
        

        public event EventHandler ManipulationCompletedEvent = (a, c) => { };


        public event EventHandler TranslatedEvent = (a, c) => { };


        public event EventHandler RotatedEvent = (a, c) => { };

        public Handle(Map map)
            : base(map, null)
        {
            // The stroke contrasts with the viewport background. The fill uses the same colour at
            // alpha 1 of 255, which is nearly invisible but still a non-null brush, so the filled
            // area takes part in WPF hit testing.
            this.Stroke = this.Map.GetContrastingBrush();
            this.Foreground = new SolidColorBrush(Color.FromArgb(1, this.Stroke.Color.R, Stroke.Color.G, Stroke.Color.B));
            this.Thickness = 1;
            // Translate means TranslateX | TranslateY, so Rotate calls are ignored unless
            // SupportedGestures is changed.
            this.SupportedGestures = ManipulationModes.Translate;
            this.ScaleSymbol = true;

            this.Typeface = DefaultTypeFace;
            this.LabelForeground = Brushes.LimeGreen;
            this.LabelBackground = DefaultLabelBackground;
            this.EmSize = 10;
            this.TextAlignment = TextAlignment.Right;
        }

        public SolidColorBrush Foreground { get; set; }

        public SolidColorBrush Stroke { get; set; }

        public double Thickness { get; set; }

        /// <summary>
        /// Setting a different geometry recomputes boundsGeometry as its bounding rectangle, and
        /// null gives Geometry.Empty. Render fills that rectangle with Foreground as well, so the
        /// whole rectangle becomes part of the drawn area.
        /// </summary>
        public Geometry Geometry
        {
            get { return this.geometry; }
            set
            {
                if (this.geometry != value)
                {
                    this.geometry = value;
                    if (this.geometry != null)
                    {
                        this.boundsGeometry = new RectangleGeometry(this.geometry.Bounds);
                    }
                    else
                    {
                        this.boundsGeometry = Geometry.Empty;
                    }
                }
            }
        }

        public bool ScaleSymbol { get; set; }

        public string Label { get; set; }

        public SolidColorBrush LabelForeground { get; set; }

        public SolidColorBrush LabelBackground { get; set; }

        public TextAlignment TextAlignment { get; set; }

        public Typeface Typeface { get; set; }

        public double EmSize { get; set; }

        public ManipulationModes SupportedGestures { get; set; }

        public double Rotation { get; set; }

        public double DeltaX { get; set; }

        public double DeltaY { get; set; }

        public double DeltaRotation { get; private set; }

        /// <summary>
        /// Gives the real-world position of Origin only. DeltaX and DeltaY are view offsets and are
        /// not included.
        /// </summary>
        public Projected2D Projected2D
        {
            get { return Projection.MapToReal(this.Origin).ToProjected2D(); }
        }

        public Visual Visual
        {
            get { return this; }
        }

        public event EventHandler RemoveEvent;

        public event EventHandler InsertBeforeEvent;

        public event EventHandler InsertAfterEvent;

        public void ClearDelta()
        {
            this.DeltaRotation = this.DeltaX = this.DeltaY = 0;
        }

        public void OnManipulationStarting()
        {
            this.ManipulationStartingEvent(this, EventArgs.Empty);
        }

        public void OnManipulationCompleted()
        {
            this.ManipulationCompletedEvent(this, EventArgs.Empty);
        }

        /// <summary>
        /// Adds the offset only on axes enabled in SupportedGestures, and raises the event and
        /// redraws only if an enabled axis got a non-zero offset. E.g. with only TranslateX
        /// enabled, Translate(5, 3) adds 5 to DeltaX, leaves DeltaY alone and renders; Translate(0,
        /// 3) does nothing.
        /// </summary>
        public void Translate(double offsetX, double offsetY)
        {
            bool changed = false;

            if (this.SupportedGestures.HasFlag(ManipulationModes.TranslateX))
            {
                this.DeltaX += offsetX;
                if (offsetX != 0)
                {
                    changed = true;
                }
            }

            if (this.SupportedGestures.HasFlag(ManipulationModes.TranslateY))
            {
                this.DeltaY += offsetY;
                if (offsetY != 0)
                {
                    changed = true;
                }
            }

            if (changed)
            {
                this.TranslatedEvent(this, EventArgs.Empty);
                this.Render();
            }
        }

        /// <summary>
        /// Unlike Translate, this raises RotatedEvent and redraws even for a zero angle, as long as
        /// Rotate is enabled.
        /// </summary>
        public void Rotate(double angle)
        {
            if (this.SupportedGestures.HasFlag(ManipulationModes.Rotate))
            {
                this.DeltaRotation += angle;
                this.RotatedEvent(this, EventArgs.Empty);
                this.Render();
            }
        }

        public void Remove()
        {
            this.RemoveEvent?.Invoke(this, EventArgs.Empty);
        }

        public void InsertBefore()
        {
            this.InsertBeforeEvent?.Invoke(this, EventArgs.Empty);
        }

        public void InsertAfter()
        {
            this.InsertAfterEvent?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Opening the render context replaces the previous drawing, so a null or empty Geometry
        /// leaves the handle blank.
        /// </summary>
        public override void Render(double scale)
        {
            using (var context = this.RenderOpen())
            {
                if (this.Geometry != null && !this.Geometry.IsEmpty())
                {
                    var pen = new Pen(this.Stroke, this.Thickness);
                    var center = this.MapToView(this.Origin);

                    // Matrix steps append: the symbol is flipped and sized about its own origin,
                    // rotated by Rotation + DeltaRotation in degrees, then moved to the view
                    // position of Origin plus the deltas.
                    var mat = Matrix.Identity;
                    // With ScaleSymbol, geometry and pen are both scaled by 1/scale. E.g. at scale
                    // 4, a 20-unit symbol with a 1-unit pen is drawn 5 units wide with a 0.25 pen.
                    // Otherwise only the pen thickness is divided, and the symbol keeps its size.
                    if (this.ScaleSymbol)
                    {
                        var invScale = 1.0 / scale;
                        mat.Scale(+invScale, -invScale); // Flip y axis.
                    }
                    else
                    {
                        // Flip y axis.
                        mat.Scale(+1, -1);
                        pen.Thickness = this.Thickness / scale;
                    }

                    mat.Rotate(this.Rotation + this.DeltaRotation);

                    mat.Translate(center.X + this.DeltaX, center.Y + this.DeltaY);

                    var mt = new MatrixTransform(mat);
                    context.PushTransform(mt);
                    context.DrawGeometry(this.Foreground, pen, this.geometry);
                    context.DrawGeometry(this.Foreground, null, this.boundsGeometry);

                    if (!string.IsNullOrWhiteSpace(this.Label))
                    {
                        // This second flip cancels the y flip so the text reads upright. It stacks
                        // on the first transform, so the label shares the symbol's position,
                        // rotation and scaling, and the font size is capped at
                        // Constants.MaxFontEmSize.
                        var mat2 = Matrix.Identity;
                        mat2.Scale(+1, -1);
                        context.PushTransform(new MatrixTransform(mat2));
                        var formattedText = new FormattedText(this.Label, CultureInfo.CurrentCulture, FlowDirection.LeftToRight, 
                                                              this.Typeface, Math.Min(this.EmSize, Constants.MaxFontEmSize), this.LabelForeground)
                                            {
                                                TextAlignment = this.TextAlignment
                                            };

                        // Brushes.Transparent is compared by reference, so a separately created
                        // transparent brush does not match and its highlight is still drawn.
                        if (this.LabelBackground != null && this.LabelBackground != Brushes.Transparent)
                        {
                            var geo = formattedText.BuildHighlightGeometry(default(Point));
                            context.DrawGeometry(this.LabelBackground, null, geo);
                        }

                        context.DrawText(formattedText, default(Point));
                    }
                }

                
            }
        }
    }

    /// <summary>
    /// Gives a CAD entity the same manipulation protocol as Handle; here the deltas are folded into
    /// the render matrix.
    /// </summary>
    public class CadLayerEntityHandle : CadLayerEntity, IHandle
    {
        public event EventHandler ManipulationStartingEvent = (a, c) => { };


        public event EventHandler ManipulationCompletedEvent = (a, c) => { };


        public event EventHandler TranslatedEvent = (a, c) => { };


        public event EventHandler RotatedEvent = (a, c) => { };


        public CadLayerEntityHandle(Map map, Common.Cad.SpatialIndex.ISpatialIndex<Common.Cad.SpatialEntity<Common.Cad.AutoCadEntity>> data)
            : base(map, data, null)
        {
            this.SupportedGestures = ManipulationModes.Translate;
        }

        /// <summary>
        /// Built from Dx and Dy alone, so it excludes DeltaX and DeltaY.
        /// </summary>
        public Projected2D Projected2D
        {
            get { return new Projected2D(Length.FromProjected2D(Dx), Length.FromProjected2D(Dy)); }
        }

        public Visual Visual
        {
            get { return this; }
        }

        public ManipulationModes SupportedGestures { get; set; }

        public double Rotation { get; set; }

        public double DeltaX { get; set; }

        public double DeltaY { get; set; }

        public double DeltaRotation { get; private set; }

        public event EventHandler RemoveEvent;

        public event EventHandler InsertBeforeEvent;

        public event EventHandler InsertAfterEvent;

        public void ClearDelta()
        {
            this.DeltaRotation = this.DeltaX = this.DeltaY = 0;
        }

        public void OnManipulationStarting()
        {
            this.ManipulationStartingEvent(this, EventArgs.Empty);
        }

        public void OnManipulationCompleted()
        {
            this.ManipulationCompletedEvent(this, EventArgs.Empty);
        }

        public void Translate(double offsetX, double offsetY)
        {
            bool changed = false;

            if (this.SupportedGestures.HasFlag(ManipulationModes.TranslateX))
            {
                this.DeltaX += offsetX;
                if (offsetX != 0)
                {
                    changed = true;
                }
            }

            if (this.SupportedGestures.HasFlag(ManipulationModes.TranslateY))
            {
                this.DeltaY += offsetY;
                if (offsetY != 0)
                {
                    changed = true;
                }
            }

            if (changed)
            {
                this.TranslatedEvent(this, EventArgs.Empty);
                this.Render();
            }
        }

        public void Rotate(double angle)
        {
            if (this.SupportedGestures.HasFlag(ManipulationModes.Rotate))
            {
                this.DeltaRotation += angle;
                this.RotatedEvent(this, EventArgs.Empty);
                this.Render();
            }
        }

        public void Remove()
        {
            this.RemoveEvent?.Invoke(this, EventArgs.Empty);
        }

        public void InsertBefore()
        {
            this.InsertBeforeEvent?.Invoke(this, EventArgs.Empty);
        }

        public void InsertAfter()
        {
            this.InsertAfterEvent?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Rotates by Rz + DeltaRotation, taken as radians, about the local origin, then moves to
        /// the view position of (Dx, Dy) plus the view-space deltas. The product rot * trans
        /// applies the rotation first.
        /// </summary>
        protected override Matrix CreateRenderMatrix()
        {
            var translation = this.WorldToView(new Point(this.Dx, this.Dy));
            var rot = CreateRotationMatrix(ElleVo.Common.Units.Angle.FromRadians(this.Rz + this.DeltaRotation), 0, 0);
            var trans = CreateTranslationMatrix(translation.X + this.DeltaX, translation.Y + this.DeltaY);
            return rot * trans;
        }
    }
}
