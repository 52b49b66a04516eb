using System.Windows;
using System.Windows.Controls;

namespace ElleVo.Gis.FileGdb.ViewModels
{
    /// <summary>
    /// Chooses the template for a FileGdbLayer from its configured geometry type: Point and
    /// Multipoint get PointTemplate, and every other type, including polygons, gets LineTemplate.
    /// Items that are not a FileGdbLayer fall through to the base DataTemplateSelector, which
    /// returns null.
    /// </summary>
    public class FileGdbLayerVectorStyleTemplateSelector : DataTemplateSelector
    {
        public DataTemplate LineTemplate { get; set; }
        public DataTemplate PointTemplate { get; set; }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        { 
            if (!(item is FileGdbLayer layer))
                return base.SelectTemplate(item, container);

            switch (layer.Config.GeometryType)
            {
                case Esri.FileGDB.GeometryType.Point:
                case Esri.FileGDB.GeometryType.Multipoint:
                {
                    return PointTemplate;
                }
                default:
                {
                    return LineTemplate;
                }
            }
        }
    }
}
