/*
 * Keeps the loaded DTMs in a concurrent dictionary keyed by Id and is exported under four
 * contracts. AddDtm and RemoveDtm raise DtmAdded or DtmRemoved only when the dictionary actually
 * changed. Contour configurations are built from the held DTMs by LoadContours, found or created
 * per Id by GetContourConfiguration, and dropped together with their DTM in RemoveDtm. Loaded and
 * Unloaded fire only when a caller invokes NotifyLoaded or NotifyUnloaded.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using ElleVo.NavViewCore.DTM;

namespace ElleVo.Surface.SqlSurface.Models
{
    [Export(typeof(IDtmService))]
    [Export(typeof(IQueryableDtmProvider))]
    [Export(typeof(IContourProvider))]
    [Export(typeof(IContourService))]
    public class DtmProvider : IContourService, IContourProvider, IDtmService, IQueryableDtmProvider
    {
        private readonly ConcurrentDictionary<Guid, IQueryableDtm> _dtms;

        public DtmProvider()
        {
            _dtms = new ConcurrentDictionary<Guid, IQueryableDtm>();
        }

        public IEnumerable<IQueryableDtm> Dtms => _dtms.Values;
        public event EventHandler<IQueryableDtm> DtmAdded;
        protected void NotifyDtmAdded(IQueryableDtm dtm) => DtmAdded?.Invoke(this, dtm);
        public event EventHandler<IQueryableDtm> DtmRemoved;
        protected void NotifyDtmRemoved(IQueryableDtm dtm) => DtmRemoved?.Invoke(this, dtm);

        public event EventHandler Loaded;

        public void NotifyLoaded()
        {
            Loaded?.Invoke(this, EventArgs.Empty);
        }

        public event EventHandler Unloaded;

        public void NotifyUnloaded()
        {
            Unloaded?.Invoke(this, EventArgs.Empty);
        }

        public void SaveContours()
        {
            ContourConfigurations?.SaveConfig();
        }

        /// <summary>
        /// Each call builds a fresh ContourConfigurations from the held DTMs that also implement
        /// IDtm, replacing any earlier object. With no DTMs held it returns early and leaves
        /// ContourConfigurations as it was, which may be null.
        /// </summary>
        public void LoadContours()
        {
            if (_dtms == null || _dtms.Count == 0)
            {
                return;
            }

            ContourConfigurations = new ContourConfigurations(_dtms.Values.OfType<IDtm>());
        }

        public ContourConfigurations ContourConfigurations { get; private set; }

        public ContourConfiguration GetContourConfiguration(Guid id)
        {
            // Loads configurations on first use. If no DTMs are held they stay null, so the
            // configuration created below is returned without being stored anywhere.
            if (ContourConfigurations?.Configurations == null)
            {
                LoadContours();
            }

            var cfg = ContourConfigurations?.Configurations.FirstOrDefault(i => i.Id == id);
            if (cfg == null)
            {
                cfg = new ContourConfiguration(id);
                // This add runs only when no configuration was found above, so a found entry is
                // not appended again.
                ContourConfigurations?.Configurations.Add(cfg);
            }
            return cfg;
        }

        public IList<Tuple<double, IList<System.Windows.Point>>> GetContours(Guid id)
        {
            // Unlike GetContourConfiguration, this never loads configurations, so it returns null
            // until LoadContours has run, or when the Id has no configuration.
            if (_dtms == null || _dtms.Count == 0)
            {
                return null;
            }

            return ContourConfigurations?.Configurations.FirstOrDefault(i => i.Id == id)
                ?.Contours;
        }

        public void DeleteContourConfiguration(Guid id)
        {
            if (ContourConfigurations?.Configurations == null)
            {
                return;
            }

            var cfg = ContourConfigurations.Configurations.FirstOrDefault(i => i.Id == id);
            if (cfg != null)
            {
                // Clearing Contours first means any other holder of this configuration object also
                // sees no contours after removal.
                cfg.Contours = null;
                ContourConfigurations.Configurations.Remove(cfg);
            }
        }

        public void AddDtm(IQueryableDtm dtm)
        {
            // A duplicate Id keeps the DTM already stored and raises no DtmAdded.
            if (_dtms.TryAdd(dtm.Id, dtm))
            {
                NotifyDtmAdded(dtm);
            }
        }

        public void RemoveDtm(IQueryableDtm dtm)
        {
            if (dtm == null)
            {
                return;
            }

            if (_dtms.TryRemove(dtm.Id, out var removeIfExists))
            {
                // The event fires before the contour configuration is deleted, so DtmRemoved
                // handlers can still read it.
                NotifyDtmRemoved(removeIfExists);
                DeleteContourConfiguration(removeIfExists.Id);
            }
        }
    }
}
