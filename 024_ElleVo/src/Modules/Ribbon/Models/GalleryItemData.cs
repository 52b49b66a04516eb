/*
 * A gallery entry type that adds no members to ControlData.
 */
using Caliburn.Micro;
using System.Windows;

namespace ElleVo.Modules.Ribbon.Models
{
    public class GalleryItemData : ControlData
    {

    }
}
