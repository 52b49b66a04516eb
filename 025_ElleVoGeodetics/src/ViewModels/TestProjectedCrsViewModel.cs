/*
 * Lets a user test coordinates between two horizontal CRSs, A and B, and keeps four linked values
 * in step: geographic GeoA and GeoB, plus grid ProjA and ProjB when a side is a projected CRS.
 * Each side's geographic base CRS is either the CRS itself or its source geographic CRS. Forward
 * and reverse reprojectors between the two bases are built on demand and rebuilt when their codes
 * no longer match. Each command edits one value and then reruns the other steps in a fixed order,
 * so derived values come from fresh input. A failing step yields an Invalid coordinate instead of
 * an exception.
 */
using System;
using System.Windows;
using System.Windows.Input;
using Caliburn.Micro;
using ElleVo.Common;
using ElleVo.Common.Commands;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Units;
using ElleVo.Geodetics.Models;
using ElleVo.Geodetics.Properties;

namespace ElleVo.Geodetics.ViewModels {
    /// <summary>
    /// A Caliburn.Micro Screen; every change goes through NotifyOfPropertyChange so bound views
    /// refresh.
    /// </summary>
    public class TestProjectedCrsViewModel: Screen {
        #region Fields
        /// <summary>
        /// The two CRSs as given. They may be the same instance, which hides A's label and group
        /// box.
        /// </summary>
        private readonly IHorizontalCrs crsA;
        private readonly IHorizontalCrs crsB;
        /// <summary>
        /// Geographic base CRSs of A and B. They supply the CrsCode stamped on GeoA/GeoB and are
        /// what the reprojectors connect. Each stays null when its CRS is neither projected nor
        /// geographic 2D.
        /// </summary>
        private readonly IGeographic2DCrs sourceGeo2DCrs;
        private readonly IGeographic2DCrs destGeo2DCrs;

        private readonly IGeodesy geodesy;
        private Geographic2D geoA;
        private Geographic2D geoB;
        private Projected2D projA;
        private Projected2D projB;
        /// <summary>
        /// Created on demand by EnsureValid. Null when ReprojectorFactory threw, and the next
        /// EnsureValid call tries again.
        /// </summary>
        private IReprojector reprojectorForward;
        private IReprojector reprojectorReverse;
        /// <summary>
        /// Last computed scale and convergence. UpdateConvergenceA/B only overwrite them for a
        /// valid point on a projected CRS, so otherwise they keep earlier values.
        /// </summary>
        private double pointScaleFactorA;
        private double convergenceA;
        private double pointScaleFactorB;
        private double convergenceB;
        #endregion

        public TestProjectedCrsViewModel(IHorizontalCrs crsA, IHorizontalCrs crsB, IGeodesy geodesy,
            Geographic2D sourceGeographic2D = null, string labelA = "Selected CRS", string labelB = "Working CRS", bool showLabels = true) {
            // Geodesy isn't used whatsoever in this class. It is only used by the reprojectors
            // We could use another factory to construct those, and only need the CrsProvider for geographic coordinate transformations
            this.crsA = crsA ?? throw new ArgumentNullException(nameof(crsA));
            this.crsB = crsB ?? throw new ArgumentNullException(nameof(crsB));
            this.geodesy = geodesy ?? throw new ArgumentNullException(nameof(geodesy));

            LabelA = labelA;
            LabelB = labelB;
            ShowLabels = showLabels;

            sourceGeo2DCrs = null;
            // A projected CRS is reduced to its source geographic CRS, so reprojection runs
            // between geographic bases while grid conversion is handled separately per side.
            if (crsA is IProjectedCrs crsAProjected) {
                sourceGeo2DCrs = crsAProjected.SourceGeographic2DCrs;
            } else if (crsA is IGeographic2DCrs crsAGeographic) {
                sourceGeo2DCrs = crsAGeographic;
            }

            destGeo2DCrs = null;
            if (crsB is IProjectedCrs crsBProjected) {
                destGeo2DCrs = crsBProjected.SourceGeographic2DCrs;
            } else if (crsB is IGeographic2DCrs crsBGeographic) {
                destGeo2DCrs = crsBGeographic;
            }

            // Must come after the base-CRS lookup, because the GeoA setter reads
            // sourceGeo2DCrs.CrsCode. Without a supplied point, Geographic2D.Default is the start
            // value.
            GeoA = sourceGeographic2D!=null ? sourceGeographic2D : Geographic2D.Default;
            // Reprojects GeoA to GeoB and runs both grid conversions, so every field is filled
            // before the view is shown.
            ForwardTransformationCommand.Execute(null);
        }

