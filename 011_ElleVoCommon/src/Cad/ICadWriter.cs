/*
 * Writes CAD output to a disposable writer. Layers are added by name and color, and entities are
 * added one at a time or as a sequence.
 */
using System;
using System.Collections.Generic;
using System.Windows.Media;

namespace ElleVo.Common.Cad
{
    public interface ICadWriter : IDisposable
    {
        void AddLayer(string layerName, Color color);
        void AddEntity(AutoCadEntity entity);
        void AddEntities(IEnumerable<AutoCadEntity> entities);
    }
}
