// Stand-in for NModbus4 (Modbus.IO): the byte stream a serial master or slave talks over.
using System;

namespace Modbus.IO
{
    public interface IStreamResource : IDisposable
    {
        void DiscardInBuffer();

        int Read(byte[] buffer, int offset, int count);

        void Write(byte[] buffer, int offset, int count);
    }
}
