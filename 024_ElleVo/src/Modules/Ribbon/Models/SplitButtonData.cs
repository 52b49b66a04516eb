/*
 * Extends MenuButtonData with a checked flag and a checkable flag. Both raise change notifications
 * through OnPropertyChanged, and only when the value changes. The parameterless constructor passes
 * false for the application-menu flag to the base.
 */
using Caliburn.Micro;
using System.ComponentModel;

namespace ElleVo.Modules.Ribbon.Models
{
    public class SplitButtonData : MenuButtonData
    {
        private bool _isChecked;
        private bool _isCheckable;

        public SplitButtonData()
            : this(false)
        {

        }

        public SplitButtonData(bool isApplicationMenu)
            : base(isApplicationMenu)
        {

        }

        /// <summary>
        /// IsChecked is stored even when IsCheckable is false, since nothing here ties the two
        /// together.
        /// </summary>
        public bool IsChecked
        {
            get { return _isChecked; }
            set
            {
                if (_isChecked != value)
                {
                    _isChecked = value;
                    OnPropertyChanged(new PropertyChangedEventArgs("IsChecked"));
                }
            }
        }

        public bool IsCheckable
        {
            get { return _isCheckable; }
            set
            {
                if (_isCheckable != value)
                {
                    _isCheckable = value;
                    OnPropertyChanged(new PropertyChangedEventArgs("IsCheckable"));
                }
            }
        }
    }
}
