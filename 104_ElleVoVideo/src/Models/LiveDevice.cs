/*
 * Bindable record of one video capture device, with its enumeration index, name and busy flag.
 */
using ElleVo.Common.ViewModel;
using System;

namespace ElleVo.Video.Models
{
    class LiveDevice : BindableObject
    {
        public int Index { get; set; }
        public string Name { get; set; }
        public bool IsBusy { get; set; }
    }
}
