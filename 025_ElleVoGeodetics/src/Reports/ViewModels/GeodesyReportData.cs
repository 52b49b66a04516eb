/*
 * Copies the working projected CRS and the WGS84 geographic CRS into flat string properties and
 * observable collections for a report to bind to. The constructor reads everything through
 * CoordinateReferenceSystemViewModel and TransformViewModel wrappers. It takes the projection's
 * name, type and parameters, the ellipsoid of the projection's source datum, and the WGS84
 * ellipsoid. When the WGS84 CRS carries an EPSG transformation, it also takes that
 * transformation's method and parameters. ReportTitle and CreatedDateTime are left for the caller
 * to set.
 */
using ElleVo.Geodetics.Models;
using ElleVo.Geodetics.ViewModels;
using System.Collections.ObjectModel;

namespace ElleVo.Geodetics.Reports.ViewModels
{
    public class GeodesyReportData
    {
        /// <summary>
        /// Requires geodesy.Working to be a ProjectedCrs and geodesy.WGS84 to be a Geographic2DCrs,
        /// both with geodetic datums; otherwise the as-casts yield null and the member reads that
        /// follow fail.
        /// </summary>
        public GeodesyReportData(IGeodesy geodesy)
        {
            var wgs = geodesy.Working as ProjectedCrs;
            CoordinateReferenceSystemViewModel wgsCrsVM = new CoordinateReferenceSystemViewModel(wgs.CoordinateReferenceSystem);
            // Projected 2D Crs Properties
            Summary = wgsCrsVM.Summary;
            
            // Id is stored as text, like the other fields.
            Id = wgsCrsVM.Id.ToString();
            CrsName = wgsCrsVM.CrsName;
            CrsTypeName= wgsCrsVM.CrsTypeName;
            CrsAreaName = wgsCrsVM.CrsAreaName;
            ProjectionCrsName = wgsCrsVM.ProjectionCrsName;
            var ccoMethod = wgsCrsVM.ConversionVM.CoordOpMethodVM;
            // Without a method view model, ProjectionCrsType and ProjectionCrsParameters stay null
            // rather than empty.
            if(ccoMethod != null)
            {
                ProjectionCrsType = ccoMethod.CoordOpMethodType;
                ProjectionCrsParameters = new CrsParametersCollection();
                // Each parameter is copied in list order with its name, value and unit type.
                foreach(ParameterViewModel parameter in ccoMethod.ParameterVMList)
                {
                    ProjectionCrsParameters.Add(
                        new CrsParameters
                        {
                            Name = parameter.parameter_name,
                            Value = parameter.parameter_value,
                            UoM = parameter.UomType
                        });
                }
            }
            SourceGeographicCrsName = wgsCrsVM.SourceGeographicCrsName;


            // Geodetic datum properties
            var gCrsDatum = wgsCrsVM.SourceGeographicCrsVM.DatumVM.Datum as GeodeticDatum;

            EllipsoidName = gCrsDatum.Ellipsoid.EllipsoidName;
            EllipsoidSemiMajorAxis = gCrsDatum.Ellipsoid.SemiMajorAxis.ToString();
            EllipsoidInverseFlattening = gCrsDatum.Ellipsoid.InverseFlattening.ToString();

            // Geodetic datum properties - needed to support WGS84 calculation with ORTH transform
            var wgs84_epsg = geodesy.WGS84 as Geographic2DCrs;
            CoordinateReferenceSystemViewModel wgs84_epsgCrsVM = 
                new CoordinateReferenceSystemViewModel(wgs84_epsg.CoordinateReferenceSystem);
            var wgsDatum = wgs84_epsgCrsVM.DatumVM.Datum as GeodeticDatum;

            Wgs84EllipsoidName = wgsDatum.Ellipsoid.EllipsoidName;
            Wgs84EllipsoidSemiMajorAxis = wgsDatum.Ellipsoid.SemiMajorAxis.ToString();
            Wgs84EllipsoidInverseFlattening = wgsDatum.Ellipsoid.InverseFlattening.ToString();


            // Transform fields are set only for an EpsgTransformation; any other working
            // transformation leaves TransformName, TransformType and TransformParameters null.
            if (wgs84_epsg.WorkingTransformation is EpsgTransformation)
            {
                // Only the forward operation is described.
                TransformViewModel transformVM = new TransformViewModel((wgs84_epsg.WorkingTransformation as
                    EpsgTransformation).ForwardOperation);
                TransformName = transformVM.Name;
                var coordOp = transformVM.CoordOpMethodVM;
                // If the operation has no method view model, TransformName is still set but the
                // type and parameters stay null.
                if (coordOp != null)
                {
                    TransformType = coordOp.Name;
                    TransformParameters = new TransformParametersCollection();
                    foreach (ParameterViewModel parameter in coordOp.ParameterVMList)
                    {
                        // Transform parameters carry name and value only; their UoM stays unset.
                        TransformParameters.Add(new TransformParameters
                        {
                            Name = parameter.parameter_name,
                            Value = parameter.parameter_value
                        });
                    }
                }
            }
        }

        #region Properties

        /// <summary>
        /// Not filled by the constructor; GeodesyReportViewModel sets these two in its object
        /// initializer.
        /// </summary>
        public string ReportTitle { get; set; }
        public string CreatedDateTime { get; set; }
        public string Summary { get; set; }        
        public string Id { get; set; }
        public string CrsName { get; set; }
        public string CrsTypeName { get; set; }
        public string CrsAreaName { get; set; }
        public string ProjectionCrsName { get; set; }
        public string ProjectionCrsType { get; set; }
        public CrsParametersCollection ProjectionCrsParameters { get; set; }
        public string SourceGeographicCrsName { get; set; }
        public string EllipsoidName { get; set; }
        public string EllipsoidSemiMajorAxis { get; set; }
        public string EllipsoidInverseFlattening { get; set; }

        // geodesy properties - added for WGS84 calculation support
        public string Wgs84EllipsoidName { get; set; }
        public string Wgs84EllipsoidSemiMajorAxis { get; set; }
        public string Wgs84EllipsoidInverseFlattening { get; set; }

        private bool DisplayTransform { get; set; }
        public string TransformName { get; set; }
        public string TransformType { get; set; }
        public TransformParametersCollection TransformParameters { get; set; }
        #endregion
    }

    /// <summary>
    /// ObservableCollection raises change notifications when items are added or removed, so bound
    /// views update.
    /// </summary>
    public class CrsParametersCollection : ObservableCollection<CrsParameters>
    {
        public CrsParametersCollection() : base()
        { }
    }

    public class CrsParameters
    {
        public string Name { get; set; }
        public string Value { get; set; }
        public string UoM { get; set; }
    }


    public class TransformParametersCollection : ObservableCollection<TransformParameters>
    {
        public TransformParametersCollection() : base()
        { }
    }

    /// <summary>
    /// Same shape as CrsParameters but kept as a separate type for the transformation list.
    /// </summary>
    public class TransformParameters
    {
        public string Name { get; set; }
        public string Value { get; set; }
        public string UoM { get; set; }
    }
}