        /// <summary>
        /// Any exception from the factory becomes null. Reproject then throws, and
        /// ForwardTransformation/ReverseTransformation catch that and set an Invalid coordinate.
        /// </summary>
        private static IReprojector TryCreateReprojector(IHorizontalCrs source, IHorizontalCrs target, IGeodesy geodesy) {
            try {
                return ReprojectorFactory.CreateFromCrs(source, target, geodesy);
            } catch {
                return null;
            }
        }

        #region Properties

        /// <summary>
        /// Compares each reprojector's source and target ids with the base CRSs' Geog2DCrsCode
        /// values, and rebuilds a reprojector that is missing or points the wrong way. Only the
        /// forward rebuild raises TransformationDescription, because that text comes from
        /// reprojectorForward.
        /// </summary>
        private void EnsureValid() {
            if (reprojectorForward == null || (reprojectorForward.SourceCrsId != sourceGeo2DCrs.Geog2DCrsCode ||
                                               reprojectorForward.TargetCrsId != destGeo2DCrs.Geog2DCrsCode)) {
                // Recreate forward reprojector
                reprojectorForward = TryCreateReprojector(sourceGeo2DCrs, destGeo2DCrs, geodesy);
                NotifyOfPropertyChange(nameof(TransformationDescription));
            }
            if (reprojectorReverse == null || (reprojectorReverse.SourceCrsId != destGeo2DCrs.Geog2DCrsCode ||
                                               reprojectorReverse.TargetCrsId != sourceGeo2DCrs.Geog2DCrsCode)) {
                // Recreate reverse reprojector
                reprojectorReverse = TryCreateReprojector(destGeo2DCrs, sourceGeo2DCrs, geodesy);
            }
        }
        #endregion Properties

        #region Properties_A
        public Geographic2D GeoA {
            get { return geoA; }
            set {
                if (value != geoA) {
                    // Stores a new Geographic2D built from value and stamped with A's geographic
                    // base code, not crsA's own code. It then recomputes the scale factor and
                    // convergence for the new point.
                    geoA = new Geographic2D(value) {CrsCode = sourceGeo2DCrs.CrsCode};
                    NotifyOfPropertyChange(() => GeoA);
                    UpdateConvergenceA();
                }
            }
        }

        public bool ShowLabels { get; }

        /// <summary>
        /// False when A and B are the same object, since only one CRS is then shown.
        /// </summary>
        public bool ShowLabelA => ShowLabels && !ReferenceEquals(crsA, crsB);

        public bool ShowLabelB => ShowLabels;

        public Geographic2D GeoB {
            get { return geoB; }
            set {
                if (value != geoB) {
                    geoB = new Geographic2D(value) {CrsCode = destGeo2DCrs.CrsCode};
                    NotifyOfPropertyChange(() => GeoB);
                    UpdateConvergenceB();
                }
            }
        }

        public Visibility CrsGroupBoxVisibilityA {
            get {
                if (ReferenceEquals(crsA, crsB)) {
                    return Visibility.Collapsed;
                }
                return Visibility.Visible;
            }
        }
        
        /// <summary>
        /// Visible when A is projected. Hidden when only B is projected; Hidden still reserves the
        /// grid fields' layout space, while Collapsed (neither side projected) removes it.
        /// </summary>
        public Visibility Projected2DVisibilityA {
            get {
                if (crsA is ProjectedCrs) {
                    return Visibility.Visible;
                }
                if (crsB is ProjectedCrs) {
                    return Visibility.Hidden;
                }
                return Visibility.Collapsed;
            }
        }

