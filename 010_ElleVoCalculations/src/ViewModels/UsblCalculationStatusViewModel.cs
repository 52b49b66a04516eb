/*
 * Keeps one status row per USBL sensor by listening to the NewUsblCalculation event of every
 * calculation in the list it is given. Each event either replaces the args held by the row whose
 * current args name the same sensor, or appends a new row. Disposal unsubscribes from the same
 * list. A null list is accepted and gives a collection that no event fills.
 */
using Caliburn.Micro;
using ElleVo.Calculations.Models;
using ElleVo.Common.ViewModel;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ElleVo.Calculations.ViewModels
{
    public class UsblCalculationStatusViewModel : ViewModelBase
    {
        private readonly IList<UsblCalculation> usblCalculations;

        public UsblCalculationStatusViewModel(IList<UsblCalculation> usblCalculations)
        {
            this.usblCalculations = usblCalculations;

            if (usblCalculations != null)
            {
                foreach (var calc in usblCalculations)
                {
                    calc.NewUsblCalculation += OnNewUsblCalculation;
                }
            }

            Items = new BindableCollection<UsblCalculationItemViewModel>();
        }

        public IObservableCollection<UsblCalculationItemViewModel> Items { get; private set; }

        /// <summary>
        /// Every exception is swallowed, so a failed lookup or add drops that event silently.
        /// </summary>
        private void OnNewUsblCalculation(object sender, UsblCalcuationEventArgs e)
        {
            try
            {
                // Sensors are matched with ==, so an event updates an existing row only when that
                // comparison treats the two sensors as equal.
                var item = Items.FirstOrDefault(i => i.Item.UsblSensor == e.UsblSensor);

                if (item != null)
                {
                    item.Item = e;
                }
                else
                {
                    Items.Add(new UsblCalculationItemViewModel()
                    {
                        Item = e
                    });
                }
            }
            catch (AggregateException)
            { }
            catch (Exception)
            { }
        }

        protected override void OnDispose()
        {
            if (usblCalculations != null)
            {
                foreach (var calc in usblCalculations)
                {
                    calc.NewUsblCalculation -= OnNewUsblCalculation;
                }
            }

            base.OnDispose();
        }
    }

    public class UsblCalculationItemViewModel : PropertyChangedBase
    {
        private UsblCalcuationEventArgs item;
        public UsblCalcuationEventArgs Item
        {
            get { return item; }
            set
            {
                // Assigning the same args instance again is ignored; any other instance raises a
                // change for Item.
                if (item != value)
                {
                    item = value;
                    NotifyOfPropertyChange(() => Item);
                }
            }
        }
    }
}
