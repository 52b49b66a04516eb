/*
 * Keeps the in-memory list of DTMs for one provider and mirrors each add and remove into the DTM
 * service, raising the matching events. Subclasses create DTMs with CreateDtmAsync and register
 * them through AddDtm. Load only raises the loaded notifications and asks the contour service to
 * load contours. Unload removes each DTM from the service and raises DtmRemoved for it. It then
 * clears the list and raises Unloaded.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using ElleVo.NavViewCore.DTM;
using ElleVo.Surface.SqlSurface.CommandModel;
using ElleVo.Surface.SqlSurface.Models;

namespace ElleVo.Surface.SqlSurface.Models
{
    public abstract class DtmProviderBase<T> : IDtmProvider where T : DtmBase
    {
        private readonly IDtmService dtmService;
        private readonly IContourService contourService;
        private readonly List<T> dtms;

        protected DtmProviderBase(IDtmService dtmService, IContourService contourService)
        {
            this.dtmService = dtmService;
            this.contourService = contourService;
            dtms = new List<T>();
        }

        /// <summary>
        /// Exposes the list object itself rather than a copy, so readers see later adds and
        /// removes.
        /// </summary>
        public IEnumerable<IDtm> Dtms => dtms;

        public abstract Task<T> CreateDtmAsync(DtmCreationSpec spec, IProgress<string> progress,
            CancellationToken cancellationToken);

        public virtual void AddDtm(T dtm)
        {
            dtms.Add(dtm);

            dtmService.AddDtm(dtm);
            NotifyDtmAdded(dtm);
        }

        public virtual void RemoveDtm(T dtm)
        {
            dtms.Remove(dtm);

            dtmService.RemoveDtm(dtm);
            NotifyDtmRemoved(dtm);
            // The removed DTM's contour configuration is deleted by its Id. Unload does not do
            // this, so configurations survive an unload.
            contourService.DeleteContourConfiguration(dtm.Id);
        }

        public void Load()
        {
            NotifyLoaded();
            contourService.LoadContours();
        }

        public void Unload()
        {
            foreach (var dtm in dtms)
            {
                dtmService.RemoveDtm(dtm);
                NotifyDtmRemoved(dtm);
            }

            dtms.Clear();
            NotifyUnloaded();
        }

        public event EventHandler<IDtm> DtmAdded;

        protected void NotifyDtmAdded(IDtm dtm)
        {
            DtmAdded?.Invoke(this, dtm);
        }

        public event EventHandler<IDtm> DtmRemoved;

        protected void NotifyDtmRemoved(IDtm dtm)
        {
            DtmRemoved?.Invoke(this, dtm);
        }

        public event EventHandler Loaded;

        protected void NotifyLoaded()
        {
            // Local Loaded handlers run before the DTM service is notified, and NotifyUnloaded
            // keeps the same order.
            Loaded?.Invoke(this, EventArgs.Empty);
            dtmService.NotifyLoaded();
        }

        public event EventHandler Unloaded;

        protected void NotifyUnloaded()
        {
            Unloaded?.Invoke(this, EventArgs.Empty);
            dtmService.NotifyUnloaded();
        }
    }
}
