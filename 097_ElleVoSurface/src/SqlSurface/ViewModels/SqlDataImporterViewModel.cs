/*
 * Dialog view model that collects the settings for importing point data into a new DTM and builds
 * the creation spec. It takes the file and grid spacing from a DtmImporterViewModel, whose
 * property changes supply a default DTM name. ImportData gets an importer from that view model and
 * runs the loaded points through a fixed pipeline: no-data values become NaN heights, Z is
 * optionally negated, points are optionally shifted, and clip and mask filters are applied.
 * CreateDtmCreationSpec calls ImportData, so the selected coordinate systems must be set before it
 * runs.
 */
using Caliburn.Micro;
using ElleVo.Geodetics;
using ElleVo.Surface.SqlSurface.CommandModel;
using ElleVo.Surface.SqlSurface.Models;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Media.Media3D;
using DataTransform = System.Func<System.Windows.Media.Media3D.Point3D, System.Windows.Media.Media3D.Point3D>;
using Filter = System.Func<System.Windows.Media.Media3D.Point3D, bool>;

namespace ElleVo.Surface.SqlSurface.ViewModels
{
    class SqlDataImporterViewModel : Screen
    {
        private string dtmName;
        private bool isBusy;

        /// <summary>
        /// A null importer view model throws. Defaults are the working horizontal CRS, the current
        /// vertical CRS and a clip box from (0, 0, -10000) to (100000000, 100000000, -1), which
        /// admits only negative heights inside a large positive X/Y range. Display starts true.
        /// </summary>
        public SqlDataImporterViewModel(DtmImporterViewModel importerViewModel)
        {
            if (importerViewModel == null)
            {
                throw new ArgumentNullException();
            }

            this.SelectedHorizontalCrs = Geodesy.Instance.Working;
            this.SelectedVerticalCrs = Geodesy.Instance.VerticalCrs;
            this.ClipMinX = 0;
            this.ClipMinY = 0;
            this.ClipMinZ = -10000;
            this.ClipMaxX = 100000000;
            this.ClipMaxY = 100000000;
            this.ClipMaxZ = -1;

            this.DtmImporterViewModel = importerViewModel;
            // Subscribed so that a name can be suggested once the importer's file name is known.
            this.DtmImporterViewModel.PropertyChanged += OnDtmImporterPropertyChanged;
            this.Display = true;
        }

        public DtmImporterViewModel DtmImporterViewModel { get; private set; }

        public string DtmName
        {
            get
            {
                return this.dtmName;
            }

            set
            {
                if (value != this.dtmName)
                {
                    this.dtmName = value;
                    this.NotifyOfPropertyChange("DtmName");
                }
            }
        }

        public IEnumerable<IHorizontalCrs> AvailableHorizontalCrs
        {
            get
            {
                return Geodesy.Instance.AllAvailableHorizontalCrs;
            }
        }

        public IHorizontalCrs SelectedHorizontalCrs { get; set; }

        public IEnumerable<IVerticalCrs> AvailableVerticalCrs
        {
            get
            {
                return Geodesy.Instance.AvailableVerticalCrs;
            }
        }

        public IVerticalCrs SelectedVerticalCrs { get; set; }

        public bool ShouldInvertZ { get; set; }

        public bool ShouldDecimate { get; set; }

        public bool ShouldTranslate { get; set; }

        public double DeltaX { get; set; }

        public double DeltaY { get; set; }

        public double DeltaZ { get; set; }

        public bool ShouldClip { get; set; }

        public double ClipMinX { get; set; }

        public double ClipMinY { get; set; }

        public double ClipMinZ { get; set; }

        public double ClipMaxX { get; set; }

        public double ClipMaxY { get; set; }

        public double ClipMaxZ { get; set; }

        /// <summary>
        /// Built from the min corner and a size, so each max must be at least its min, because a
        /// negative size makes the Rect3D constructor throw. With the defaults the size is
        /// (100000000, 100000000, 9999).
        /// </summary>
        private Rect3D ClipRect
        {
            get
            {
                return new Rect3D(ClipMinX, ClipMinY, ClipMinZ, ClipMaxX - ClipMinX, ClipMaxY - ClipMinY, ClipMaxZ - ClipMinZ);
            }
        }

