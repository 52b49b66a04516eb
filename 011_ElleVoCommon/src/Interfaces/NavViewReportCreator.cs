/*
 * Adapts a factory delegate to the report creator interface, with Name and Description set
 * separately. A null delegate is refused at construction, and each CreateReport call invokes the
 * delegate again.
 */
using System;

namespace ElleVo.Common.Interfaces
{
    public class NavViewReportCreator : INavViewReportCreator
    {
        private Func<INavViewReport> creator;

        public NavViewReportCreator(Func<INavViewReport> creator)
        {
            if (creator == null)
            {
                throw new ArgumentNullException();
            }

            this.creator = creator;
        }

        public string Name { get; set; }

        public string Description { get; set; }

        public INavViewReport CreateReport()
        {
            return creator.Invoke();
        }
    }
}
