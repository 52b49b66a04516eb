/*
 * Declares the common edit contract for per-filter editors and maps a strategy object to the
 * matching editor by its runtime type, which is how the acceleration dialog gets an editor for
 * whatever strategy it holds.
 */
using ElleVo.Common.Filters;
using ElleVo.Common.ViewModel;
using System;

namespace ElleVo.RemoteMotion.ViewModels
{
    internal abstract class FilterConfigurationViewModel : BindableObject
    {
        public abstract IFilterStrategy FilterStrategy { get; }

        public abstract bool HasChanges();

        public abstract void SaveChanges();

        public abstract void RevertChanges();

        #region Public static methods

        public static FilterConfigurationViewModel Create(IFilterStrategy filterStrategy)
        {
            if (filterStrategy is EMAFilterStrategy)
            {
                return new EMAFilterConfigurationViewModel(filterStrategy as EMAFilterStrategy);
            }
            else if (filterStrategy is MMAFilterStrategy)
            {
                return new MMAFilterConfigurationViewModel(filterStrategy as MMAFilterStrategy);
            }
            else if (filterStrategy is SMAFilterStrategy)
            {
                return new SMAFilterConfigurationViewModel(filterStrategy as SMAFilterStrategy);
            }
            else if (filterStrategy is FMFilterStrategy)
            {
                return new FMFilterConfigurationViewModel(filterStrategy as FMFilterStrategy);
            }

            // Reached for any strategy type not listed above and also for null, since an is check
            // on null is false.
            throw new ArgumentException();
        }

        #endregion
    }
}
