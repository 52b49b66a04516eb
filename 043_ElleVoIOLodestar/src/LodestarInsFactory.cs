/*
 * Exported through MEF as a device factory; each CreateDevice call builds a new Lodestar from the
 * given id and the imported shell.
 */
using System;
using System.ComponentModel.Composition;
using ElleVo.Framework.Services;
using ElleVo.IODevice;

namespace ElleVo.IO.Lodestar
{
    [Export(typeof(IDeviceFactory))]
    [DeviceMetadata(typeof(Lodestar), "Lodestar INS")]
    public class LodestarInsFactory : IDeviceFactory
    {
        [Import] private IShell shell;


        public Device CreateDevice( Guid id  )
        {
            return new Lodestar( id, shell);
        }
    }
}
