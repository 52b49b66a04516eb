namespace ElleVo.Surface.SqlSurface.BusinessLogic
{
    using System;
    using System.Data.Entity.Infrastructure;
    using System.Linq;
    using ElleVo.Surface.SqlSurface.CommandModel;
    using ElleVo.Surface.SqlSurface.DatabaseContext;
    using ElleVo.Surface.SqlSurface.DomainModel;

    /// <summary>Update the settings of a DTM record in the DTM database.</summary>
    internal class DtmUpdateService
    {
        private readonly IDbContextFactory<DtmContext> dtmContextFactory;


        /// <summary>Initializes a new instance of the DtmUpdateService class.</summary>
        /// <param name="dtmContextFactory">Connection details.</param>
        public DtmUpdateService(IDbContextFactory<DtmContext> dtmContextFactory)
        {
            if (dtmContextFactory == null)
            {
                throw new ArgumentNullException();
            }

            this.dtmContextFactory = dtmContextFactory;
        }


        /// <summary>
        /// Writes the spec's settings to the record with the spec's database id and returns the
        /// stored record; throws when there is no such record.
        /// </summary>
        public Dtm UpdateDtm(DtmUpdateSpec dtmToUpdate)
        {
            if (dtmToUpdate == null)
            {
                throw new ArgumentNullException();
            }

            using (var context = this.dtmContextFactory.Create())
            {
                var dtm = context.Dtms.FirstOrDefault(d => d.Id == dtmToUpdate.Id);
                if (dtm == null)
                {
                    throw new InvalidOperationException($"DTM {dtmToUpdate.Id} not found.");
                }

                DtmUpdate.Apply(dtmToUpdate, dtm);
                context.SaveChanges();
                return dtm;
            }
        }
    }
}
