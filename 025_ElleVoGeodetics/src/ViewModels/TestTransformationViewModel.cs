/*
 * Test screens for a single Transformation. A base view model exposes source and target CRS
 * descriptions, plus forward and reverse commands that call virtual Forward and Reverse; both do
 * nothing in the base. The horizontal variant transforms a Geographic2D point. The vertical
 * variant transforms a height held in each CRS's first-axis length unit. Both subclasses set their
 * input and run Forward once at construction, and any failure in either direction sets the output
 * to its Invalid value.
 */
using System;
using System.Linq;
using System.Windows.Input;
using ElleVo.Common.Commands;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Units;
using ElleVo.Common.ViewModel;
using ElleVo.Geodetics.Models;
using ElleVo.Geodetics.Properties;

namespace ElleVo.Geodetics.ViewModels
{
    public class TestTransformationViewModel : ViewModelBase
    {
        #region Fields
        /// <summary>
        /// Protected so the subclasses call Forward and Reverse on it directly. It is never null
        /// after construction.
        /// </summary>
        protected Transformation transformation;
        #endregion

        public TestTransformationViewModel(Transformation transformation)
        {
            if (transformation == null) {
                throw new ArgumentNullException();
            }
            this.transformation = transformation;
        }

        #region Properties

        /// <summary>
        /// Flags for which input layout applies; the subclass constructors set them.
        /// </summary>
        public bool IsGeographic { get; set; }

        public bool IsVertical { get; set; }

        public string SourceCrsDescription => $"{transformation.Source.CrsName} ({transformation.Source.CrsCode})";

        public string TargetCrsDescription => $"{transformation.Target.CrsName} ({transformation.Target.CrsCode})";

        #endregion

        /// <summary>
        /// Command to calculate the forward transformation.
        /// </summary>
        public ICommand ForwardTransformationCommand => new RelayCommand(delegate (object param) { Forward(); }, param => true);

        /// <summary>
        /// Overridden by the subclasses. In the base class it does nothing, so the base commands
        /// have no effect.
        /// </summary>
        protected virtual void Forward()
        {
        }

        /// <summary>
        /// Command to calculate the reverse transformation.
        /// </summary>
        public ICommand ReverseTransformationCommand => new RelayCommand(delegate (object param) { Reverse(); }, param => true);

        protected virtual void Reverse()
        {
        }

    }

    public class TestHorizontalTransformationViewModel : TestTransformationViewModel
    {
        #region Fields
        private Geographic2D sourceGeographic2D;
        private Geographic2D targetGeographic2D;
        #endregion

        /// <summary>
        /// A supplied point is used as given. With null, the source point is read from application
        /// settings.
        /// </summary>
        public TestHorizontalTransformationViewModel(Transformation transformation, 
            Geographic2D sourceGeographic2D) : base(transformation)
        {
            IsGeographic = true;
            if (sourceGeographic2D != null) {
                SourceGeographic2D = sourceGeographic2D;
            }
            else {
                LoadSettings();
            }

            IsGeographic = true;
            IsVertical = false;
            Forward();
        }

        #region Properties

        public Geographic2D SourceGeographic2D
        {
            get { return sourceGeographic2D; }
            set
            {
                if (value != sourceGeographic2D) {
                    sourceGeographic2D = value;
                    RaisePropertyChanged("SourceGeographic2D");
                }
            }
        }

        public Geographic2D TargetGeographic2D
        {
            get { return targetGeographic2D; }
            set
            {
                if (value != targetGeographic2D) {
                    targetGeographic2D = value;
                    RaisePropertyChanged("TargetGeographic2D");
                }
            }
        }
        #endregion

        private void LoadSettings()
        {
            try {
                // Reads latitude and longitude from application settings. Any exception falls back
                // to Geographic2D.Default.
                SourceGeographic2D = new Geographic2D(Settings.Default.SourceLatitude, Settings.Default.SourceLongitude);
            }
            catch {
                SourceGeographic2D = Geographic2D.Default;
            }
        }

        #region Methods

        protected override void Forward()
        {
            try {
                // The result is cast with as. Any exception leaves TargetGeographic2D Invalid.
                TargetGeographic2D = transformation.Forward(SourceGeographic2D) as Geographic2D;
            }
            catch {
                TargetGeographic2D = Geographic2D.Invalid;
            }
        }

        protected override void Reverse()
        {
            try {
                // The mirror of Forward; any exception leaves SourceGeographic2D Invalid.
                SourceGeographic2D = transformation.Reverse(TargetGeographic2D) as Geographic2D;
            }
            catch {
                SourceGeographic2D = Geographic2D.Invalid;
            }
        }

        #endregion
    }

    public class TestVerticalTransformationViewModel : TestTransformationViewModel
    {
        #region Fields
        /// <summary>
        /// Length units of the first axis of each CRS. Every stored height is converted into these.
        /// </summary>
        private readonly LengthUnit sourceUom;
        private readonly LengthUnit targetUom;

        private Length sourceElevation;
        private Length targetHeight;
        #endregion

        public TestVerticalTransformationViewModel(Transformation transformation, Length sourceHeight) : base(transformation)
        {
            // The CRSs are rebuilt from the transformation's codes to read their axis units. Each
            // UomCode is cast to LengthUoMCode and mapped to a LengthUnit.
            var crsA = CoordinateReferenceSystem.Create(transformation.Source.CrsCode);
            var crsB = CoordinateReferenceSystem.Create(transformation.Target.CrsCode);
            sourceUom = LengthUnits.ToLengthUnit((LengthUoMCode)crsA.CoordinateSystem.CoordAxisList.First().UomCode);
            targetUom = LengthUnits.ToLengthUnit((LengthUoMCode)crsB.CoordinateSystem.CoordAxisList.First().UomCode);

            // Must come after the units are set, because the setter converts into sourceUom.
            SourceHeight = sourceHeight;

            IsVertical = true;
            Forward();
        }

        #region Properties
        public Length SourceHeight
        {
            get { return sourceElevation; }
            set
            {
                if (value != sourceElevation) {
                    // Converts into the source CRS unit via ToUnitType, so the stored value can
                    // differ from the one passed in when the units differ.
                    sourceElevation = value.ToUnitType(sourceUom);
                    RaisePropertyChanged("SourceHeight");
                }
            }
        }

        public Length TargetHeight 
        {
            get { return targetHeight; }
            set
            {
                if (value != targetHeight) {
                    targetHeight = value.ToUnitType(targetUom);
                    RaisePropertyChanged("TargetHeight");
                }
            }
        }
        #endregion Properties

        #region Methods
        protected override void Forward()
        {
            try {
                // The height is wrapped in a Vertical1D for the transformation. If the result is
                // not a Vertical1D, the as cast gives null and reading Height throws; the catch
                // turns that into Length.Invalid.
                var src = new Vertical1D(SourceHeight);
                var tgt = transformation.Forward(src) as Vertical1D;
                TargetHeight = tgt.Height;
            }
            catch {
                TargetHeight = Length.Invalid;
            }
        }

        protected override void Reverse()
        {
            try {
                var tgt = new Vertical1D(TargetHeight);
                var src = transformation.Reverse(tgt) as Vertical1D;
                // Assigning through SourceHeight converts the result into sourceUom.
                SourceHeight = src.Height;
            }
            catch {
                SourceHeight = Length.Invalid;
            }
        }
        #endregion
    }
}