        public Projected2D ProjA {
            get { return projA; }
            set {
                // Compares references only, so any new instance is accepted. The stored copy
                // carries crsA's own code, unlike GeoA, which carries the geographic base code.
                if (!ReferenceEquals(value, projA)) {
                    projA = new Projected2D(value) {CrsCode = crsA.CrsCode};
                    NotifyOfPropertyChange(() => ProjA);
                }
            }
        }

        public double PointScaleFactorA {
            get { return pointScaleFactorA; }
            set {
                // The exact comparison skips notifications for unchanged values. A NaN never
                // equals itself, so assigning NaN always notifies.
                if (pointScaleFactorA == value) {
                    return;
                }

                pointScaleFactorA = value;
                NotifyOfPropertyChange(() => PointScaleFactorA);
            }
        }

        public double ConvergenceA {
            get { return convergenceA; }
            set {
                if (convergenceA == value) {
                    return;
                }

                convergenceA = value;
                NotifyOfPropertyChange(() => ConvergenceA);
            }
        }

        public LengthUnit ProjAUoM {
            get {
                // Uses the projected CRS's unit code. For a non-projected A the ?. chain yields
                // null, and the default projected unit code is used.
                return (LengthUnit?)(crsA as ProjectedCrs)?.UoM.Code ?? Length.Projected2DUnitOfMeasureCode;
            }
        }

        /// <summary>
        /// Mirrors Projected2DVisibilityA with the sides swapped.
        /// </summary>
        public Visibility Projected2DVisibilityB {
            get {
                if (crsB is ProjectedCrs) {
                    return Visibility.Visible;
                }
                if (crsA is ProjectedCrs) {
                    return Visibility.Hidden;
                }
                return Visibility.Collapsed;
            }
        }
        public Projected2D ProjB {
            get { return projB; }
            set {
                if (!ReferenceEquals(value, projB)) {
                    projB = new Projected2D(value) {CrsCode = crsB.CrsCode};
                    NotifyOfPropertyChange(() => ProjB);
                }
            }
        }

        public double PointScaleFactorB {
            get { return pointScaleFactorB; }
            set {
                if (pointScaleFactorB == value) {
                    return;
                }

                pointScaleFactorB = value;
                NotifyOfPropertyChange(() => PointScaleFactorB);
            }
        }

        public double ConvergenceB {
            get { return convergenceB; }
            set {
                if (convergenceB == value) {
                    return;
                }

                convergenceB = value;
                NotifyOfPropertyChange(() => ConvergenceB);
            }
        }

        public LengthUnit ProjBUoM {
            get { return (LengthUnit?)(crsB as ProjectedCrs)?.UoM.Code ?? Length.Projected2DUnitOfMeasureCode;   }
        }
        public string LabelA { get; set; }

        /// <summary>
        /// Two lines: the label, then the CRS name with its code in parentheses.
        /// </summary>
        public string CrsDescriptionA => $"{LabelA}:{System.Environment.NewLine}{crsA.CrsName} ({crsA.CrsCode})";

        public string LabelB { get; set; }

        public string CrsBDescription =>
            $"{LabelB}:{System.Environment.NewLine}{crsB.CrsName} ({crsB.CrsCode})";

        /// <summary>
        /// Shows "Not defined" when no forward reprojector exists, for example because the factory
        /// threw.
        /// </summary>
        public string TransformationDescription => reprojectorForward?.Description ?? "Not defined";

        #endregion

        #region Commands
        /// <summary>
        /// Each getter returns a new RelayCommand that can always execute. Forward: reproject GeoA
        /// to GeoB, then compute grid values for A and B from the updated geographic points.
        /// </summary>
        public ICommand ForwardTransformationCommand => new RelayCommand(param => { ForwardTransformation(); ForwardConversionA();
                ForwardConversionB();
            }, param => true);

        /// <summary>
        /// Reverse: reproject GeoB to GeoA, then compute grid values for B and then A.
        /// </summary>
        public ICommand ReverseTransformationCommand => new RelayCommand(param => { ReverseTransformation(); ForwardConversionB();
                ForwardConversionA();
            }, param => true);

