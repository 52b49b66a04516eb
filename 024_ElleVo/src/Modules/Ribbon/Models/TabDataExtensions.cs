/*
 * Finds a group on a tab by Label, or creates one and inserts it by priority. A new group gets the
 * given priority, an Id and tooltip title derived from the tab header, and the List icon. It
 * mirrors RibbonData.FindOrCreateGroup but works on a tab already in hand.
 */
using System.Linq;
using ElleVo.Framework;

namespace ElleVo.Modules.Ribbon.Models
{
    public static class TabDataExtensions
    {
        public static GroupData FindOrCreateGroup(this TabData tab, string groupLabel, int groupPriority = 0)
        {
            var group = tab.GroupDataCollection.FirstOrDefault(g => g.Label == groupLabel);

            if (group == null)
            {
                group = new GroupData(groupLabel)
                {
                    Priority = groupPriority,
                    Id = tab.Header + "_" + groupLabel,
                        ToolTipTitle = tab.Header + " " + groupLabel,
                         SmallImageSource = ElleVo.ResourceLibrary.fa.ImageAwesome.CreateImageSource(
                            ElleVo.ResourceLibrary.fa.FontAwesomeIcon.List,
                            System.Windows.Media.Brushes.Black,
                            16)
                };
                tab.Add(group);
            }
            return group;
        }
    }
}
