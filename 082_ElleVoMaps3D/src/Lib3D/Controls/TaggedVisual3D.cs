/*
 * Pairs a Guid with a WPF ModelVisual3D, both given to the constructor and writable afterwards.
 */
namespace ElleVo.Maps3D.Lib3D.Controls
{
    using System;
    using System.Windows.Media.Media3D;

    public class TaggedVisual3D
    {
        public TaggedVisual3D(Guid id, ModelVisual3D visual)
        {
            Id = id;
            Visual = visual;
        }

        public Guid Id { get; set; }

        public ModelVisual3D Visual { get; set; }
    }
}