        public bool ShouldMask { get; set; }

        public double MaskMinX { get; set; }

        public double MaskMinY { get; set; }

        public double MaskMinZ { get; set; }

        public double MaskMaxX { get; set; }

        public double MaskMaxY { get; set; }

        public double MaskMaxZ { get; set; }

        /// <summary>
        /// The mask bounds have no defaults, so unless they are set the mask is the zero-size box
        /// at the origin.
        /// </summary>
        private Rect3D MaskRect
        {
            get
            {
                return new Rect3D(MaskMinX, MaskMinY, MaskMinZ, MaskMaxX - MaskMinX, MaskMaxY - MaskMinY, MaskMaxZ - MaskMinZ);
            }
        }

        public bool IsBusy
        {
            get
            {
                return this.isBusy;
            }

            set
            {
                if (value != isBusy)
                {
                    this.isBusy = value;
                    this.NotifyOfPropertyChange("IsBusy");
                }
            }
        }

        public bool Display { get; set; }

        private void OnDtmImporterPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Runs on any importer property change but only fills an empty name, so a name the
            // user typed is kept. A file name of "C:\data\survey.xyz" gives "survey".
            if (string.IsNullOrEmpty(DtmName) && !string.IsNullOrEmpty(this.DtmImporterViewModel.Filename))
            {
                this.DtmName = System.IO.Path.GetFileNameWithoutExtension(this.DtmImporterViewModel.Filename);
            }
        }

        public DtmCreationSpec CreateDtmCreationSpec()
        {
            // GetFileName drops any directory part the name contains. The points are produced by
            // ImportData before the spec is built.
            return new DtmCreationSpec(System.IO.Path.GetFileName(this.DtmName), string.Empty, this.SelectedHorizontalCrs.CrsCode, this.SelectedVerticalCrs.CrsCode, true, this.DtmImporterViewModel.GridSpacing, this.Display).WithPoints(ImportData());
        }

        public IEnumerable<Point3D> ImportData()
        {
            try
            {
                this.IsBusy = true;
                IPoint3DImporter importer = this.DtmImporterViewModel.CreateImporter();

                Rect3D clipRect = this.ClipRect;
                Rect3D maskRect = this.MaskRect;
                // No-data detection runs first, on the raw Z, so the sentinel is matched before
                // inversion or translation changes it.
                Point3DTransform noDataTransform = new Point3DTransform(p => p.Z == importer.NoDataValue ? new Point3D(p.X, p.Y, Double.NaN) : p);
                // Disabled steps use identity transforms, so the pipeline keeps the same shape
                // whichever options are set.
                Point3DTransform invertZ = this.ShouldInvertZ ? new Point3DTransform(p => new Point3D(p.X, p.Y, -p.Z)) : new Point3DTransform(p => p);
                Point3DTransform translate = this.ShouldTranslate ? new Point3DTransform(p => new Point3D(p.X + DeltaX, p.Y + DeltaY, p.Z + DeltaZ)) : new Point3DTransform(p => p);
                // The clip predicate is true for points outside the clip box and the mask
                // predicate is true for points inside the mask box; a disabled filter's predicate
                // is false for every point. Both boxes are tested after inversion and translation,
                // so they apply to output coordinates. Rect3D is a struct, so the boxes copied
                // into locals stay fixed even if the bound properties change later.
                Point3DFilter clip = this.ShouldClip ? new Point3DFilter(p => !clipRect.Contains(p)) : new Point3DFilter(p => false);
                Point3DFilter mask = this.ShouldMask ? new Point3DFilter(p => maskRect.Contains(p)) : new Point3DFilter(p => false);

                // Example with ShouldInvertZ and ShouldTranslate set and DeltaZ of 2: a point with
                // Z 5 becomes Z -5, then -3, and only then meets the clip and mask tests.
                return mask.Filter(clip.Filter(translate.Transform(invertZ.Transform(noDataTransform.Transform(importer.LoadPoints())))));
            }
            finally
            {
                // IsBusy is cleared whether this method returns or throws.
                this.IsBusy = false;
            }
        }

        public void Ok()
        {
            TryClose(true);
        }

        public bool CanOk
        {
            get
            {
                return true;
            }
        }

        public void Cancel()
        {
            TryClose(false);
        }
    }
}
