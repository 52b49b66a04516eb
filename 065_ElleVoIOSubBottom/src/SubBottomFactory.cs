/*
 * Exposes the sub-bottom profiler to MEF as an IDeviceFactory, with metadata naming the device
 * type and display name; each CreateDevice call builds a new SubBottom with the given id.
 */
using System;
using System.ComponentModel.Composition;
using ElleVo.Common.Interfaces;
using ElleVo.Common.ViewModel;
using ElleVo.IO.SubBottom.Models;
using ElleVo.IO.SubBottom.ViewModels;
using ElleVo.IODevice;
using ElleVo.IODevice.IO;
using ElleVo.IODevice.ViewModels;
using ElleVo.NavViewCore.Observations;
using ElleVo.NavViewCore.Observations.DataSentences;

namespace ElleVo.IO.SubBottom
{
    [Export(typeof(IDeviceFactory))]
    [DeviceMetadata(typeof(SubBottom), "SubBottom Profiler")]
    public class SubBottomFactory : IDeviceFactory
    {
        public Device CreateDevice(Guid id)
        {
            return new SubBottom(id);
        }
    }
}
