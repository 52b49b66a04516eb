/*
 * Holds two small data carriers for the map controls: MapTexture ties a Guid to a diffuse material
 * built from a brush, and DeltaArgs passes a 2D vector along with an event.
 */
using ElleVo.Geodetics;
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace ElleVo.Maps3D.Lib3D.Controls
{
        public class MapTexture
        {
            public MapTexture(Guid id, Brush brush)
            {
                Id = id;
                Material = new DiffuseMaterial(brush);
            }

            public Guid Id { get; private set; }

            public DiffuseMaterial Material { get; set; }
        }

        public class DeltaArgs : EventArgs
        {
            public DeltaArgs(Vector v)
            {
                Delta = v;
            }

            public Vector Delta { get; private set; }
        }
}
