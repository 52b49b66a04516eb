/*
 * Keeps the list of measurement results for display, adding incoming batches through the
 * application dispatcher. Assigning a selection computes the mean and standard deviation of the
 * selected items' ranges for binding. The clear command empties the list.
 */
using ElleVo.Acoustics.RangeTestTool.Models;
using ElleVo.Common.Units;
using ElleVo.Common.Extensions;
using ElleVo.Common.ViewModel;
using ElleVo.Common.Commands;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using System.Collections.Generic;
using System.Linq;

namespace ElleVo.Acoustics.RangeTestTool.ViewModels
{
    public class ResultsViewModel : BindableObject
    {
        IEnumerable<ResultItem> selectedItems;
        Length averageOfSelected;
        Length stdOfSelected;
        RelayCommand clearCommand;

        public ResultsViewModel()
        {
            Results = new AddRangeObservableCollection<Models.ResultItem>();
        }

        public AddRangeObservableCollection<Models.ResultItem> Results { get; set; }

        public IEnumerable<ResultItem> SelectedItems
        {
            get
            {
                return selectedItems;
            }
            set
            {
                selectedItems = value;
                // Statistics are recomputed only when a non-null selection is assigned; assigning
                // null keeps the previous average and deviation.
                if (selectedItems != null)
                {
                    // Averages the raw distance values and rewraps the result, so selected ranges
                    // of 100 and 102 give an AverageOfSelected built from 101.
                    AverageOfSelected = Length.FromDistance(selectedItems.Average(s => s.RangeLength.DistanceValue));
                    StdOfSelected = Length.FromDistance(selectedItems.Select(s => s.RangeLength.DistanceValue).StandardDeviation());
                }
                
            }
        }

        public Length AverageOfSelected
        {
            get
            {
                return averageOfSelected;
            }
            set
            {
                averageOfSelected = value;
                RaisePropertyChanged("AverageOfSelected");
            }
        }

        public Length StdOfSelected
        {
            get
            {
                return stdOfSelected;
            }
            set
            {
                stdOfSelected = value;
                RaisePropertyChanged("StdOfSelected");
            }
        }

        public void AddResults(IEnumerable<ResultItem> newResults)
        {
           // Results may be produced off the UI thread, so the batch is added through the
           // dispatcher at Background priority; the sequence is read when that action runs.
           Application.Current.Dispatcher.InvokeIfRequired(() =>
           {
               Results.AddRangeReverse(newResults);
           },
           DispatcherPriority.Background);
        }

        /// <summary>
        /// Created on first access and cached; CanClear always allows it.
        /// </summary>
        public ICommand ClearCommand => clearCommand ?? (clearCommand = new RelayCommand(param => Clear(), param => CanClear()));

        #region Methods

        private void Clear()
        {
            // Only the list is emptied, so AverageOfSelected and StdOfSelected keep their last
            // values.
            Results.Clear();
        }

        public bool CanClear()
        {
            return true;
        }

        #endregion
    }
}
