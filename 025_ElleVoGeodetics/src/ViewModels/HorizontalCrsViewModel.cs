/*
 * Presents one horizontal CRS for display and is built only through Create, because the
 * constructor is private. Create marks whether the CRS is the model's working CRS. When a working
 * CRS exists, Create also attaches a test view that compares the selected CRS with it at the
 * center of the CRS's EPSG area. Name, code and kind are read directly from the wrapped CRS.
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
    internal class HorizontalCrsViewModel : BindableObject
    {
        private readonly HorizontalCrs crs;

        public static HorizontalCrsViewModel Create(HorizontalCrs crs,
            GeodesyModel geodesy)
        {
            Geographic2D center = null;
            // Without an EPSG area the test location stays null. Otherwise the center of the area
            // rectangle is passed with Y first and X second.
            if (crs.CoordinateReferenceSystem.epsg_area != null)
            {
                var ct = crs.CoordinateReferenceSystem.epsg_area.Rect.GetCenter();
                center = new Geographic2D(ct.Y, ct.X);
            }

            var vm = new HorizontalCrsViewModel(crs)
            {
                IsWorkingCrs = geodesy.IsWorkingHorizontalCrs(crs)
            };

            // With no working CRS the test view stays null. A working CRS that is not a
            // HorizontalCrs reaches the test view as null.
            if (geodesy.Working != null)
            {
                vm.TestHorizontalCrsViewModel =
                    new TestProjectedCrsViewModel(
                        crs, geodesy.Working as HorizontalCrs, geodesy, 
                        center, "Selected CRS", "Working CRS", true);
            }
            return vm;
        }

        private HorizontalCrsViewModel(HorizontalCrs crs)
        {
            if (crs == null)
                throw new ArgumentNullException();
            this.crs = crs;
        }

        public HorizontalCrs HorizontalCrs => crs;
        public string Name => crs.CrsName;
        public int Code => crs.CrsCode;
        public string Kind => crs.CrsKind;
        public bool IsWorkingCrs { get; private set; }

        public CoordinateReferenceSystemViewModel
            CoordinateReferenceSystemViewModel
        {
            // A new view model is built on every read.
            get
            {
                return new CoordinateReferenceSystemViewModel(
                    crs.CoordinateReferenceSystem);
            }
        }

        public Screen TestHorizontalCrsViewModel { get; private set; }
    }
}
