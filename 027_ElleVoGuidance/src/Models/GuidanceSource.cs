/*
 * A node in a selection tree built from guidance objects. It holds a display name, the object it
 * stands for, its child nodes, selection flags, and a command with its parameter. Only IsSelected
 * raises a property change, and only when its value actually changes.
 */
using System.Collections.Generic;
using ElleVo.Common.ViewModel;
using ElleVo.NavViewCore.Guidance;

namespace ElleVo.Guidance.Models
{
  public class GuidanceSource : BindableObject
  {
      private bool isSelected;

    public string Name { get; set; }

    public IGuidanceObject GuidanceObject { get; set; }

    public IEnumerable<GuidanceSource> Children { get; set; }

    public IEnumerable<GuidanceSource> AllItemsInHierarchy
    {
        get
        {
            // The walk is depth-first and pre-order: this node comes first, then each child's
            // subtree in turn.
            yield return this;
            // Children must not be null here, or the enumeration throws.
            foreach (var @this in Children)
                foreach (var child in @this.AllItemsInHierarchy)
                    yield return child;
        }
    }

    public bool IsSelected
    {
        get => this.isSelected;
        set
        {
            if (value == this.isSelected)
                return;
            this.isSelected = value;
            this.RaisePropertyChanged(nameof(IsSelected));
        }
    }

    public bool IsSelectable { get; set; }

    public System.Windows.Input.ICommand Command { get; set; }

    public object CommandParameter { get; set; }
  }
}
