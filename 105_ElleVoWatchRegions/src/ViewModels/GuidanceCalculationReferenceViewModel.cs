/*
 * Wraps one guidance calculation as a bindable row. Name, From, To and Id read straight through to
 * the calculation. IsUsed is the only state the row keeps itself, and it starts true unless the
 * calculation's Id is in the excluded list.
 */
using ElleVo.Common.Interfaces;
using ElleVo.Common.ViewModel;
using ElleVo.Guidance.Calculations;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ElleVo.WatchRegions.ViewModels
{
    internal class GuidanceCalculationReferenceViewModel : BindableObject
    {
        private readonly GuidanceCalculation calculation;

        bool isUsed;

        public GuidanceCalculationReferenceViewModel(GuidanceCalculation calculation, List<Guid> excludedIds)
        {
            this.calculation = calculation;
            IsUsed = !excludedIds.Contains(calculation.Id);
        }
        public string Name
        {
            get { return calculation.Name; }
        }

        public string From
        {
            // FromItem may be null, and then From is null instead of throwing; To handles ToItem
            // the same way.
            get { return calculation.FromItem?.Name; }
        }

        public string To
        {
            get { return calculation.ToItem?.Name; }
        }

        public Guid Id
        {
            get { return calculation.Id; }
        }

        public bool IsUsed
        {
            get { return isUsed; }
            set
            {
                isUsed = value;
                NotifyOfPropertyChange(nameof(IsUsed));
            }
        }

    }
}
