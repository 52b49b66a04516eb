/*
 * Groups exclusion zone settings, a watch group config, excluded items and a row version under one
 * constant Id shared by every instance.
 */
using System;

namespace ElleVo.WatchRegions.Models
{
    class LocalExclusionConfig
    {
        public Guid Id => new Guid("9FD112F2-70DC-4CB8-AB15-F4772FFAF128");
        public ExclusionZoneServiceConfig Config { get; set; }
        public ExclusionWatchGroupConfig WatchGroupConfig { get; set; }
        public ExcludedItems ExcludedItems { get; set; }

        public string RowVersion { get; set; }
    }
}
