/*
 * Contract for a disposable, change-notifying map layer, possibly under a group layer, that
 * reports its spatial extent as a bounding box.
 */
using System;
using System.ComponentModel;
using ElleVo.Maps3DX.Core;

namespace ElleVo.Maps3DX.MapLayers
{
    public interface IMapLayer : INotifyPropertyChanged, IDisposable
    {
        MapControlModel Map { get; }
        GroupLayer ParentLayer { get; }

        Guid Id { get; set; }

        string Name { get; set; }

        bool IsGroupLayer { get; }

        bool IsSelected { get; set; }

        BoundingBox GetExtent();
    }
}
