/*
 * Presents one transformation between two CRSs for display, showing each side as its name followed
 * by its code in parentheses. EPSG-backed transformations also show their forward operation and
 * build a transform view from it. The kind of the source CRS decides which test view model is
 * built.
 */
using System;
using Caliburn.Micro;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Extensions;
using ElleVo.Common.ViewModel;
using ElleVo.Framework.ViewModels;
using ElleVo.Geodetics.Models;

namespace ElleVo.Geodetics.ViewModels
{
    internal class TransformationViewModel : BindableObject
    {
        private readonly Transformation transformation;
        public TransformationViewModel(Transformation transformation)
        {
            if (transformation == null)
                throw new ArgumentNullException();
            this.transformation = transformation;
        }

        public Transformation Transformation => transformation;
        public int SourceCode => transformation.Source.CrsCode;
        public int TargetCode => transformation.Target.CrsCode;

        public string Source
            => $"{transformation.Source.CrsName} ({transformation.Source.CrsCode})";

        public string Target
            => $"{transformation.Target.CrsName} ({transformation.Target.CrsCode})";

        public string Forward
        {
            get
            {
                // Non-EPSG transformations have no forward operation, so a dash pair is shown
                // instead.
                if (transformation is EpsgTransformation et)
                    return $"{et.ForwardOperation.coord_op_name} ({et.ForwardOperation.coord_op_code})";
                else
                    return "--";
            }
        }

        public TransformViewModel TransformViewModel
        {
            get
            {
                // Returns null for non-EPSG transformations; otherwise a new view model is built
                // on each read.
                if (transformation is EpsgTransformation et)
                    return new TransformViewModel(et.ForwardOperation);
                else
                    return null;
            }
        }

        public TestTransformationViewModel TestTransformationViewModel
        {
            get
            {
                // This is an exact, case-sensitive match on the kind string. A vertical source
                // gets a vertical test at zero depth instead of a horizontal test.
                if (transformation.Source.CrsKind == "vertical")
                {
                    var loc = Common.Units.Length.FromDepth(0);
                    return new TestVerticalTransformationViewModel(transformation, loc);
                }
                Geographic2D location = null;
                // Only an EPSG transformation whose forward operation has an area gets a default
                // test location: the area center, with Y passed first. In every other case the
                // horizontal test receives null.
                if (transformation is EpsgTransformation et)
                {
                    if (location == null &&
                        et.ForwardOperation.epsg_area != null)
                    {
                        var ct = et.ForwardOperation.epsg_area.Rect.GetCenter();
                        location = new Geographic2D(ct.Y, ct.X);
                    }
                }
                return new TestHorizontalTransformationViewModel(
                    transformation, location);

            }
        }

        public bool PreferTestView { get; set; }
    }
}
