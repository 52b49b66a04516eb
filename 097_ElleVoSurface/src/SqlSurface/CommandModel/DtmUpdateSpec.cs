using System;

namespace ElleVo.Surface.SqlSurface.CommandModel
{
    /// <summary>
    /// Spec for the update of the settings of an existing dtm.
    /// </summary>
    public class DtmUpdateSpec
    {
        /// <summary>
        /// Database identifier of the dtm to update.
        /// </summary>
        public int     Id           { get; protected set; }
        public Guid    UniqueId     { get; protected set; }
        public String  Name         { get; protected set; }
        public String  Description  { get; protected set; }
        public int     HorzSRID     { get; protected set; }
        public int     VertSRID     { get; protected set; }
        public bool    IsUsed       { get; protected set; }
        public int     Priority     { get; protected set; }
        public double  Accuracy     { get; protected set; }
        public bool    Display      { get; protected set; }

        /// <summary>
        /// Constructed with values in this spec.
        /// </summary>
        public DtmUpdateSpec(int id, String name, String description, int horzSRID, int vertSRID, bool isUsed, int priority, double accuracy, Guid uniqueId, bool display)
        {
            Id          = id;
            Name        = name;
            Description = description;
            HorzSRID    = horzSRID;
            VertSRID    = vertSRID;
            IsUsed      = isUsed;
            Priority    = priority;
            Accuracy    = accuracy;
            UniqueId    = uniqueId;
            Display     = display;
        }
    }
}
