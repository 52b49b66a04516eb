/*
 * A Collection<QatItem> subclass that adds no behaviour of its own.
 */
using System.Collections.ObjectModel;
using Caliburn.Micro;

namespace ElleVo.Modules.Ribbon.Models
{
    public class QatItemCollection : Collection<QatItem>
    {
    }
}
