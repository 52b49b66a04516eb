/*
 * Contract for a disposable map item with a parameterless Update call.
 */
using System;

namespace ElleVo.Maps3DX.ViewModels
{
    public interface IUpdateable3DxMapItem : IDisposable
    {
        void Update();
    }
}
