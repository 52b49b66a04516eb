/*
 * Wraps one Compatt5 beacon's editor, which has no buttons, in an OK/Cancel dialog and passes
 * change checks, saving and reverting on to that editor.
 */
using ElleVo.Acoustics.Models;
using ElleVo.Framework;

namespace ElleVo.Acoustics.ViewModels
{
    public class Compatt5ExplorerViewModel : SaveableScreen
    {
        public Compatt5ExplorerViewModel(Compatt5 beacon)
            : base(DialogButtons.OkCancel)
        {
            Compatt5ViewModel = new Compatt5ViewModel(beacon, DialogButtons.None);
        }

        public Compatt5ViewModel Compatt5ViewModel { get; set; }

        public override bool HasChanges()
        {
            return Compatt5ViewModel.HasChanges();
        }

        public override void SaveChanges()
        {
            Compatt5ViewModel.SaveChanges();
        }

        public override void RevertChanges()
        {
            Compatt5ViewModel.RevertChanges();
        }
    }
}
