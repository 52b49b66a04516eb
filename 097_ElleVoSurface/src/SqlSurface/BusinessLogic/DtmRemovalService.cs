namespace ElleVo.Surface.SqlSurface.BusinessLogic
{
    using System;
    using System.Data.Entity.Infrastructure;
    using System.Linq;
    using ElleVo.Surface.SqlSurface.CommandModel;
    using ElleVo.Surface.SqlSurface.DatabaseContext;
    using ElleVo.Surface.SqlSurface.DomainModel;

    /// <summary>Remove a DTM record from the DTM database.</summary>
    internal class DtmRemovalService
    {
        private readonly IDbContextFactory<DtmContext> dtmContextFactory;


        /// <summary>Initializes a new instance of the DtmRemovalService class.</summary>
        /// <param name="dtmContextFactory">Connection details.</param>
        public DtmRemovalService(IDbContextFactory<DtmContext> dtmContextFactory)
        {
            if (dtmContextFactory == null)
            {
                throw new ArgumentNullException();
            }

            this.dtmContextFactory = dtmContextFactory;
        }


        /// <summary>
        /// Deletes the record with the spec's database id and returns it; throws when there is no
        /// such record.
        /// </summary>
        public Dtm RemoveDtm(DtmRemoveSpec dtmToRemove)
        {
            if (dtmToRemove == null)
            {
                throw new ArgumentNullException();
            }

            using (var context = this.dtmContextFactory.Create())
            {
                var dtm = context.Dtms.FirstOrDefault(d => d.Id == dtmToRemove.Id);
                if (dtm == null)
                {
                    throw new InvalidOperationException($"DTM {dtmToRemove.Id} not found.");
                }

                context.Dtms.Remove(dtm);
                context.SaveChanges();
                return dtm;
            }
        }
    }
}
