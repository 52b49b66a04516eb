// Stand-in for HelixToolkit.Wpf.SharpDX (a DirectX renderer): MaterialCore, the renderer-side material base.
namespace HelixToolkit.Wpf.SharpDX.Model
{
    public abstract class MaterialCore : ObservableObject
    {
        private string name = "Material";

        public string Name
        {
            get { return name; }
            set { Set(ref name, value); }
        }
    }
}
