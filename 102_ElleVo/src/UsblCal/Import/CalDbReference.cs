using ElleVo.DataArchive.DataModels;

namespace ElleVo.UsblCal.Import
{
    /// <summary>
    /// A calibration stored in an on-demand database, as offered in the list of calibrations to load.
    /// None is the list's "no calibration" entry.
    /// </summary>
    public class CalDbReference
    {
        public static readonly CalDbReference None = new CalDbReference(0, "None", null);

        public CalDbReference(int id, string name, OnDemandDatabase database)
        {
            Id = id;
            Name = name;
            Database = database;
        }

        public int Id { get; }

        public string Name { get; }

        public OnDemandDatabase Database { get; }

        public int DatabaseId => Database?.Id ?? 0;

        public override string ToString() => Name;
    }
}
