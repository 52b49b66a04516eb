/*
 * Small dialog asking for a region name and a buffer distance, starting with "Region" and an empty
 * Length.
 */
using ElleVo.Common.Units;
using System;
using Caliburn.Micro;

namespace ElleVo.WatchRegions.ViewModels
{
    sealed class RegionBufferViewModel : Screen
    {
        private string name;

        public RegionBufferViewModel()
        {
            DisplayName = "Buffer Distance";
            Name = "Region";
            Distance = Length.Empty;
        }
        

        public string Name
        {
            get => name;
            set
            {
                name = value;
                NotifyOfPropertyChange();
            }
        }
        public Length Distance { get; set; }

        /// <summary>
        /// Closes the dialog with a true result, while Cancel closes it with false.
        /// </summary>
        public void Ok()
        {
            TryClose(true);
        }

        public void Cancel()
        {
            TryClose(false);
        }
    }
}
