/*
 * Holds a data source's id, name and observation type, which are set only through the constructor.
 */
using System;

namespace ElleVo.DataArchive.ViewModels
{
    class DataSourceViewModel
    {
        public DataSourceViewModel(Guid dataSourceId, string name, string observationType)
        {
            DataSourceId = dataSourceId;
            Name = name;
            ObservationType = observationType;
        }

        public Guid DataSourceId { get; private set; }

        public string Name { get; private set; }

        public string ObservationType { get; private set; }
    }
}