        /// <summary>
        /// After GeoA is edited: refresh ProjA, reproject to GeoB, then compute ProjB. Running
        /// ForwardConversionB before ForwardTransformation would convert a stale GeoB.
        /// </summary>
        public ICommand ForwardConversionACommand => new RelayCommand(param => { ForwardConversionA(); ForwardTransformation();
                ForwardConversionB();
            }, param => true);
        /// <summary>
        /// After ProjA is edited: convert grid to geographic on A, then reproject to B and convert
        /// to B's grid.
        /// </summary>
        public ICommand ReverseConversionACommand => new RelayCommand(param => { ReverseConversionA(); ForwardTransformation();
                ForwardConversionB();
            }, param => true);
        /// <summary>
        /// B-side counterpart: start from GeoB, reproject back to A, then refresh ProjA.
        /// </summary>
        public ICommand ForwardConversionBCommand => new RelayCommand(param => { ForwardConversionB(); ReverseTransformation();
                ForwardConversionA();
            }, param => true);
        /// <summary>
        /// Starts from ProjB: convert it to GeoB, reproject to GeoA, then refresh ProjA.
        /// </summary>
        public ICommand ReverseConversionBCommand => new RelayCommand(param => { ReverseConversionB(); ReverseTransformation();
                ForwardConversionA();
            }, param => true);

        #endregion Commands


        #region Methods
        private void ForwardTransformation() {
            try {
                EnsureValid();
                // Any exception leaves GeoB Invalid. This includes a NullReferenceException when
                // the reprojector could not be created.
                GeoB = reprojectorForward.Reproject(GeoA) as Geographic2D;
            } catch {
                GeoB = Geographic2D.Invalid;
            }
        }
        private void ReverseTransformation() {
            try {
                EnsureValid();
                // The same pattern in the reverse direction; failures leave GeoA Invalid.
                GeoA = reprojectorReverse.Reproject(GeoB) as Geographic2D;
            } catch {
                GeoA = Geographic2D.Invalid;
            }
        }

        private void ForwardConversionA() {
            try {
                // Only a ProjectedCrs has grid coordinates. A geographic A gets
                // Projected2D.Invalid, so no earlier grid value stays on display.
                if (crsA is ProjectedCrs projCrsA) {
                    ProjA = projCrsA.GeoToGrid(GeoA);
                    UpdateConvergenceA();
                }
                else {
                    ProjA = Projected2D.Invalid;
                }
            } catch {
                ProjA = Projected2D.Invalid;
            }
        }
        private void ReverseConversionA() {
            try {
                if (crsA is ProjectedCrs projCrsA) {
                    // Assigning GeoA runs its setter, which also recomputes the scale factor and
                    // convergence.
                    GeoA = projCrsA.GridToGeo(ProjA);
                }
                else {
                    GeoA = Geographic2D.Invalid;
                }
            } catch {
                GeoA = Geographic2D.Invalid;
            }
        }

        private void ForwardConversionB() {
            try {
                if (crsB is ProjectedCrs projCrsB) {
                    ProjB = projCrsB.GeoToGrid(GeoB);
                    UpdateConvergenceB();
                }
                else {
                    ProjB = Projected2D.Invalid;
                }
            } catch {
                ProjB = Projected2D.Invalid;
            }
        }
        private void ReverseConversionB() {
            try {
                if (crsB is ProjectedCrs projCrsB) {
                    GeoB = projCrsB.GridToGeo(ProjB);
                }
                else {
                    GeoB = Geographic2D.Invalid;
                }
            } catch {
                GeoB = Geographic2D.Invalid;
            }
        }

        private void UpdateConvergenceA()
        {
            // Skipped for non-projected CRSs and for null or invalid points, such as GeoA after a
            // failed reprojection set it to Invalid.
            if (crsA is ProjectedCrs projCrsA && GeoA != null && GeoA.IsValid) {
                PointScaleFactorA = projCrsA.PointScaleFactor(GeoA);
                ConvergenceA = projCrsA.MeridianConvergence(GeoA);
            }
        }

        private void UpdateConvergenceB() {
            if (crsB is ProjectedCrs projCrsB && GeoB != null && GeoB.IsValid) {
                PointScaleFactorB = projCrsB.PointScaleFactor(GeoB);
                ConvergenceB = projCrsB.MeridianConvergence(GeoB);
            }
        }

        #endregion Methods
    }
}
