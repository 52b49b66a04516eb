/*
 * Defines a named, disposable map widget that is enabled against a Map3D and disabled again.
 */
using ElleVo.Maps3D.Models;
using System;
namespace ElleVo.Maps3D.Tools
{
    public interface IWidget : IDisposable
    {
        string Name { get; }

        bool IsEnabled { get; set; }

        void Enable(Map3D map);

        void Disable();
    }
}
