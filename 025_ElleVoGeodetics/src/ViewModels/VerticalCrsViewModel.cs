/*
 * Read-only bindable wrapper around a vertical CRS that passes name, code and kind through from
 * the model. It also records whether the geodesy model treats this CRS as its working vertical
 * CRS.
 */
using System;
using ElleVo.Common.ViewModel;
using ElleVo.Geodetics.Models;

namespace ElleVo.Geodetics.ViewModels
{
    internal class VerticalCrsViewModel : BindableObject
    {
        private VerticalCrs crs;

        public VerticalCrsViewModel(VerticalCrs crs, GeodesyModel geodesy)
        {
            if (crs == null)
            {
                // A null crs is rejected here because every property reads from it.
                throw new ArgumentNullException();
            }
            this.crs = crs;
            // Evaluated once; the private setter keeps this value fixed after construction.
            IsWorkingCrs = geodesy.IsWorkingVerticalCrs(crs);
        }

        public VerticalCrs VerticalCrs
        {
            get { return crs; }
        }

        public string Name
        {
            get{ return crs.CrsName; }
        }

        public int Code
        {
            get { return crs.CrsCode; }
        }

        public string Kind
        {
            get { return crs.CrsKind; }
        }

        public bool IsWorkingCrs { get; private set; }

        public CoordinateReferenceSystemViewModel CoordinateReferenceSystemViewModel
        {
            get
            {
                // Each read builds a new view model, so two reads return distinct instances.
                return new CoordinateReferenceSystemViewModel(crs.CoordinateReferenceSystem);
            }
        }
    }
}
