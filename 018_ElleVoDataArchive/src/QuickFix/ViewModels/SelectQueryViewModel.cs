/*
 * A dialog that lists a fix source's query items so one can be picked through SelectedItem.
 */
using System.Linq;
using System.ComponentModel.Composition;
using Caliburn.Micro;
using ElleVo.Framework;
using ElleVo.DataArchive.DataModels;
using ElleVo.Common.Commands;
using ElleVo.Common;
using ElleVo.NavViewCore.Attributes.Models;

namespace ElleVo.DataArchive.QuickFix.ViewModels
{
    internal class SelectQueryViewModel : SaveableScreen
    {
        public SelectQueryViewModel(FixSource fixSource) : base(DialogButtons.Ok)
        {
            DisplayName = "Select Query";

            FixQueries = new BindableCollection<FixQueryViewModel>();

            FixQueries.AddRange(fixSource.QueryItems.Select(s => new FixQueryViewModel(s)));
        }

        public BindableCollection<FixQueryViewModel> FixQueries { get; }
        public FixQueryViewModel SelectedItem { get; set; }

        /// <summary>
        /// Always reports changes, and saving and reverting do nothing, so only the chosen
        /// SelectedItem carries a result.
        /// </summary>
        public override bool HasChanges()
        {
            return true;
        }

        public override void SaveChanges()
        {

        }

        public override void RevertChanges()
        {

        }
    }
}
