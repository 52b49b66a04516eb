/*
 * Wraps an LblArray, reading its Id, Name and Description live on each access, and creates a
 * companion data source for it once, at construction, through DataSourceFactory.
 */
namespace ElleVo.Acoustics.Models
{
    using System;
    using ElleVo.Common.Interfaces;
    using ElleVo.NavViewCore.Observations;

    public class RealTimeLblArray : IUniqueName
    {
        private readonly LblArray lblArray;
        private readonly DataSource dataSource;

        public RealTimeLblArray(LblArray lblArray)
        {
            this.lblArray = lblArray;
            this.dataSource = DataSourceFactory.Create(lblArray);
        }

        public Guid Id => this.lblArray.Id;

        public string Name => this.lblArray.Name;

        public string Description => this.lblArray.Description;

        public LblArray LblArray
        {
            get
            {
                return this.lblArray;
            }
        }
    }
}
