/*
 * Byte sink with an async write from memory and synchronous writes from a span or an array range.
 */
using System;
using System.Threading.Tasks;

namespace ElleVo.NavViewCore.Observations {
    public interface IOutputInterface {
        Task WriteAsync(ReadOnlyMemory<byte> bufferMem);
        void Write(ReadOnlySpan<byte> buffer);
        void Write(byte[] buffer, int offset, int count);
    }
}
