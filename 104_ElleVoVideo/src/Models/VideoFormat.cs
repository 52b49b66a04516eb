/*
 * Bindable record of one input video format, with its enumeration index, name and the library's
 * video properties.
 */
using ElleVo.Common.ViewModel;
using MFORMATSLib;
using System;

namespace ElleVo.Video.Models
{
    class VideoFormat : BindableObject
    {
        public int Index { get; set; }
        public string Name { get; set; }
        public M_VID_PROPS VideoProps { get; set; }
    }
}
