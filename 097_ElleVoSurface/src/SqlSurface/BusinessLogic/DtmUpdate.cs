namespace ElleVo.Surface.SqlSurface.BusinessLogic
{
    using System;
    using ElleVo.Surface.SqlSurface.CommandModel;
    using ElleVo.Surface.SqlSurface.DomainModel;

    /// <summary>Copies the editable settings of an update spec onto a DTM record.</summary>
    internal static class DtmUpdate
    {
        /// <summary>
        /// Sets name, description, CRS codes, use, display, priority and accuracy, and stamps the
        /// revision date; the grid and its extents are left as they are.
        /// </summary>
        public static void Apply(DtmUpdateSpec spec, Dtm dtm)
        {
            dtm.Name = spec.Name;
            dtm.Description = spec.Description;
            dtm.HorzSRID = spec.HorzSRID;
            dtm.VertSRID = spec.VertSRID;
            dtm.IsUsed = spec.IsUsed;
            dtm.Display = spec.Display;
            dtm.Priority = spec.Priority;
            dtm.Accuracy = spec.Accuracy;
            dtm.RevisionDate = DateTime.UtcNow;
        }
    }
}
