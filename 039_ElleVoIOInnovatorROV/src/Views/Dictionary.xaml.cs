using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows.Markup;

namespace ElleVo.IO.InnovatorROV.Views;

public partial class Dictionary : System.Windows.ResourceDictionary, IComponentConnector
{
  public Dictionary() 
  {
    InitializeComponent();
  }

  [DebuggerNonUserCode]
  [System.CodeDom.Compiler.GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
  public void InitializeComponent() {
    if (_contentLoaded == true) {
      return;
    }
    _contentLoaded = true;
    Uri resourceLocater = new Uri("/ElleVo.IO.InnovatorROV;component/views/dictionary.xaml", System.UriKind.Relative);
    System.Windows.Application.LoadComponent(this, resourceLocater);
  }

  [DebuggerNonUserCode]
  [System.CodeDom.Compiler.GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
  [EditorBrowsable(EditorBrowsableState.Never)]
  void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target) {
    _contentLoaded = true;    
  }

  private bool _contentLoaded;
}
