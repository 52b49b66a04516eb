/*
 * Bindable record of one "line-in" option, with its option index, name and description.
 */
using ElleVo.Common.ViewModel;
using System;

namespace ElleVo.Video.Models
{
    class LiveInputLine : BindableObject
    {
        public int Index { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
    }
}
