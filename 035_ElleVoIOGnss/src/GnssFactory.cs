/*
 * Exposes Gnss to MEF composition as an IDeviceFactory, with metadata naming the Gnss type and the
 * label "GNSS"; each CreateDevice call builds a new Gnss with the given id, which starts on the
 * WesternGecoTrinav strategy.
 */
using System;
using System.ComponentModel.Composition;
using ElleVo.Common.Interfaces;
using ElleVo.Common.Time;
using ElleVo.IO.Gnss.MHI;
using ElleVo.IO.Gnss.SymmetricomXli;
using ElleVo.IO.Gnss.Wrn6;
using ElleVo.IO.Gnss.WesternGecoTrinav;
using ElleVo.IODevice.IO;
using ElleVo.NavViewCore.Observations.DataSentences;
using ElleVo.NavViewCore.Observations.ViewModels;
using ElleVo.IODevice;
using ElleVo.Common.Extensions;

namespace ElleVo.IO.Gnss
{
    [Export(typeof(IDeviceFactory))]
    [DeviceMetadata(typeof(Gnss), "GNSS")]
    public class GnssFactory : IDeviceFactory
    {
        public Device CreateDevice(Guid id)
        {
            return new Gnss(id);
        }
    }
}
