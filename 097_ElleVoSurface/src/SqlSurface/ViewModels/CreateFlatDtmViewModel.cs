/*
 * Collects a name, two geographic corners and an elevation for a flat terrain model, validates
 * them on save, and builds a regular grid of points at that single elevation. Each property setter
 * marks the screen dirty only when the value really changes. HasChanges reports whether a
 * complete, valid set of inputs is pending. SaveChanges, once validation passes, calls BuildDtm,
 * clears the dirty flag and sets CanLoad. After a successful save, Points and GridSpacing hold the
 * result.
 */
using ElleVo.Common.Units;
using ElleVo.Framework;
using Caliburn.Micro;
using System.Windows.Media.Media3D;
using ElleVo.Geodetics;
using ElleVo.Common.Coordinates;
using System.Windows;
using ElleVo.Geodetics.Extensions;
using System;
using System.Collections.Generic;

namespace ElleVo.Surface.SqlSurface.ViewModels
{
    public class CreateFlatDtmViewModel : SaveableScreen
    { 
        #region Fields
        private bool isDirty = false;
        private string name;
        private Geographic2D nwCorner;
        private Geographic2D seCorner;
        private Length elevation;
        #endregion

        #region Properties
        public string Name
        {
            get => name;
            set
            {
                if(value != name)
                {
                    isDirty = true;
                    name = value;
                    NotifyOfPropertyChange(nameof(Name));
                }
            }
        }

        public Geographic2D NwCorner
        {
            get => nwCorner;
            set
            {
                if (value != nwCorner)
                {
                    isDirty = true;
                    nwCorner = value;
                    NotifyOfPropertyChange(nameof(NwCorner));
                };
            }
        }

        public Geographic2D SeCorner
        {
            get => seCorner;
            set
            {
                if (value != seCorner)
                {
                    isDirty = true;
                    seCorner = value;
                    NotifyOfPropertyChange(nameof(SeCorner));
                };
            }
        }

        public Length Elevation
        {
            get => elevation;
            set
            {
                if (value != elevation)
                {
                    isDirty = true;
                    elevation = value;
                    NotifyOfPropertyChange(nameof(Elevation));
                };
            }
        }

        public bool CanLoad { get; private set; }

        public List<Point3D> Points { get; set; }
        

        public double GridSpacing { get; private set; }

        public IHorizontalCrs SelectedHorizontalCrs { get; set; }

        public IEnumerable<IVerticalCrs> AvailableVerticalCrs => Geodesy.Instance.AvailableVerticalCrs;

        public IVerticalCrs SelectedVerticalCrs { get; set; }

        #endregion

        #region Constructor(s)        
        /// <summary>
        /// Defaults go through the property setters, so the screen starts dirty.
        /// </summary>
        public CreateFlatDtmViewModel() : base(DialogButtons.Cancel)
        {
            DisplayName = "Create Flat Seabed Terrain";
            DialogButtons = DialogButtons.Save | DialogButtons.Reset | DialogButtons.Cancel;
            Name = "NewDtm";
            NwCorner = Geographic2D.Invalid;
            SeCorner = Geographic2D.Invalid;
            Elevation = Length.FromElevation(0);
            SelectedHorizontalCrs = Geodesy.Instance.Working;
            SelectedVerticalCrs = Geodesy.Instance.VerticalCrs;
        }
        #endregion


        #region Methods

        /// <summary>
        /// Empty override: nothing runs here on deactivation.
        /// </summary>
        protected override void OnDeactivate(bool close)
        {
        }

        public override void SaveChanges()
        {

            // The straight-line distance between the corners is checked against 100 metres,
            // and the NW corner must lie north and west of the SE corner. The name is checked first, so an empty name is the message
            // shown.
            if (Length.FromProjected2D((NwCorner.ToPoint() - SeCorner.ToPoint()).Length) < Length.FromMetres(100)
                || NwCorner.ToPoint().X >= SeCorner.ToPoint().X || NwCorner.ToPoint().Y <= SeCorner.ToPoint().Y
                || string.IsNullOrEmpty(name))
            {
                // The name message takes priority; every geometry failure shares one message.
                var text = string.Empty;
                if (string.IsNullOrEmpty(name))
                {
                    text = "Name cannot be empty!";
                }
                else
                {
                    text = "NW corner must be north and west of SE corner by > 100 meters!";
                }
                ElleVo.Framework.MessageBox.Show(text);
                return;
            }
            // CanLoad becomes true only after a grid has been built.
            BuildDtm();
            isDirty = false;
            CanLoad = true;
        }

        /// <summary>
        /// True only when something changed and all inputs are present and valid. A true result
        /// also resets CanLoad, since the built grid no longer matches the inputs.
        /// </summary>
        public override bool HasChanges()
        {
            bool canLoad = isDirty
                && !string.IsNullOrEmpty(name)
                && nwCorner != null && nwCorner.IsValid
                && seCorner != null && seCorner.IsValid
                && Elevation.IsValid;
            if (canLoad)
                CanLoad = false;
            return canLoad;
        }


        private void BuildDtm()
        {
            var points = new List<Point3D>();
            var b1 = NwCorner.ToPoint();
            // Rect normalises the two corners, so Width and Height are not negative whatever order
            // they come in.
            var b2 = SeCorner.ToPoint();
            /* Build the bounding rect */
            var boundingRect = new Rect(b1, b2);

          
            // Spacing is chosen so the rectangle holds about 100 square cells. Example: a 1000 by
            // 400 rectangle has area 400000, so spacing is sqrt(4000) ≈ 63.25, rows is ceil(6.32)
            // = 7 and cols is ceil(15.81) = 16.
            var gridSpacing = Math.Sqrt(boundingRect.Height * boundingRect.Width / 100);
            var rows = Math.Ceiling(boundingRect.Height / gridSpacing);
            var cols = Math.Ceiling(boundingRect.Width / gridSpacing);
            // An extra row or column is added unless the grid already reaches one spacing beyond
            // the rectangle. Continuing the example, 16 × 63.25 ≈ 1012 is below 1063.25, so cols
            // becomes 17; rows becomes 8, giving 136 points.
            if (cols * gridSpacing < boundingRect.Width + gridSpacing)
                cols++;
            if (rows * gridSpacing < boundingRect.Height + gridSpacing)
                rows++;
            for (int i = 0; i < cols; i++)
            {
                for (int j = 0; j < rows; j++)
                {
                    // Columns step in increasing X from the NW corner and rows step in decreasing
                    // Y. Every point takes the Z value Elevation.Inverse().ElevationValue.
                    points.Add(new Point3D(b1.X + gridSpacing * i, b1.Y - gridSpacing * j, Elevation.Inverse().ElevationValue));
                }
            }
            Points = points;
            
            GridSpacing = gridSpacing;
        }

        /// <summary>
        /// Reverting closes the screen with a false result rather than restoring the inputs.
        /// </summary>
        public override void RevertChanges()
        {
            this.TryClose(false);
        }

        #endregion
    }
}
