/*
 * Exposes one Jumper model to the view, passing through its name and description read live from
 * the wrapped jumper.
 */
using ElleVo.Common.ViewModel;
using ElleVo.SubseaStructures.Models;
using System;

namespace ElleVo.SubseaStructures.ViewModels
{
    public class JumperViewModel : BindableObject
    {
        public JumperViewModel(Jumper jumper)
        {
            // A null jumper is rejected here, so Name and Description can read Jumper without a
            // null check.
            Jumper = jumper ?? throw new ArgumentNullException(nameof(jumper));
        }

        public Jumper Jumper { get; }

        public string Name { get { return Jumper.Name; } }

        public string Description { get { return Jumper.Description; } }
    }
}
