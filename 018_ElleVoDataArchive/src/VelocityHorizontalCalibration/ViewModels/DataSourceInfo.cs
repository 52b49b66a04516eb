/*
 * Plain data holder pairing two integer identifiers with a full name string.
 */
using Caliburn.Micro;

namespace ElleVo.DataArchive.VelocityHorizontalCalibration.ViewModels
{
    public class DataSourceInfo
    {
        public int DataSourceId { get; set; }
        public int DataBaseId { get; set; }
        public string FullName { get; set; }
    }
}
