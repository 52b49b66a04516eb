/*
 * Looks up transformations between two fixed CRS codes in both directions. The constructor stores
 * the codes and the vertical flag, creates both collections and runs the search. DoSearch fills
 * ForwardItems with source-to-target operations and ReverseItems with target-to-source operations.
 * Selecting a row builds a TransformViewModel from an operation created from that row's code.
 * IsSelectedTransformValid reports whether that operation is implemented.
 */
using System.Windows.Input;

using ElleVo.Geodetics.Models;

using ElleVo.Common.Commands;
using ElleVo.Common.ViewModel;
using ElleVo.EPSGModel;


namespace ElleVo.Geodetics.ViewModels
{
    public class SearchTransformationViewModel : ViewModelBase
    {
        private bool isVertical;
        private epsg_coordoperation selectedItem;
        private TransformViewModel selectedTransformViewModel;
        private int sourceCrsCode;
        private int targetCrsCode;

        public SearchTransformationViewModel(int sourceCrsCode, int targetCrsCode, bool isVertical = false)
        {
            this.sourceCrsCode = sourceCrsCode;
            this.targetCrsCode = targetCrsCode;
            this.isVertical = isVertical;

            ForwardItems = new AddRangeObservableCollection<epsg_coordoperation>();
            ReverseItems = new AddRangeObservableCollection<epsg_coordoperation>();
            DoSearch();
        }

        public AddRangeObservableCollection<epsg_coordoperation> ForwardItems { get; private set; }

        public AddRangeObservableCollection<epsg_coordoperation> ReverseItems { get; private set; }

        public bool HasForwardItems
        {
            get { return ForwardItems.Count > 0; }
        }

        public bool HasReverseItems
        {
            get { return ReverseItems.Count > 0; }
        }

        public epsg_coordoperation SelectedItem
        {
            get
            {
                return selectedItem;
            }
            set
            {
                // Assigning the same row again does nothing. A new row creates a new operation
                // each time, and null clears the detail view model.
                if (value != selectedItem)
                {
                    selectedItem = value;
                    RaisePropertyChanged("SelectedItem");
                    if (selectedItem != null)
                    {
                        SelectedTransformViewModel = new TransformViewModel(CoordinateOperation.Create(selectedItem.coord_op_code));
                    }
                    else
                    {
                        SelectedTransformViewModel = null;
                    }
                }
            }
        }

        public TransformViewModel SelectedTransformViewModel
        {
            get
            {
                return selectedTransformViewModel;
            }
            set
            {
                if (value != selectedTransformViewModel)
                {
                    selectedTransformViewModel = value;
                    RaisePropertyChanged("SelectedTransformViewModel");
                    // IsSelectedTransformValid is derived from this value, so its change is raised
                    // as well.
                    RaisePropertyChanged("IsSelectedTransformValid");
                }
            }
        }

        public bool IsSelectedTransformValid
        {
            // It is false when nothing is selected or when the selected operation is not
            // implemented.
            get { return SelectedTransformViewModel != null && SelectedTransformViewModel.CoordOp.Implemented; }
        }

        public ICommand SearchCommand
        {
            // A new command that can always execute is returned on every read. It repeats the
            // search with the codes stored at construction, which never change.
            get { return new RelayCommand(param => DoSearch(), param => true); }
        }

        private void DoSearch()
        {
            // The reverse list comes from the same call with the source and target codes swapped.
            ForwardItems.Reset(CoordinateOperationFactory.FindTransformOperations(sourceCrsCode, targetCrsCode, isVertical));
            ReverseItems.Reset(CoordinateOperationFactory.FindTransformOperations(targetCrsCode, sourceCrsCode, isVertical));
        }
    }
}
