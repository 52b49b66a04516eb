/*
 * Exports, through MEF, a factory that builds a ProViewer device for a given id, tagged with
 * metadata naming it.
 */
using System;
using System.ComponentModel.Composition;
using ElleVo.IODevice;

namespace ElleVo.IO.TeledyneProViewer.Core
{
   [Export(typeof(IDeviceFactory))]
   [DeviceMetadata(typeof(ProViewer), "BlueView ProViewer")]
   public class ProViewerFactory : IDeviceFactory
   {
      public Device CreateDevice(Guid id)
      {
         return new ProViewer(id);
      }
   }
}
